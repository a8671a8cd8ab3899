/*
 * Runs one side's unit deployment for a match. Start loads the side's mode, deck and level from
 * MatchInfo, fills the deck slots and shows them in the UI. Update then routes by mode: INPUT
 * polls the mouse, AI asks BaseAI, and NETWORK and REPLAY do nothing per frame. Human input has
 * two paths: drag from a deck button (OnButtonDown, OnButtonDrag, OnButtonUp), or click a button
 * and then press, drag and release on the terrain (OnButtonClick, then UpdateMouseDown/Move/Up,
 * which reuse the drag path). Both paths, and the AI, end in CanCreateUnit followed by CreateUnit.
 * OnCreateUnitReplay repeats the coin, cooldown and population bookkeeping for replayed spawns.
 */
using UnityEngine;
using System;
using d2;
using game;

public class Player: MonoBehaviour {
    /// <summary>
    /// The side this player controls; it is the key for MatchInfo, the coin UI and the population
    /// counters.
    /// </summary>
    public game.SIDE	_side;

    private PLAYER_MODE		_playerMode;
    private Deck			_deck;
    private int				_userLevel;

    private int				_coinFrame;		// 마지막으로 코인 증가한  프레임
    /// <summary>
    /// Static, so every Player shares one value. ShortenCoinInterval switches it from 50 to 33
    /// frames, and no member of this class sets it back.
    /// </summary>
    static private int		_coinInterval = COIN_INTERVAL;
    const  int				COIN_INTERVAL = 50;
    const  int				COIN_INTERVAL_RUSH = 33;

    private int				_coin=VIEW_CONSTANT.START_COIN;		// 처음은 10개에서 시작한다.
    /// <summary>
    /// Deck slots indexed by button index, filled by SetDeck in the deck's enumeration order.
    /// </summary>
    private game.Props[]	_onDeck = new game.Props[VIEW_CONSTANT.DECK_COUNT];
    /// <summary>
    /// Frame of the last spawn per slot. It starts at 0, so a slot with a 60-frame cooldown stays
    /// blocked until frame 60 (at frame 30, 30 - 0 &lt; 60).
    /// </summary>
    private int[]			_lastCreateFrame = new int[VIEW_CONSTANT.DECK_COUNT];

    /// <summary>
    /// Selects only layer 8, so GetMousePosition's raycast hits nothing but the terrain.
    /// </summary>
    private int				_terrainLayerMask=1<<8;	// terrain layer mask

	// UI 정보를 처리하기 위한 업데이트
	private int				_clicked=-1;			// 지금 클릭한 버튼......
	/// <summary>
	/// Set only when UpdateMouseDown created a preview, so move and up events without a successful
	/// press are ignored.
	/// </summary>
	private bool			_mouseDown=false;

    /// <summary>
    /// Preview unit shown while placing. It is created lazily and is always null again after
    /// OnButtonUp, whether it was handed to the spawn or released.
    /// </summary>
    private TempObj			_tempObj=null;

    /// <summary>
    /// Copied from the selected slot's props; GetMousePosition uses it to choose how to adjust the
    /// cursor position.
    /// </summary>
    private game.SPAWN_RECT_TYPE	_spawnRectType;

    /// <summary>
    /// Uid and frame of the last replayed spawn, used to recognise repeats within one frame.
    /// </summary>
    private game.UID		_replayLastUid;
    private int				_replayLastFrame;

	private BaseAI			_ai = new BaseAI();

    // Use this for initialization
    void Start() {
        PlayerInfo playerInfo = MatchInfo.Info(_side);
        _playerMode		= playerInfo._playerMode;
        _deck			= playerInfo._deck;
        _userLevel		= playerInfo._userLevel;

        // INPUT, AI and REPLAY fill the deck. NETWORK does not, so its slots stay null and no deck
        // UI is set for that side.
        if (_playerMode == PLAYER_MODE.INPUT) {
			// 입력 받을 수 있는 상황이라면 덱을 생성해 준다
			SetDeck();				// 덱 정보 설정
		} else if (_playerMode == PLAYER_MODE.AI) {
			SetDeck();				// 덱 정보 설정
			_ai.Start(_side);
		} else if (_playerMode == PLAYER_MODE.REPLAY) {
			SetDeck();				// 덱 정보 설정
		}
		
		// GameLogic
		game.Mission.Instance.StartByPlayer(_side, _userLevel);
		
        // Runs after SetDeck so the coin UI sees the filled slots.
        MatchInfo._gameUI.UpdateCoinUI(_side, _coin, _onDeck);

        for (int i=0; i<_lastCreateFrame.Length; ++i) {
            _lastCreateFrame[i] = 0;
        }
    }

