/*
 * Replay-mode HUD: it deactivates itself outside GAME_MODE.REPLAY and otherwise registers as
 * MatchInfo._gameUI, so game logic drives it through IGameUI calls for deck cards, coins, time,
 * population and match end. Awake fills the start and end popups and binds two SideUI panels so
 * that the local side (_mySide) always appears in the lower "Down" panels. EndMatch only stores
 * the result; Update shows the result popup once matchEndTime has passed. Buttons call Pause,
 * Speed, ToggleFog and Exit, and Escape returns to the Main scene after a one-second message.
 */
using System;
using game;
using MiniCombatServer.CommonData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

////////////////////////////////////////////////////////////////////////////////////
// replay用のUIクラス
////////////////////////////////////////////////////////////////////////////////////
public class ReplayUI : MonoBehaviour, IGameUI
{
	private GameUITime _uiTime = null;
    /// <summary>
    /// Indexed by (int)SIDE, not by screen position; Awake binds each SideUI to its "Up" or "Down"
    /// objects.
    /// </summary>
    private readonly SideUI[] _uis = new SideUI[2] { new SideUI(), new SideUI() };

    /// <summary>
    /// Index 0 is the red toggle and 1 the blue one, matching the side index ToggleFog passes to
    /// Fog.
    /// </summary>
    private Toggle[] _toggleFogs = new Toggle[2];

    public Material GrayscaleDisable = null;

    /// <summary>
    /// _pauseSprites needs entries 0 (running) and 1 (paused); _speedSprites needs one entry per
    /// ReplaySpeed value.
    /// </summary>
    public Sprite[] _pauseSprites = null;
    public Sprite[] _speedSprites = null;
    
    private Image _pauseImage = null;
    private Image _speedImage = null;

    /// <summary>
    /// Non-null from EndMatch until the Update that shows the result.
    /// </summary>
    private MatchEndInfo _matchEndInfo;

    private GameObject _startPopup = null;
    private GameObject _endPopup = null;
    private GameObject _timedMessagePopup = null;
    /// <summary>
    /// Blocks repeated Escape presses once the return to Main is scheduled.
    /// </summary>
    private bool _backToMain = false;

