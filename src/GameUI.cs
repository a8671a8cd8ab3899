/*
 * Runs the local player's in-match HUD and popups. Awake finds every UI object by scene path,
 * fills the start and end popups with both players' flag, grade and name, and builds eight deck
 * slots. It then registers itself as MatchInfo._gameUI, the object that tasks and game logic call
 * into. Any call that carries a side is ignored unless that side is the local player's. Match end
 * is deferred: EndMatch only stores the result, and Update opens the end popup once its time has
 * passed. Emoticons pass through three sbyte slots where -1 means empty, and Update shows and
 * clears them.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GameUI : MonoBehaviour, IGameUI
{    
    /// <summary>
    /// Must match the Deck1..Deck8 objects under /UICanvas/Deck. UpdateCoinUI reads this many
    /// entries from onDeck, so that array needs at least eight.
    /// </summary>
    private const int DECK_COUNT = 8;
    /// <summary>
    /// These caps only appear as the denominator of the HUD text. Nothing here enforces them.
    /// </summary>
    private const int MAX_COMMAND_POINT = 30;
    private const int MAX_UNIT_POPULATION = 30;
    private const int MAX_BUILDING_POPULATION = 10;

    private GameUITime _uiTime = null;
    private Text _coinText = null;
    private Text _unitPopulationText = null;
    private Text _buildingPopulationText = null;

    private GameObject _startPopup = null;
    private GameObject _endPopup = null;
    private GameObject _errorPopup = null;
    private GameObject _disconnectPopup = null;
    private GameObject _messagePopup = null;
    private GameObject _timedMessagePopup = null;
    private GameObject _bigTimedMessagePopup = null;
    
    public Material GrayscaleDisable;    
    /// <summary>
    /// Crate sprites, used at index crate - 1 and parallel to _crateCodes, so crate 1 maps to
    /// NORMAL, 2 to RARE and 3 to EPIC.
    /// </summary>
    public Sprite[] creates = null;
    public string[] _crateCodes = { "NORMAL", "RARE", "EPIC" };

    private DeckUI[] _deckUIs = new DeckUI[DECK_COUNT];
    /// <summary>
    /// Pending end result. It is non-null from the EndMatch call until Update has shown it.
    /// </summary>
    private MatchEndInfo _matchEndInfo = null;

    private GameObject _emoticonPanel = null;
    private GameObject _opponentEmoticonObj = null;
    private Emoticon _opponentEmoticon = null;
    private GameObject _myEmoticonObj = null;
    private Emoticon _myEmoticon = null;

    void Awake()
    {
        // In replay the whole HUD is disabled and Awake returns early, so this object never
        // registers as MatchInfo._gameUI.
        if (MatchInfo._gameMode == GAME_MODE.REPLAY)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        if (MatchInfo._gameMode != GAME_MODE.PVP &&
            MatchInfo._gameMode != GAME_MODE.PVP_AI)
        {
            // Emoticons are kept only in PVP and PVP_AI. Every other mode hides the emoticon
            // canvas.
            GameObject.Find("/UICanvas/Emoticon").gameObject.SetActive(false);
        }

        _uiTime = GameObject.Find("/UICanvas/Time").GetComponent<GameUITime>();

        _startPopup = transform.Find("StartPopup").gameObject;
        _endPopup = transform.Find("EndPopup").gameObject;
        _errorPopup = transform.Find("ErrorPopup").gameObject;
        _disconnectPopup = transform.Find("DisconnectPopup").gameObject;
        _messagePopup = transform.Find("MessagePopup").gameObject;
        _timedMessagePopup = transform.Find("TimedMessagePopup").gameObject;
        _bigTimedMessagePopup = transform.Find("BigTimedMessagePopup").gameObject;

        _startPopup.SetActive(true); // NOTE: need this because of SetText()
        _endPopup.SetActive(true); // NOTE: need this because of SetText()
        _errorPopup.SetActive(true); // NOTE: need this because of SetText()
        _disconnectPopup.SetActive(true); // NOTE: need this because of SetText()
        _messagePopup.SetActive(true); // NOTE: need this because of SetText()

        SetSpriteByNation(GameObject.Find("/UICanvas/StartPopup/Opponent/Flag"), MatchInfo.Opponent._nation, MatchInfo._oppSide);
        SetGradeSpriteByRank(GameObject.Find("/UICanvas/StartPopup/Opponent/Grade"), MatchInfo.Opponent._elo);
        SetText(GameObject.Find("/UICanvas/StartPopup/Opponent/Name"), MatchInfo.Opponent._name);
        SetSpriteByNation(GameObject.Find("/UICanvas/StartPopup/Me/Flag"), MatchInfo.Me._nation, MatchInfo._mySide);
        SetGradeSpriteByRank(GameObject.Find("/UICanvas/StartPopup/Me/Grade"), MatchInfo.Me._elo);
        SetText(GameObject.Find("/UICanvas/StartPopup/Me/Name"), MatchInfo.Me._name);

        SetSpriteByNation(GameObject.Find("/UICanvas/EndPopup/Opponent/Flag"), MatchInfo.Opponent._nation, MatchInfo._oppSide);
        SetGradeSpriteByRank(GameObject.Find("/UICanvas/EndPopup/Opponent/Grade"), MatchInfo.Opponent._elo);
        SetText(GameObject.Find("/UICanvas/EndPopup/Opponent/Name"), MatchInfo.Opponent._name);
        SetSpriteByNation(GameObject.Find("/UICanvas/EndPopup/Me/Flag"), MatchInfo.Me._nation, MatchInfo._mySide);
        SetGradeSpriteByRank(GameObject.Find("/UICanvas/EndPopup/Me/Grade"), MatchInfo.Me._elo);
        SetText(GameObject.Find("/UICanvas/EndPopup/Me/Name"), MatchInfo.Me._name);

        // Once the texts are filled, only the start popup stays visible. The two timed popups were
        // not force-activated and keep their scene state.
        _startPopup.SetActive(true);
        _endPopup.SetActive(false);
        _errorPopup.SetActive(false);
        _disconnectPopup.SetActive(false);
        _messagePopup.SetActive(false);

        _coinText = GameObject.Find("/UICanvas/Info/Coin/Number").GetComponent<Text>();
        _unitPopulationText = GameObject.Find("/UICanvas/Info/Unit/Number").GetComponent<Text>();
        _buildingPopulationText = GameObject.Find("/UICanvas/Info/Building/Number").GetComponent<Text>();

        // Slot i binds to scene object Deck(i+1), so for i = 0 every path begins with
        // /UICanvas/Deck/Deck1.
        for (int i = 0; i < DECK_COUNT; ++i)
        {
            string n = Convert.ToString(i + 1);

            DeckUI deckUI = new DeckUI();

            deckUI.bg = GameObject.Find("/UICanvas/Deck/Deck" + n + "/Grayscale").GetComponent<Image>();
            deckUI.img = GameObject.Find("/UICanvas/Deck/Deck" + n + "/Unit").GetComponent<Image>();
            deckUI.commandPoint = GameObject.Find("/UICanvas/Deck/Deck" + n + "/CoinIcon").GetComponent<Image>();

            deckUI.cbtn = GameObject.Find("/UICanvas/Deck/Deck" + n + "/Unit").GetComponent<CoolTimeButton>();
            // Every cooldown button is tied to the local side.
            deckUI.cbtn.SetPlayer(MatchInfo._mySide);

            deckUI.coin = GameObject.Find("/UICanvas/Deck/Deck" + n + "/CoinIcon/Number").GetComponent<Text>();

            deckUI.humanInfo = GameObject.Find("/UICanvas/Deck/Deck" + n + "/ExtraInfo/HumanInfo");
            deckUI.houseInfo = GameObject.Find("/UICanvas/Deck/Deck" + n + "/ExtraInfo/HouseInfo");
            deckUI.skillInfo = GameObject.Find("/UICanvas/Deck/Deck" + n + "/ExtraInfo/SkillInfo");

            _deckUIs[i] = deckUI;
        }

        GameObject.Find("/UICanvas/Opponent/Name").GetComponent<Text>().text = MatchInfo.Opponent._name;
        // The HUD badge always passes game.SIDE.UP, so it shows the red mark. The popups instead
        // use MatchInfo._oppSide.
        SetSpriteByNation(GameObject.Find("/UICanvas/Opponent/Nation"), MatchInfo.Opponent._nation, game.SIDE.UP);
        SetGradeSpriteByRank(GameObject.Find("/UICanvas/Opponent/Grade"), MatchInfo.Opponent._elo);

        // Registration happens only after every lookup above has run. Tasks reach this UI through
        // this static field.
        MatchInfo._gameUI = this;
        
        _emoticonPanel = transform.Find("EmoticonPanel").gameObject;
        _opponentEmoticonObj = transform.Find("OpponentEmoticon").gameObject;
        _opponentEmoticon = transform.Find("OpponentEmoticon").gameObject.GetComponent<Emoticon>();
        _myEmoticonObj = transform.Find("MyEmoticon").gameObject;
        _myEmoticon = transform.Find("MyEmoticon").gameObject.GetComponent<Emoticon>();

        // The emoticon widgets start hidden and all three slots start empty (-1). Update shows a
        // widget once SetEmoticon fills its slot.
        _emoticonPanel.SetActive(false);
        _opponentEmoticonObj.SetActive(false);
        _myEmoticonObj.SetActive(false);

        _emo = -1;
        _emoOpp = -1;
        _emoMe = -1;
    }

    void Start()
    {
        // Fills the population counters once at startup. Later changes appear only when the
        // Refresh methods are called again.
        RefreshUnitPopulation();
        RefreshBuildingPopulation();
    }

    void Update()
    {
        if(_matchEndInfo != null)
        {
            // The check is strict, so the popup opens on the first frame after matchEndTime.
            // Clearing the field afterwards makes it open only once.
            if (_matchEndInfo.matchEndTime < Time.time)
            {
                _EndMatch(_matchEndInfo.upscore, _matchEndInfo.downscore, _matchEndInfo.elo, _matchEndInfo.winpoint, _matchEndInfo.gold, _matchEndInfo.crate);
                _matchEndInfo = null;
            }
        }

        _SetEmoticon();
    }

    public void SetDeckUI(game.SIDE side, int coin, int idx, game.Props props)
    {
        // Changes for the opponent's deck are dropped. For the local deck, idx must be within
        // 0..7.
        if (side != MatchInfo._mySide)
            return;

        // The background and the unit image both load the unit's sprite from its uid.
        _deckUIs[idx].bg.sprite = ResManager.GetSprite(props._uid);
        LoadSprite(idx, props);
        _deckUIs[idx].cbtn.Init(props._coin);
        _deckUIs[idx].coin.text = Convert.ToString(props._coin);

        // H and M units show total population, which is per-unit population times unit count, so 2
        // × 3 shows 6. Buildings (B) show their building population. Any other type hides both,
        // and skillInfo keeps whatever state the scene gave it.
        if (props._type == game.UNIT_TYPE.H || props._type == game.UNIT_TYPE.M )
        {
            _deckUIs[idx].humanInfo.GetComponentInChildren<Text>().text = (props._unitPopulation * props._unitCount).ToString();
            _deckUIs[idx].houseInfo.SetActive(false);
            _deckUIs[idx].skillInfo.SetActive(false);
        }
        else if (props._type == game.UNIT_TYPE.B )
        {
            _deckUIs[idx].houseInfo.GetComponentInChildren<Text>().text = props._buildingPopulation.ToString();
            _deckUIs[idx].humanInfo.SetActive(false);
            _deckUIs[idx].skillInfo.SetActive(false);
        }
        else
        {
            _deckUIs[idx].humanInfo.SetActive(false);
            _deckUIs[idx].houseInfo.SetActive(false);
        }
    }

    public void UpdateCoinUI(game.SIDE side, int coin, game.Props[] onDeck)
    {
        if (side != MatchInfo._mySide)
            return;

        // Shows current points over the cap, for example 12/30.
        _coinText.text = coin.ToString() + "/" + Convert.ToString(MAX_COMMAND_POINT);

        for (int i = 0; i < DECK_COUNT; ++i)
        {
            // Every slot's sprite is reloaded, and then greyed or restored against the new coin
            // count.
            LoadSprite(i, onDeck[i]);
            UpdateSpriteByCoin(coin, i, onDeck[i]);
        }
    }

    public void UpdateTimeUI(int remainFrameDivFPS)
    {
        // The input is whole seconds left, so 125 shows 2:05. Seconds are padded to two digits and
        // minutes are not padded.
        int min = remainFrameDivFPS / 60;
        int sec = remainFrameDivFPS % 60;

        _uiTime.SetTime(min.ToString() + ":" + sec.ToString("D2"));
    }

    /// <summary>
    /// Only stores the result. Update shows the popup once matchEndTime has passed.
    /// </summary>
    public void EndMatch(int upscore, int downscore, int elo, int winpoint, int gold, int crate)
    {
        _matchEndInfo = new MatchEndInfo(upscore, downscore, elo, winpoint, gold, crate);
    }

    public void _EndMatch(int upscore, int downscore, int elo, int winpoint, int gold, int crate)
    {
        _endPopup.SetActive(true);

        string victory, opponentScore, myScore;

        // The outcome is from the local player's view. With up 3, down 1 and mySide DOWN, the
        // result is LOSE/WIN and DEFEAT. Equal scores give DRAW on all three labels.
        if (upscore > downscore)
        {
            if (MatchInfo._mySide == game.SIDE.UP)
            {
                myScore = "WIN";
                opponentScore = "LOSE";
                victory = "VICTORY";
            }
            else
            {
                myScore = "LOSE";
                opponentScore = "WIN";
                victory = "DEFEAT";
            }
        }
        else if (upscore < downscore)
        {
            if (MatchInfo._mySide == game.SIDE.DOWN)
            {
                myScore = "WIN";
                opponentScore = "LOSE";
                victory = "VICTORY";
            }
            else
            {
                myScore = "LOSE";
                opponentScore = "WIN";
                victory = "DEFEAT";
            }
        }
        else
        {
            myScore = "DRAW";
            opponentScore = "DRAW";
            victory = "DRAW";
        }
        
        // Hides the in-match HUD groups behind the end popup. They are not restored here.
        GameObject.Find("/UICanvas/Deck").SetActive(false);
        GameObject.Find("/UICanvas/Info").SetActive(false);
        GameObject.Find("/UICanvas/Time").SetActive(false);
        GameObject.Find("/UICanvas/Opponent").SetActive(false);

        SetText(GameObject.Find("/UICanvas/EndPopup/Victory"), victory);
        // Zero or a gain gets an explicit plus, so 0 shows +0 and 15 shows +15. A loss such as -12
        // keeps the minus sign that Convert produces.
        SetText(GameObject.Find("/UICanvas/EndPopup/Trophy"), (elo >=0 ? "+" : String.Empty) + Convert.ToString(elo));
        SetText(GameObject.Find("/UICanvas/EndPopup/Gold"), "+" + Convert.ToString(gold));
        SetText(GameObject.Find("/UICanvas/EndPopup/Opponent/Score"), opponentScore);
        SetText(GameObject.Find("/UICanvas/EndPopup/Me/Score"), myScore);

        // Crate codes 1..3 pick the sprite and localised name at index crate - 1. Any other value,
        // 0 included, hides the crate image instead.
        if (crate >= 1 && crate <= 3)
        {
            int crateIdx = crate - 1;
            GameObject.Find("/UICanvas/EndPopup/CrateImage").GetComponent<Image>().sprite = creates[crateIdx];
            string crateName = Localization.Get(_crateCodes[crateIdx]) + " " + Localization.Get("CARD_PACK");
            SetText(GameObject.Find("/UICanvas/EndPopup/Crate"), crateName);
        }
        else
        {
            GameObject.Find("/UICanvas/EndPopup/CrateImage").SetActive(false);
        }
    }

    public void SetScore(int upscore, int downscore)
    {
    }

    /// <summary>
    /// Error and Disconnect each show one of the two blocking popups and hide the other one and
    /// both message popups. The big timed popup is left as it is.
    /// </summary>
    public void Error(string message)
    {
        _messagePopup.SetActive(false);
        _timedMessagePopup.SetActive(false);
        _errorPopup.SetActive(true);
        _disconnectPopup.SetActive(false);

        SetText(GameObject.Find("/UICanvas/ErrorPopup/Message"), message);
    }
    public void Disconnect(string message)
    {
        _messagePopup.SetActive(false);
        _timedMessagePopup.SetActive(false);
        _errorPopup.SetActive(false);
        _disconnectPopup.SetActive(true);

        SetText(GameObject.Find("/UICanvas/DisconnectPopup/Message"), message);
    }
    /// <summary>
    /// Message and the timed variants only open their own popup. They never close the others.
    /// </summary>
    public void Message(string message)
    {
        _messagePopup.SetActive(true);

        SetText(GameObject.Find("/UICanvas/MessagePopup/Message"), message);
    }
    public void HideMessage()
    {
        _messagePopup.SetActive(false);
    }
    /// <summary>
    /// The popup is activated first, so its TimedPopup component is live when it receives the
    /// timeout.
    /// </summary>
    public void TimedMessage(string message, float timeout)
    {
        _timedMessagePopup.SetActive(true);
        _timedMessagePopup.GetComponent<TimedPopup>().SetTimeout(timeout);

        SetText(GameObject.Find("/UICanvas/TimedMessagePopup/Message"), message);
    }
    public void BigTimedMessage(string message, float timeout)
    {
        _bigTimedMessagePopup.SetActive(true);
        _bigTimedMessagePopup.GetComponent<TimedPopup>().SetTimeout(timeout);

        SetText(GameObject.Find("/UICanvas/BigTimedMessagePopup/Message"), message);
    }

    /// <summary>
    /// Forwards the rush signal to the clock. From then on, every SetTime makes the clock pop and
    /// flash red.
    /// </summary>
    public void Frame200()
    {
        _uiTime.Frame200();
    }

    public void Select(game.SIDE side, int idx)
    {
        if (side != MatchInfo._mySide)
            return;

        // Exactly one slot is highlighted: idx selects it and every other slot is deselected. An
        // idx outside 0..7 deselects all of them.
        for (int i = 0; i < DECK_COUNT; ++i)
        {
            if (idx == i)
                _deckUIs[i].cbtn.Select();
            else
                _deckUIs[i].cbtn.Deselect();
        }
    }

    /// <summary>
    /// idx is ignored, and every local deck slot is deselected.
    /// </summary>
    public void Deselect(game.SIDE side, int idx)
    {
        if (side != MatchInfo._mySide)
            return;

        for (int i = 0; i < DECK_COUNT; ++i)
        {
            _deckUIs[i].cbtn.Deselect();
        }
    }

    public void ResetCoolFrame(game.SIDE side, int idx)
    {
        if (side != MatchInfo._mySide)
            return;

        _deckUIs[idx].cbtn.ResetCoolFrame();
    }

    public void RefreshUnitPopulation()
    {
        // Shows the local side's count from GameLogic over the fixed cap, for example 12/30.
        _unitPopulationText.text = Convert.ToString(game.GameLogic.GetUnitPopulation(MatchInfo._mySide)) + "/" + Convert.ToString(MAX_UNIT_POPULATION);
    }

    public void RefreshBuildingPopulation()
    {
        _buildingPopulationText.text = Convert.ToString(game.GameLogic.GetBuildingPopulation(MatchInfo._mySide)) + "/" + Convert.ToString(MAX_BUILDING_POPULATION);
    }

    public void BackToMain()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }
    /// <summary>
    /// After a disconnect the game goes to the Start scene, not Main.
    /// </summary>
    public void RestartByDisconnect()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
    }

    private void LoadSprite(int idx, game.Props props)
    {
        _deckUIs[idx].img.sprite = ResManager.GetSprite(props._uid);
    }

    /// <summary>
    /// Affordability check on both the unit image and the coin icon. With 5 coins, a card costing 5
    /// keeps its colours and one costing 6 gets the grayscale material.
    /// </summary>
    private void UpdateSpriteByCoin(int coin, int idx, game.Props props)
    {
        if (coin >= props._coin)
        {
            _deckUIs[idx].img.material = null;
            _deckUIs[idx].commandPoint.material = null;
        }
        else
        {
            _deckUIs[idx].img.material = GrayscaleDisable;
            _deckUIs[idx].commandPoint.material = GrayscaleDisable;
        }
    }

    /// <summary>
    /// Colour follows side, not owner: UP gets the red marks and DOWN the blue. Any nation other
    /// than DEU gets the US mark.
    /// </summary>
    private void SetSpriteByNation(GameObject obj, game.NATION nation, game.SIDE side)
    {
        string path;

        if (side == game.SIDE.UP)
        {
            if (nation == game.NATION.DEU)
                path = Str.GermanMarkRed;
            else
                path = Str.USMarkRed;
        }
        else
        {
            if (nation == game.NATION.DEU)
                path = Str.GermanMarkBlue;
            else
                path = Str.USMarkBlue;
        }

        obj.GetComponent<Image>().sprite = ResManager.GetSprite(path);
    }

    private void SetGradeSpriteByRank(GameObject obj, int elo)
    {
        // Looks up the arena row that covers this elo and uses its image path as the grade badge.
        obj.GetComponent<Image>().sprite = ResManager.GetSprite(MiniCombatServer.CommonData.ArenaInfoTable.GetByElo(elo).Image);
    }

    private void SetText<T>(GameObject obj, T rhs)
    {
        // Generic, so callers can pass ints or strings. The target object must carry a Text
        // component.
        obj.GetComponent<Text>().text = Convert.ToString(rhs);
    }

    //----------------------------------------
    // Emoticon
    //----------------------------------------
    private sbyte _emo;
    /// <summary>
    /// _emo holds the local pick waiting to be collected, while _emoOpp and _emoMe wait to be
    /// displayed. In all three, -1 means empty.
    /// </summary>
    private sbyte _emoOpp;
    private sbyte _emoMe;

    public sbyte GetEmoticon()
    {
        // Read and clear: a second call returns -1 until SetNewEmoticon stores a new pick.
        sbyte ret = _emo;
        _emo = -1;
        return ret;
    }

    public void SetEmoticon(game.SIDE side, sbyte emoticon)
    {
        // -1 is the empty marker, so it never overwrites a pending emoticon.
        if (emoticon == -1)
            return;
        if (MatchInfo._mySide == side)
        {
            _emoMe = emoticon;
        }
        else
        {
            _emoOpp = emoticon;
        }
    }
    public void _SetEmoticon()
    {
        // Each filled slot is shown once and then cleared. The same emoticon shows again only when
        // SetEmoticon fills the slot again.
        if (_emoMe != -1)
        {
            _myEmoticonObj.SetActive(true);
            _myEmoticon.Set(_emoMe);
            _emoMe = -1;
        }

        if (_emoOpp != -1)
        {
            _opponentEmoticonObj.SetActive(true);
            _opponentEmoticon.Set(_emoOpp);
            _emoOpp = -1;
        }
    }
    public void ShowEmoticonPanel()
    {
        _emoticonPanel.SetActive(true);
    }

    public void SetNewEmoticon(int id)
    {
        // The converted code waits for GetEmoticon to collect it. In PVP_AI it is collected at
        // once and placed in the local display slot, so it appears on the next Update.
        _emo = (sbyte)Emoticon.FromId(id);

        if (MatchInfo._gameMode == GAME_MODE.PVP_AI)
        {
            SetEmoticon(MatchInfo._mySide, GetEmoticon());
        }
    }
    //----------------------------------------
    // Emoticon
    //----------------------------------------
}