    // Update is called once per frame
    void Update() {
		// Nothing is processed while the game is over or before the first logic frame.
		if (CheckNotInGame()) {
			return;
		}

		switch (_playerMode) {
		case PLAYER_MODE.INPUT:
			UpdateClicked();
			break;
		case PLAYER_MODE.NETWORK:
			break;
		case PLAYER_MODE.AI:
			UpdateAI();
			break;
		case PLAYER_MODE.REPLAY:
			break;
		}
    }

	void UpdateClicked () {
		if (_clicked<0) {
			return;
		}

		// If a press and a release fall in the same frame, only the press is handled.
		if (Input.GetMouseButtonDown(0)) {
			UpdateMouseDown();
		} else if (Input.GetMouseButtonUp(0)) {
			UpdateMouseUp();
		} else if(Input.GetMouseButton(0)) {
			UpdateMouseMove();
		}
	}

	void UpdateAI () {
		// ai가 생성할 수 있는지 판단한다.. 코인과 속도를 이용해서..
		if (_ai.updateAI(Time.fixedTime, _onDeck)) {
			int index = _ai.getSelected();
			
			UID uid = _onDeck[index]._uid;
			Vector3 pos = _ai.getSpawnPos(uid, _onDeck[index]._type, _onDeck[index]._attackType);
			
			// The AI's choice still goes through CanCreateUnit. Whether or not the spawn happens,
			// the selection is reset so the AI chooses again on a later call.
			if (CanCreateUnit(index)) {
				CreateUnit(uid, pos, -1);
				_ai.ResetSelected();
				_lastCreateFrame[index] = game.GameLogic.Frame;
			}
			
			_ai.ResetSelected();
		}
	}

	// 코인 증가
	public void IncreaseCoin(int coin) {
		// Capped at MAX_COIN; negative amounts are not bounded below here.
		_coin += coin;
        if (_coin > VIEW_CONSTANT.MAX_COIN)
			_coin = VIEW_CONSTANT.MAX_COIN;
        MatchInfo._gameUI.UpdateCoinUI(_side, _coin, _onDeck);
    }

    void CreateUnit(UID uid, Vector3 position, int tempObjId) {
		game.Props props = _deck.Get(uid);

		// One unit is enqueued per offset, at the same height. Only the first unit gets tempObjId,
		// so the preview object belongs to one unit.
		XZ[]	offset = XZManager.Get(props._unitCount);

		for (int i=0; i<offset.Length; ++i) {
			GameManager.Instance.EnqueueUnit(uid, _side, props._level, new Vector3(position.x+offset[i].x, position.y, position.z+offset[i].z), (i==0)?tempObjId:-1);
		}

        // The card's cost and population are charged once for the whole group, however many units
        // it spawns.
        _coin -= props._coin;
        MatchInfo._gameUI.UpdateCoinUI(_side, _coin, _onDeck);

        BaseUnit.AddPopulation(_side, props, props._unitCount);
    }

	/// <summary>
	/// 유닛을 생성할 수 있는지...
	/// </summary>
    bool CanCreateUnit(int index) {
		// Checks run in this order: empty slot, coins, population, then cooldown. The first three
		// show a message only on the local side; a cooldown refusal is silent.
		game.Props props = _onDeck[index];
        if (props == null) {
            return false;
        }

        // 코인이 충분치 않다. 
        if (_coin < props._coin) {
            if (_side == MatchInfo._mySide) GameManager.Instance.PostGameTask(new GameTaskTimedMessage(Localization.Get("NOT_ENOUGH_POINT"), 1));
            return false;
        }

        // 유닛 인구 수가 초과 했다. 
        if (props._unitPopulation > 0) {
            // The population cost is per unit, times the count: with 18 in use, 2 per unit and 3
            // units, 18 + 6 = 24 is compared to the cap. Building limits are checked only when the
            // card has no unit population.
            if (GameLogic.GetUnitPopulation(_side) + props._unitPopulation*props._unitCount > CONSTANT.MAX_UNIT_POPULATION) {
                if (_side == MatchInfo._mySide) GameManager.Instance.PostGameTask(new GameTaskTimedMessage(Localization.Get("UNIT_LIMIT_EXCEEDED"), 1));
                return false;
            }
        } else if (props._buildingPopulation > 0 && GameLogic.GetBuildingPopulation(_side) + props._buildingPopulation > CONSTANT.MAX_BUILDING_POPULATION) {
            if (_side == MatchInfo._mySide) GameManager.Instance.PostGameTask(new GameTaskTimedMessage(Localization.Get("BUILDING_LIMIT_EXCEEDED"), 1));
            return false;
        }

        // 쿨 프레임이 지나지 않아부렸다. 
        if (GameLogic.Frame - _lastCreateFrame[index] < props._createCoolFrame) {
            return false;
        }

        return true;
    }