    private void Awake()
    {
        if (MatchInfo._gameMode != GAME_MODE.REPLAY)
        {
            gameObject.SetActive(false);
            return;
        }

        // MatchInfo must already hold both players when this runs.
        _uiTime = GameObject.Find("/UICanvasReplay/Time").GetComponent<GameUITime>();

        _startPopup = transform.Find("StartPopup").gameObject;
        _endPopup = transform.Find("EndPopup").gameObject;
        _timedMessagePopup = transform.Find("TimedMessagePopup").gameObject;
        
        //試合開始画面設定
        _startPopup.SetActive(true);
        // EndPopup is activated while being filled because GameObject.Find only returns active
        // objects; it is hidden again below.
        _endPopup.SetActive(true);
        {
            //国情報
            SetSpriteByNation(GameObject.Find("/UICanvasReplay/StartPopup/Opponent/Flag"), MatchInfo.Opponent._nation, MatchInfo._oppSide);
            //グレード
            SetGradeSpriteByRank(GameObject.Find("/UICanvasReplay/StartPopup/Opponent/Grade"), MatchInfo.Opponent._elo);
            //名前
            SetText(GameObject.Find("/UICanvasReplay/StartPopup/Opponent/Name"), MatchInfo.Opponent._name);

            SetSpriteByNation(GameObject.Find("/UICanvasReplay/StartPopup/Me/Flag"), MatchInfo.Me._nation, MatchInfo._mySide);
            SetGradeSpriteByRank(GameObject.Find("/UICanvasReplay/StartPopup/Me/Grade"), MatchInfo.Me._elo);
            SetText(GameObject.Find("/UICanvasReplay/StartPopup/Me/Name"), MatchInfo.Me._name);
        }

        //リザルト画面設定
        {
            SetSpriteByNation(GameObject.Find("/UICanvasReplay/EndPopup/Opponent/Flag"), MatchInfo.Opponent._nation, MatchInfo._oppSide);
            SetGradeSpriteByRank(GameObject.Find("/UICanvasReplay/EndPopup/Opponent/Grade"), MatchInfo.Opponent._elo);
            SetText(GameObject.Find("/UICanvasReplay/EndPopup/Opponent/Name"), MatchInfo.Opponent._name);

            SetSpriteByNation(GameObject.Find("/UICanvasReplay/EndPopup/Me/Flag"), MatchInfo.Me._nation, MatchInfo._mySide);
            SetGradeSpriteByRank(GameObject.Find("/UICanvasReplay/EndPopup/Me/Grade"), MatchInfo.Me._elo);
            SetText(GameObject.Find("/UICanvasReplay/EndPopup/Me/Name"), MatchInfo.Me._name);
        }

        _startPopup.SetActive(true);
        _endPopup.SetActive(false);
        _timedMessagePopup.SetActive(false);

        _pauseImage = GameObject.Find("/UICanvasReplay/ButtonLeft/Pause").GetComponent<Image>();
        _speedImage = GameObject.Find("/UICanvasReplay/ButtonLeft/Speed").GetComponent<Image>();
        var toggleRed = GameObject.Find("/UICanvasReplay/ButtonRight/ToggleRed");
        var toggleBlue = GameObject.Find("/UICanvasReplay/ButtonRight/ToggleBlue");
        _toggleFogs[0] = toggleRed.GetComponent<Toggle>();
        _toggleFogs[1] = toggleBlue.GetComponent<Toggle>();

        // With _mySide DOWN the panels match the sides; with _mySide UP the UP player is drawn in
        // the Down panels and the DOWN player in the Up panels, keeping the local player at the
        // bottom.
        if (MatchInfo._mySide == game.SIDE.DOWN)
        {
            _uis[(int)game.SIDE.UP].Init(game.SIDE.UP, "Up");
            _uis[(int)game.SIDE.DOWN].Init(game.SIDE.DOWN, "Down");
            SetNameGrade(game.SIDE.UP, "Up");
            SetNameGrade(game.SIDE.DOWN, "Down");
        }
        else
        {
            _uis[(int)game.SIDE.UP].Init(game.SIDE.UP, "Down");
            _uis[(int)game.SIDE.DOWN].Init(game.SIDE.DOWN, "Up");
            SetNameGrade(game.SIDE.UP, "Down");
            SetNameGrade(game.SIDE.DOWN, "Up");
            // Swaps the toggle positions so red (UP) and blue (DOWN) stay beside their player's
            // panels after the swap.
            Vector3 red = toggleRed.transform.position;
            toggleRed.transform.position = toggleBlue.transform.position;
            toggleBlue.transform.position = red;
        }

        // Registered last, so game logic reaches this UI only after every reference above is
        // bound.
        MatchInfo._gameUI = this;
    }

	void Start()
	{
        // Initial population counts; later changes arrive through the Refresh calls.
        RefreshUnitPopulation();
        RefreshBuildingPopulation();
        _backToMain = false;
	}

    void Update()
    {
        // The popup appears on the first Update after matchEndTime, and clearing the stored info
        // makes it run once.
        if(_matchEndInfo != null && _matchEndInfo.matchEndTime < Time.time)
        {
            _EndMatch(_matchEndInfo.upscore, _matchEndInfo.downscore, _matchEndInfo.elo, _matchEndInfo.winpoint, _matchEndInfo.gold, _matchEndInfo.crate);
            _matchEndInfo = null;
        }

        if (Input.GetKeyUp(KeyCode.Escape) && !_backToMain)
        {
            _backToMain = true; // 2回押し対策
            TimedMessage(Localization.Get("BACK_TO_MAIN"), 1.0f);
            // Invoke calls by name, so the string must match BackToMain; the delay equals the
            // message timeout.
            Invoke("BackToMain", 1.0f);
        }
    }

    // GameLogic -> IGameUI -> GameUI
    // sideのidx番目のカードを表示する
	public void SetDeckUI(game.SIDE side, int coin, int idx, Props props)
	{
        SideUI ui = _uis[(int)side];

        // 背景画像に新規画像をセットする
        ui._deckUIs[idx].bg.sprite = ResManager.GetSprite(props._uid);

        // すでに部隊を出しているなら表示されているはずなのでそれをなくす
        LoadSprite(idx, props, ui._deckUIs);

        // costによって画像を切り替える(部隊否認と同じ)
        UpdateSpriteByCoin(coin, idx, props, ui._deckUIs);

        // coin
        ui._deckUIs[idx].coin.text = Convert.ToString(props._coin);
	}

