/*
 * Builds sprite lookups from inspector lists in Awake and serves them through static GetSprite
 * calls on the single _instance. Unit sprites go into an array indexed by UID; string lookups are
 * routed by name prefix to the rank, red, blue or nation table.
 */
using System.Collections.Generic;
using game;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////
// リソースファイルを読み込む
///////////////////////////////////////////////////////////////////////////
public class ResManager : MonoBehaviour
{
	public List<MySprite> _nationSpriteMap = null;
	public List<MySprite> _rankSpriteMap = null;
	public List<MySprite> _unitSpriteMap = null;
    public List<MySprite> _redSpriteMap = null;
    public List<MySprite> _blueSpriteMap = null;
    /// <summary>
    /// Set in Awake; the static getters need an Awake to have run and use the instance that ran
    /// last.
    /// </summary>
    private static ResManager _instance = null;

    #region member

    private Dictionary<string, Sprite> _nations = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> _ranks = new Dictionary<string, Sprite>();
    /// <summary>
    /// Indexed by UID value, below UID.Size.
    /// </summary>
    private Sprite[] _units = new Sprite[(int)UID.Size];
    private Dictionary<string, Sprite> _reds = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> _blues = new Dictionary<string, Sprite>();

    #endregion

    #region function
    private void Awake ()
	{
        _instance = this;

		for (int i = 0; i < _nationSpriteMap.Count; i++) 
		{
			// Dictionary.Add throws on a repeated name, so the names in each list must be unique.
			_nations.Add(_nationSpriteMap[i].name, _nationSpriteMap[i].img);
		}
        
        for (int i = 0; i < _rankSpriteMap.Count; i++)
		{
			_ranks.Add(_rankSpriteMap[i].name, _rankSpriteMap[i].img);
		}

        for (int i = 0; i < _unitSpriteMap.Count; i++)
        {
            UID uid;
            // Names that don't convert to a UID are logged and skipped, leaving their slot null,
            // so GetSprite(UID) returns null for them.
            if (!Stat.ConvertStrToEnum(_unitSpriteMap[i].name, out uid))
            {
                Debug.LogError("invalid uid string:" + _unitSpriteMap[i].name);
            }
            else
            {
                _units[(int) uid] = _unitSpriteMap[i].img;
            }
        }

        for (int i = 0; i < _redSpriteMap.Count; i++)
        {
            _reds.Add(_redSpriteMap[i].name, _redSpriteMap[i].img);
        }

        for (int i = 0; i < _blueSpriteMap.Count; i++)
        {
            _blues.Add(_blueSpriteMap[i].name, _blueSpriteMap[i].img);
        }
    }

    public static Sprite GetSprite(UID uid)
    {
        return _instance._units[(int)uid];
    }

    public static Sprite GetSprite(string str)
    {
        Sprite sp;
        // The prefix picks the table: "rank" only _ranks, "red" _reds, "blue" _blues, anything
        // else _nations; a missing name logs an error and returns null.
        if (str.StartsWith("rank"))
        {
            if (!_instance._ranks.TryGetValue(str, out sp))
            {
                Debug.LogError("not exist:" + str);
                return null;
            }

            return sp;
        }

        if (str.StartsWith("red"))
        {
            if (!_instance._reds.TryGetValue(str, out sp))
            {
                Debug.LogError("not exist:" + str);
                return null;
            }

            return sp;
        }

        if (str.StartsWith("blue"))
        {
            if (!_instance._blues.TryGetValue(str, out sp))
            {
                Debug.LogError("not exist:" + str);
                return null;
            }

            return sp;
        }

        if (!_instance._nations.TryGetValue(str, out sp))
        {
            Debug.LogError("not exist:" + str);
            return null;
        }

        return sp;
    }

    #endregion
    
    /// <summary>
    /// Serializable so the lists can be edited in the inspector.
    /// </summary>
    [System.Serializable]
	public struct MySprite 
	{
		public string name;	// sprite名
		public Sprite img;		// spriteオブジェクト
	};    
}
