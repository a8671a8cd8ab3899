using game;
using UnityEngine;

public static class Initializer
{
	public static void Awake() {
		// Unity ignores targetFrameRate while vSync is on, so vSync is turned off first.
		QualitySettings.vSyncCount = 0;    // 프레임간 wait 걸 때 vsync 꺼 두는 게 좋음. 필요할때만 on
		
		// Android Quality Setting Overidden By Build..
		Application.targetFrameRate = 30;
	}
	
	public static void Init() {
		Res.Load();

		TextAsset statFile = Resources.Load<TextAsset>("Data/balance");
		// A failed balance load stops startup here.
		if (!Stat.LoadData(statFile.bytes)) {
			throw new System.Exception("load from local statFile FAILED !!!");
		}
	
	    TextAsset mapFile = Resources.Load<TextAsset>("Data/map");
		d2fog.MapDataManager.Init(mapFile.bytes);
	}
}