	// 버튼을 클릭했을때 호출된다.
	// 이건  UI Button의 Event에 연결이 되어 있다.
    public void OnButtonDown(int idx) {
		if (CheckNotInGame()) {
			return;
		}

		// Clears click mode so the mouse polling in UpdateClicked does not also act on this drag.
		_clicked = -1;
        game.Props props = _onDeck[idx];
        _spawnRectType = props._spawnRectType;

        // Shows the spawn area for the chosen card until OnButtonUp hides it.
        GameManager.Instance.CreateTempRect(props);

        // Selection is shown on MatchInfo._mySide rather than _side.
        MatchInfo._gameUI.Select(MatchInfo._mySide, idx);
    }

    public void OnButtonDrag(int idx) {
        Vector3 pos;
        // While the cursor is off the terrain, the preview is neither created nor moved.
        if(!GetMousePosition(out pos)) {
            return;
        }

        // The preview is created on the first drag frame that hits the terrain, facing this side's
        // direction.
        if (_tempObj == null) {
            Quaternion rotation = Util.ToQuaternion(BaseUnit.GetRotationBySide(_side));

            _tempObj = GameManager.Instance.CreateTempUnit(_onDeck[idx], pos, rotation);
        }
		_tempObj.obj.transform.position = pos;
	}

    public void OnButtonUp(int idx) {
        // The spawn area is hidden whatever the outcome of the release.
        GameManager.Instance.HideTempArea();

        Vector3 pos;
        // The position must be inside the card's spawn area before affordability is checked. On
        // success the preview stays and its id goes to CreateUnit; on any failure the preview is
        // released.
        if (GetMousePosition(out pos) && CheckPosition(_onDeck[idx]._uid, pos)) {
            if (CanCreateUnit(idx)) {
                CreateUnit(_onDeck[idx]._uid, pos, (_tempObj != null) ? _tempObj.id : -1);

                if (_tempObj != null) {
                    _tempObj.obj.transform.position = pos;
                }

                // The cooldown starts only when a spawn actually happened.
                _lastCreateFrame[idx] = game.GameLogic.Frame;
                MatchInfo._gameUI.ResetCoolFrame(_side, idx);
            } else {
                if (_tempObj != null) _tempObj.Release();
            }
        } else {
            if (_tempObj != null) _tempObj.Release();
        }

        MatchInfo._gameUI.Deselect(MatchInfo._mySide, idx);

        // Cleared on every path, so the next placement starts with a fresh preview.
        _tempObj = null;
    }

	public void OnButtonClick(int idx) {
		if (CheckNotInGame()) {
			return;
		}
		
		// A non-negative _clicked turns on the UpdateClicked path in Update.
		_clicked = idx;

        game.Props props = _onDeck[_clicked];
        _spawnRectType = props._spawnRectType;

        GameManager.Instance.CreateTempRect(props);

        MatchInfo._gameUI.Select(MatchInfo._mySide, idx);
    }

    public void UpdateMouseDown() {
		if (CheckNotInGame()) {
			return;
		}

		// Reached only from UpdateClicked, which has already checked that _clicked is valid.
		game.Props props = _onDeck[_clicked];
        Vector3 pos;
        if (GetMousePosition(out pos)) {
            Quaternion rot = Util.ToQuaternion(BaseUnit.GetRotationBySide(_side));

            _tempObj = GameManager.Instance.CreateTempUnit(props, pos, rot);
            // Set only if the press hit the terrain and a preview exists.
            _mouseDown = true;
        }
    }

    public void UpdateMouseMove() {
        if (_mouseDown && _tempObj != null) {
			// Reuses the drag handler so both input paths move the preview the same way.
			OnButtonDrag(_clicked);
        }
    }

	public void UpdateMouseUp() {
		if (_mouseDown && _tempObj != null) {
            MatchInfo._gameUI.Deselect(MatchInfo._mySide, _clicked);

            // OnButtonUp places the unit or releases the preview, then clears _tempObj.
            OnButtonUp(_clicked);

            _clicked = -1;
        }

        // Reset even when no preview existed, so a stray release ends the gesture.
        _mouseDown = false;
	}
	
