using UnityEngine;
using System.Collections.Generic;
using game;

public static class Res {
	public static void Load() {
		if(_loaded) {
			return;
		}
		_loaded = true;

		int UID_SIZE = (int)UID.Size;
		_unitPrefabs = new GameObject[UID_SIZE];
		foreach(UID uid in System.Enum.GetValues(typeof(UID))) {
			if(!uid.CheckPrefab()) {
				continue;
			}
			LoadPrefab(uid);
		}
		
		LoadPrefab(Str.CircleZone);
		LoadPrefab(Str.CircleMinZone);
		LoadPrefab(Str.RectZone);
		LoadPrefab(Str.sandbag_F);
		LoadPrefab(Str.sandbag_G);
		LoadPrefab(Str.sandbag_H);
		LoadPrefab(Str.flag_us);
		LoadPrefab(Str.flag_german);
		LoadPrefab(Str.Building01);
		LoadPrefab(Str.Building02);
		LoadEffectPrefab(Str.BrownSmoke);
		LoadPrefab(Str.US_RagDoll);
		LoadPrefab(Str.German_RagDoll);
		LoadPrefab(Str.Rubble);
	}
	
	public static GameObject GetPrefab(UID uid) {
#if UNITY_EDITOR
		if(ReferenceEquals(_unitPrefabs[(int)uid], null)) {
			Debug.LogError(">>>>> error _unitPrefabs UID is null " + uid.ToString());
		}
#endif
		return _unitPrefabs[(int)uid];
	}
	
	public static GameObject GetPrefab(string name) {
		GameObject output;
		if(!_etcPrefabs.TryGetValue(name, out output)) {
			Debug.LogError(">>>>> error _etcPrefabs.TryGetValue " + name);
			return null;
		}
		return output;
	}
	
	private static void LoadPrefab(UID uid) {
		GameObject go = Resources.Load("Prefabs/" + uid.ToString()) as GameObject;
		_unitPrefabs[(int)uid] = go;
	}
	
	private static void LoadPrefab(string name) {
		GameObject go = Resources.Load("Prefabs/" + name) as GameObject;
		_etcPrefabs.Add(name, go);
	}
	
	private static void LoadEffectPrefab(string name) {
		GameObject go = Resources.Load("Prefabs/Effects/" + name) as GameObject;
		_etcPrefabs.Add(name, go);
	}

	private static Dictionary<string, GameObject> _etcPrefabs = new Dictionary<string, GameObject>();

	private static GameObject[] _unitPrefabs;
	
	private static bool _loaded = false;
}