    // GameLogic -> IGameUI -> GameUI
    // 設置可能コストの更新
    public void UpdateCoinUI(game.SIDE side, int coin, Props[] onDeck)
    {
        SideUI ui = _uis[(int)side];
        ui._coinText.text = coin.ToString() + "/" + Convert.ToString(VIEW_CONSTANT.MAX_COIN);

        // フレーム更新によりcoinは変化
        for (int i = 0; i < VIEW_CONSTANT.DECK_COUNT; i++)
        {
            // Every slot is re-tinted on each coin update because affordability changes as coin
            // changes.
            UpdateSpriteByCoin(coin, i, onDeck[i], ui._deckUIs);
        }
    }

    // GameLogic -> IGameUI -> GameUI
    // 残り時間の更新
    public void UpdateTimeUI(int remainFrameDivFPS)
    {
        // Input is whole seconds left; 125 gives 2 and 5, shown as "2:05".
        int remainMinute = remainFrameDivFPS / 60;
        int remainSecond = remainFrameDivFPS % 60;
        _uiTime.SetTime(remainMinute.ToString() + ":" + remainSecond.ToString("D2"));
    }

	public void EndMatch(int upscore, int downscore, int elo, int winpoint, int gold, int crate)
	{
        // Only stores the values; Update calls _EndMatch later.
        _matchEndInfo = new MatchEndInfo(upscore, downscore, elo, winpoint, gold, crate);
	}

    public void _EndMatch(int upscore, int downscore, int elo, int winpoint, int gold, int crate)
    {
        _endPopup.SetActive(true);

        string victory;
        string myScore;
        string opponentScore;

        // The outcome compares the scores and flips with _mySide: upscore 3 and downscore 1 with
        // _mySide DOWN shows LOSE for me, WIN for the opponent and "DEFEAT"; equal scores show
        // DRAW everywhere.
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

        // HUD panels are hidden so only the result popup remains.
        GameObject.Find("/UICanvasReplay/DownDeck").SetActive(false);
        GameObject.Find("/UICanvasReplay/DownPlayer").SetActive(false);
        GameObject.Find("/UICanvasReplay/UpDeck").SetActive(false);
        GameObject.Find("/UICanvasReplay/UpPlayer").SetActive(false);
        GameObject.Find("/UICanvasReplay/Time").SetActive(false);
        GameObject.Find("/UICanvasReplay/ButtonLeft").SetActive(false);
        GameObject.Find("/UICanvasReplay/ButtonRight").SetActive(false);

        SetText(GameObject.Find("/UICanvasReplay/EndPopup/Victory"), victory);
        SetText(GameObject.Find("/UICanvasReplay/EndPopup/Opponent/Score"), opponentScore);
        SetText(GameObject.Find("/UICanvasReplay/EndPopup/Me/Score"), myScore);
    }

    /// <summary>
    /// IGameUI members with no replay behavior are left empty.
    /// </summary>
    public void SetScore(int upscore, int downscore)
    {

    }

    public void Error(string message)
    {

    }

    public void Disconnect(string message)
    {

    }
  
    public void Message(string message)
    {

    }

    public void HideMessage()
    {

    }

    public void TimedMessage(string message, float timeout)
    {
        // The message text is set after activation so GameObject.Find can locate it.
        _timedMessagePopup.SetActive(true);
        _timedMessagePopup.GetComponent<TimedPopup>().SetTimeout(timeout);
        SetText(GameObject.Find("/UICanvasReplay/TimedMessagePopup/Message"), message);
    }

    public void BigTimedMessage(string message, float timeout)
    {

    }

    public void Frame200()
    {
        _uiTime.Frame200();
    }

    public void Select(game.SIDE side, int idx)
    {

    }

    public void Deselect(game.SIDE side, int idx)
    {

    }

    // 部隊が設置されクールタイムに入ったので時間を最大値にする
    public void ResetCoolFrame(game.SIDE side, int idx)
    {
        // Restarts the cool-time display of the given side's deck slot.
        _uis[(int) side]._deckUIs[idx].cbtn.ResetCoolFrame();
    }