	bool CheckPosition(game.UID uid, Vector3 position) {
		// Reads the spawn-area type from Stat by uid, not from the deck slot. Types other than F
		// and H always pass.
		game.Props props = game.Stat.GetRef(uid);

		switch (props._spawnRectType) {
		case game.SPAWN_RECT_TYPE.F:
			{
                if (!GameManager.Instance.CheckFullArea(position)) {
					return false;
				}
			}
			break;
		case game.SPAWN_RECT_TYPE.H:
			{
                if (!GameManager.Instance.CheckHalfArea(_side, position)) {
					return false;
				}
			}
			break;
		}
		return true;
	}
	
	bool GetMousePosition(out Vector3 pos) {
        var mousePosition = Input.mousePosition;

        var cam = Camera.main;
        var ray = cam.ScreenPointToRay(mousePosition);
        RaycastHit hit;
        if (!UnityEngine.Physics.Raycast(ray, out hit, Mathf.Infinity, _terrainLayerMask)) {
            pos = Vector3.zero;
            return false;
        }

        pos = hit.point;
        // The hit is flattened to ground level before the spawn-area adjustment.
        pos.y = 0;

        // 생성 영역에 따라 조정
		if (_spawnRectType == game.SPAWN_RECT_TYPE.H) {
            GameManager.Instance.AdjustPositionByHalfRect(_side, ref pos);
        } else if (_spawnRectType == game.SPAWN_RECT_TYPE.F) {
            GameManager.Instance.AdjustPositionByFullRect(_side, ref pos);
        }

	    return true;
	}
	
	bool CheckNotInGame() {
		// Frame 0 counts as not in game, so input and AI wait for the first logic frame.
		return game.Mission.GameOver || GameLogic.Frame == 0;
	}
	
	void SetDeck() {
        int index = 0;
        // The deck must hold no more than DECK_COUNT items; index is the button slot and is
        // advanced after each UI call.
        foreach (game.Props props in _deck) {
            _onDeck[index] = props;
            MatchInfo._gameUI.SetDeckUI(_side, _coin, index++, props);
        }
	}

    // 리플레이를 위하여...
    public void OnCreateUnitReplay(game.UID uid) {
        int index = -1;
        for (int i=0; i<VIEW_CONSTANT.DECK_COUNT; i++) {
            if (_onDeck[i]._uid == uid) {
                index = i;
                break;
            }
        }

        // A repeated uid in the same frame only adds one more unit of population. This way a
        // multi-unit card arriving as several events is charged coins and cooldown once.
        if (_replayLastFrame == game.GameLogic.Frame && _replayLastUid == uid) {// 한 프레임에.. 같은것 두 개가 날라와도 처리하지 않는다.. 즉 하나만 처리.
            BaseUnit.AddPopulation(_side, _onDeck[index], 1);

            MatchInfo._gameUI.RefreshUnitPopulation();
            MatchInfo._gameUI.RefreshBuildingPopulation();
            return;
        }

        _replayLastUid = uid;
        _replayLastFrame = game.GameLogic.Frame;

        _coin -= _onDeck[index]._coin;
        // Unlike CreateUnit, the replayed cost is clamped to 0..MAX_COIN.
        _coin = d2.Math.Clamp(_coin, 0, VIEW_CONSTANT.MAX_COIN);
        MatchInfo._gameUI.UpdateCoinUI(_side, _coin, _onDeck);

        _lastCreateFrame[index] = game.GameLogic.Frame;
        MatchInfo._gameUI.ResetCoolFrame(_side, index);

        // Population is added one unit per replay event, matching the repeat branch above.
        BaseUnit.AddPopulation(_side, _onDeck[index], 1);

        MatchInfo._gameUI.RefreshUnitPopulation();
        MatchInfo._gameUI.RefreshBuildingPopulation();
    }

    /// <summary>
    /// 포션의 코인 생성 코인을 짧게해줌.
    /// </summary>
    public static void ShortenCoinInterval() {
        _coinInterval = COIN_INTERVAL_RUSH;
    }

    public int Coin
    {
        get { return _coin; }
    }

    public int CoinFrame
    {
        get { return _coinFrame; }
    }

    public static int CoinInterval
    {
        get { return _coinInterval; }
    }

    /// <summary>
    /// Combined with LastCreateFrame, the remaining cooldown is CreateCoolFrame - (GameLogic.Frame
    /// - LastCreateFrame).
    /// </summary>
    public int CreateCoolFrame(int idx) {
        return _onDeck[idx]._createCoolFrame;
    }

    public int LastCreateFrame(int idx) {
        return _lastCreateFrame[idx];
    }
}
