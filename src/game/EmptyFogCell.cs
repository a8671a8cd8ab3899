/*
 * A single shared fog cell, created on first request at (-1000, -1000), that ignores every unit
 * add, remove, move and visibility setup and reports itself as invisible to every side.
 */
using UnityEngine;

namespace game {
	public class EmptyFogCell : FogCell {
		private static EmptyFogCell _singleton;
		
		public EmptyFogCell (int x, int y) : base (x, y) {
		}

		/// <summary>
		/// The instance is built on the first call and returned again on later calls.
		/// </summary>
		public static EmptyFogCell Instance () {
			if (_singleton == null) {
				_singleton = new EmptyFogCell (-1000, -1000);
			}
			return _singleton;
		}

		public override void InitVisible (BaseUnit unit) {
		}

		public override void Move (BaseUnit unit) {
		}
	
		public override void Add (BaseUnit unit, bool setVisible) {
		}
		public override void Remove (BaseUnit unit, bool setVisible) {
		}
		public override bool Visible { get { return false; } }
		public override bool GetVisibleBySide (SIDE side) {
			return false;
		}
	}
}