    // ユニット人口
    public void RefreshUnitPopulation()
    {
        for (int i = 0; i < 2; i++)
        {
            // Both sides are refreshed on every call, shown as current/max.
            _uis[i]._unitPopulationText.text = Convert.ToString(GameLogic.GetUnitPopulation((SIDE)i)) + "/" + Convert.ToString(CONSTANT.MAX_UNIT_POPULATION);
        }
    }

    // 建築物人口
    public void RefreshBuildingPopulation()
    {
        for (int i = 0; i < 2; i++)
        {
            _uis[i]._buildingPopulationText.text = Convert.ToString(GameLogic.GetBuildingPopulation((SIDE)i)) + "/" + Convert.ToString(CONSTANT.MAX_BUILDING_POPULATION);
        }
    }

    public void BackToMain()
    {
        SceneManager.LoadScene("Main");
    }

    /////////////////////////////////////////////////////////////////////////
    // Event

    public void Exit()
    {
        GameManager.Instance.Exit();
    }

    public void Pause()
    {
        GameManager.Instance.ToggleReplay();
        // The sprite is read after toggling, so it shows the new state.
        _pauseImage.sprite = _pauseSprites[GameManager.Instance.ReplayPause ? 1 : 0];
    }

    public void Speed()
    {
        GameManager.Instance.ToggleReplaySpeed();
        // ReplaySpeed is used directly as the sprite index.
        _speedImage.sprite = _speedSprites[GameManager.Instance.ReplaySpeed];
    }

    public void ToggleFog()
    {
        // Every toggle is reapplied on each call; i is both the toggle index and the side passed
        // to Fog.
        for (int i = 0; i < _toggleFogs.Length; i++)
        {
            if (_toggleFogs[i].isOn)
            {
                game.Fog.AddSideFlag((game.SIDE)i);
            }
            else
            {
                game.Fog.RemoveSideFlag((game.SIDE)i);
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////
    // Privateメソッド
    /////////////////////////////////////////////////////////////////////////
    private void LoadSprite(int idx, Props props, DeckUI[] deckUIs)
    {
        deckUIs[idx].img.sprite = ResManager.GetSprite(props._uid);
    }

    private void UpdateSpriteByCoin(int coin, int idx, Props props, DeckUI[] deckUIs)
    {
        // グレースケールからカラーへ変更
        if (coin >= props._coin)
        {
            // A coin equal to the cost counts as affordable: cost 4 with coin 4 restores the
            // default material, coin 3 applies GrayscaleDisable.
            deckUIs[idx].img.material = null;
            deckUIs[idx].commandPoint.material = null;
        }
        // カラーからグレースケールへ変更
        else
        {
            deckUIs[idx].img.material = GrayscaleDisable;
            deckUIs[idx].commandPoint.material = GrayscaleDisable;
        }
    }

    private void SetNameGrade(game.SIDE userSide, string uiSide)
    {
        // uiSide picks the screen panel and userSide the player whose data fills it, matching
        // Awake's swap.
        string head = "/UICanvasReplay/" + uiSide + "Player/";
        GameObject obj;

        // 名前
        obj = GameObject.Find(head + "Name");
        obj.GetComponent<Text>().text = MatchInfo.Info(userSide)._name;

        // ランク
        SetGradeSpriteByRank(GameObject.Find(head + "Grade"), MatchInfo.Info(userSide)._elo);
    }

    private void SetSpriteByNation(GameObject obj, NATION nation, game.SIDE side)
    {
        string sprite;
        // UP uses red marks and DOWN blue; DEU selects the German mark and any other nation the US
        // one.
        if (side == SIDE.UP)
        {
            sprite = nation == NATION.DEU ? Str.GermanMarkRed : Str.USMarkRed;
        }
        else
        {
            sprite = nation == NATION.DEU ? Str.GermanMarkBlue : Str.USMarkBlue;
        }

        obj.GetComponent<Image>().sprite = ResManager.GetSprite(sprite);
    }

    private void SetGradeSpriteByRank(GameObject obj, int elo)
    {
        // The grade image comes from the ArenaInfoTable entry for the elo.
        obj.GetComponent<Image>().sprite = ResManager.GetSprite(ArenaInfoTable.GetByElo(elo).Image);
    }

    private void SetText<T>(GameObject obj, T rhs)
    {
        // Convert.ToString lets one helper show strings and numbers alike.
        obj.GetComponent<Text>().text = Convert.ToString(rhs);
    }
}
