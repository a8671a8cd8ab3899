/*
 * Shows one card's details in a popup. SetCardData stores the card key and stats, then UpdateUI
 * fills the labels, flag, stat rows and use button from them. While the window exists it listens
 * for card level-ups and a close request. A level-up for the shown card reloads its stats and
 * redraws. Using the card posts the stored key to listeners and closes the window.
 */
using System.Collections.Generic;
using UnityEngine;
using game;

public class CardDetailWindow : MonoBehaviour {
    public GameObject Window;

    public UISprite _spriteCard;
    public UILabel _labelName;
    public UILabel _labelGrade;
    public UISprite _spriteGradeBg;
    public UISprite _spriteFlag;
    public UILabel _labelDesc;
    public UILabel _labelUnitType;
    public UILabel _labelEnergyCost;
    public UISprite _spriteStackBar;
    public UILabel _spriteStackCount;

    public UIGrid _grid;
    public UIScrollView _scrollview;
    public GameObject _statItemPrefabSample;

    public GameObject _objectUseButton;

    /// <summary>
    /// Null until SetCardData runs.
    /// </summary>
    private Props _props = null;
    /// <summary>
    /// Rows built by the last refresh, kept so the next refresh can remove them.
    /// </summary>
    private List<GameObject> _listStatGameObject = new List<GameObject>();

    /// <summary>
    /// Key handed back to listeners when the card is used; serialized so it shows in the Inspector.
    /// </summary>
    [SerializeField] private string _propskey = string.Empty;

    /// <summary>
    /// Registers in Awake so the window hears level-up and close messages from the moment it
    /// exists; OnDestroy removes both observers.
    /// </summary>
    void Awake () {
        NotificationCenter center = SceneSingleton<NotificationCenter>.Instance;
        if(center != null)
        {
            center.AddObserver(On_LevelUp_Card_Completed, Message.LevelUp_Card_Completed);
            center.AddObserver(On_Card_Detail_Window_Close, Message.Card_Detail_Window_Close);
        }
    }

    void OnDestroy()
    {
        NotificationCenter center = SceneSingleton<NotificationCenter>.Instance;
        if (center != null)
        {
            SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Popup_Close, gameObject);
            center.RemoveObserver(On_LevelUp_Card_Completed);
            center.RemoveObserver(On_Card_Detail_Window_Close);
        }
    }

    public void SetCardData(string key, Props props)
    {
        _propskey = key;
        _props = props;

        UpdateUI();
    }

    private void UpdateUI()
    {
        // If several name or detail entries come back, the last one wins; a missing entry leaves
        // that label empty.
        List<StatDisplay> listStat =  StatDisplay.GetNameAndDetail(_props._uid);

        string name = string.Empty;
        string detail = string.Empty;

        foreach (StatDisplay stat in listStat)
        {
            if(stat.key == "name")
            {
                name = stat.val;
            }
            else if (stat.key == "detail")
            {
                detail = stat.val;
            }
        }

        _labelDesc.text = detail;
        _labelEnergyCost.text = _props._coin.ToString();
        _labelName.text = name;

        // Only the five listed unit types get a localized label; any other value shows the literal
        // text Unknown.
        if (_props._type == UNIT_TYPE.INFANTRY)
        {
            _labelUnitType.text = Localization.Get("UNIT_TYPE_HUMAN");
        }
        else if(_props._type == UNIT_TYPE.M)
        {
            _labelUnitType.text = Localization.Get("UNIT_TYPE_VEHICLE");
        }
        else if (_props._type == UNIT_TYPE.B)
        {
            _labelUnitType.text = Localization.Get("UNIT_TYPE_BUILDING");
        }
        else if (_props._type == UNIT_TYPE.A)
        {
            _labelUnitType.text = Localization.Get("UNIT_TYPE_AIR");
        }
        else if (_props._type == UNIT_TYPE.E)
        {
            _labelUnitType.text = Localization.Get("UNIT_TYPE_ETC");
        }
        else
        {
            _labelUnitType.text = "Unknown";
        }
        _spriteCard.spriteName = _props.Name;

        // Nations other than the two mapped ones get an empty sprite name.
        if(_props._nation == NATION.USA)
        {
            _spriteFlag.spriteName = "flag_us";
        }
        else if (_props._nation == NATION.DEU)
        {
            _spriteFlag.spriteName = "flag_german";
        }
        else
        {
            _spriteFlag.spriteName = string.Empty;
        }

        // Fetched before the grid check and used only for the ownership test at the end.
        Dictionary<int, MiniCombatProtocol.Card> dicInventory = MemoryStorage.GetInventory();
        
        // 카드 영웅 능력치 설정
        if (_grid == null)
            return;

        // Without a grid the method has already returned, leaving the old rows and the use button
        // unchanged. Otherwise the old rows are detached and destroyed first, so a redraw does not
        // stack rows.
        foreach (GameObject statRow in _listStatGameObject)
        {
            _grid.RemoveChild(statRow.transform);
            Destroy(statRow);
        }
        _grid.Reposition();
        _listStatGameObject.Clear();

        // Passes the current level and the next one, so level 3 asks for 3 and 4; one row is built
        // for each returned entry.
        List<StatDisplay> listdisplay = StatDisplay.Get(_props._uid, _props._level + 0 , _props._level + 1 );
        foreach (StatDisplay item in listdisplay)
        {
            // Each row is parented to the grid at the local origin with unit scale, leaving its
            // placement to Reposition.
            GameObject statRow = GameObject.Instantiate(_statItemPrefabSample, new Vector3(0, 0, 1), Quaternion.identity);
            statRow.transform.parent = _grid.gameObject.transform;
            statRow.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            statRow.transform.localScale = Vector3.one;

            StatItem statItem = statRow.GetComponent<StatItem>();
            statItem.SetStatData(item);

            _listStatGameObject.Add(statRow);
        }
        _grid.Reposition();

        // Order matters: a card already in the battle deck hides the button even for subscribers
        // or owners. Otherwise a subscription shows it, and failing that, ownership in the
        // inventory keyed by the integer uid does.
        if(SceneSingleton<DeckManager>.Instance.IsExistInBattleDeck(_props._uid))
        {
            _objectUseButton.SetActive(false);
        }
        else if (MemoryStorage.IsSubscription)
        {
            _objectUseButton.SetActive(true);
        }
        else if (dicInventory.ContainsKey((int)_props._uid))
        {
            _objectUseButton.SetActive(true);
        }
        else
        {
            _objectUseButton.SetActive(false);
        }
    }

    public void OnCloseButton()
    {
        // Destroying the object triggers OnDestroy, which announces Popup_Close and unregisters
        // the observers.
        Destroy(gameObject);
    }

    public void OnUseCard()
    {
        Dictionary<string, object> parameter = new Dictionary<string, object>();
        parameter.Add("key", _propskey);

        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Collection_Card_Use_Clicked, parameter, 0.001f);
        OnCloseButton();
    }

    public void On_LevelUp_Card_Completed(Notification notification)
    {
        // The uid is compared as an int, so userInfo must carry int values under id and level;
        // other cards are ignored.
        int uid = (int)notification.userInfo["id"];
        if(uid != (int)_props._uid)
        {
            return;
        }

        int level = (int)notification.userInfo["level"];

        // A level-up of card 7 to level 5 reloads card 7's stats at level 5 and redraws the whole
        // window.
        _props = Stat.Get(_props._uid, level);

        UpdateUI();
    }

    public void On_Card_Detail_Window_Close(Notification notification)
    {
        OnCloseButton();
    }
}
