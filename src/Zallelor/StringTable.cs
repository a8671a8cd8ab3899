/*
 * Loads one language's strings from the text resource Languages/<lang> and looks them up by key;
 * Initialization must run before GetString.
 */
using UnityEngine;

namespace Zallelor {
	public static class StringTable {
		private static JNode json	= null;

		static StringTable() {
		}

		public static void Initialization(string lang) {
			json = JNode.LoadFromString(Resources.Load<TextAsset>("Languages/" + lang).text);
		}

		public static string GetString(string key) {
			return json.GetNode(key).GetStringValue();
		}
	}
}
