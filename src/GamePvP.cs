using System;
using System.Collections.Generic;
using UnityEngine;
using game;

/// <summary>
/// A match against another player through the relay, in lockstep. The main loop starts once the
/// relay's StartRes has come. On every SYNC_FRAME-th frame this side sends its new deploys, dead
/// units and emoticon for the next sync frame (GameReq); the relay's GameRes brings both sides'
/// deploys for that frame, and the simulation waits at the sync frame until it has come, so both
/// games make the same units on the same frame.
/// </summary>
public class GamePvP : GameBase, IReceiver
{
    private const int SYNC_FRAME = 5;

    private NetworkManager _network = new NetworkManager();
    private volatile bool _started;

    /// <summary>
    /// Written on the socket thread: the last sync frame answered, with what its GameRes brought.
    /// </summary>
    private object _resLock = new object();
    private List<NewUnit> _resUnits = new List<NewUnit>();
    private int _syncFrame = 0;
    private bool _online = true;
    private sbyte[] _emoticons = { -1, -1 };

    private int _sentFrame = -1;
    private List<NewUnit> _myUnits = new List<NewUnit>();
    private List<int> _deadUnits = new List<int>();
    private bool _opponentGone;

    public override void Start()
    {
        base.Start();
        SetIntroLoop(PvPIntroLoop);
        _network.Connect(MatchInfo._gameIp, MatchInfo._gamePort, OnConnect);
    }

    private void PvPIntroLoop()
    {
        if (CheckIntroFrame() && _started)
        {
            SetMainLoop(PvPLoop);
        }
    }

    private void PvPLoop()
    {
        int frame = GameLogic.Frame;
        GameUI ui = (GameUI)MatchInfo._gameUI;
        lock (_resLock)
        {
            foreach (NewUnit nu in _resUnits)
            {
                // The opponent's preview ids name nothing here.
                if (nu.side != MatchInfo._mySide) nu.tempObjId = VIEW_CONSTANT.INVALID_TEMP_OBJ_ID;
                base.EnqueueUnit(nu);
            }
            _resUnits.Clear();
            ui.SetEmoticon(SIDE.UP, _emoticons[0]);
            ui.SetEmoticon(SIDE.DOWN, _emoticons[1]);
            _emoticons[0] = _emoticons[1] = -1;
            if (!_online && !_opponentGone)
            {
                _opponentGone = true;
                GameManager.Instance.PostGameTask(new GameTaskBigTimedMessage("The opponent has left.", 3));
            }
            if (_syncFrame < frame - frame % SYNC_FRAME)
            {
                return;
            }
        }

        if (frame % SYNC_FRAME == 0 && _sentFrame < frame)
        {
            foreach (NewUnit nu in _myUnits)
            {
                nu.frame = frame + SYNC_FRAME;
            }
            _network.Write(pvp.COMMAND.GAME_REQ, ProtocolManager.CreateGameReq(MatchInfo._matchid, frame + SYNC_FRAME, _myUnits, _deadUnits, ui.GetEmoticon()), OnWrite);
            _myUnits.Clear();
            _deadUnits.Clear();
            _sentFrame = frame;
        }

        GameLoop();
    }

    /// <summary>
    /// A deploy of this side goes to the relay; it is made when a GameRes brings it back.
    /// </summary>
    public override void EnqueueUnit(NewUnit newUnit)
    {
        _myUnits.Add(newUnit);
    }

    /// <summary>
    /// Also keeps the ids of the dead units for the next GameReq.
    /// </summary>
    public new void OnMessage(object obj)
    {
        base.OnMessage(obj);
        object[] messages = (object[])obj;
        if ((MESSAGE_TYPE)messages[0] == MESSAGE_TYPE.ON_DIE)
        {
            _deadUnits.Add((int)messages[1]);
        }
    }

    #region endgame
    /// <summary>
    /// Both scores go to the relay, and no GameReq follows; its EndRes brings the reward for the end
    /// popup.
    /// </summary>
    public override void End()
    {
        SetMainLoop(delegate { });
        _network.Write(pvp.COMMAND.END_REQ, ProtocolManager.CreateEndReq(MatchInfo._matchid, MatchInfo.Info(SIDE.UP)._score, MatchInfo.Info(SIDE.DOWN)._score), OnWrite);
    }
    #endregion

    #region network (socket threads)
    private void OnConnect(Exception e, object o)
    {
        if (e != null)
        {
            OnWrite(e, o);
            return;
        }
        _network.Read(OnRead);
        _network.Write(pvp.COMMAND.START_REQ, ProtocolManager.CreateStartReq(MatchInfo._matchid, MemoryStorage.DbId), OnWrite);
    }

    private void OnWrite(Exception e, object o)
    {
        if (e != null)
        {
            Debug.LogWarning("relay: " + e);
            GameManager.Instance.PostGameTask(new GameTaskDisconnectWithMessage("Server disconnected. OK to restart."));
        }
    }

    private void OnRead(Exception e, object o)
    {
        if (e != null)
        {
            OnWrite(e, o);
            return;
        }
        foreach (MyMessage m in (List<MyMessage>)o)
        {
            switch (m.command)
            {
                case pvp.COMMAND.START_RES:
                    if (!ProtocolManager.ParseStartRes(m.payload))
                    {
                        GameManager.Instance.PostGameTask(new GameTaskEndWithMessage("The match could not start."));
                        _network.Close();
                        return;
                    }
                    _started = true;
                    break;
                case pvp.COMMAND.GAME_RES:
                    int syncFrame;
                    bool online;
                    sbyte emoticon1, emoticon2;
                    if (ProtocolManager.ParseGameRes(m.payload, _resUnits, _resLock, out syncFrame, out online, out emoticon1, out emoticon2))
                    {
                        lock (_resLock)
                        {
                            _syncFrame = syncFrame;
                            _online = online;
                            if (emoticon1 != -1) _emoticons[0] = emoticon1;
                            if (emoticon2 != -1) _emoticons[1] = emoticon2;
                        }
                    }
                    break;
                case pvp.COMMAND.END_RES:
                    int up, down, elo, winpoint, gold, crate;
                    if (ProtocolManager.ParseEndRes(m.payload, out up, out down, out elo, out winpoint, out gold, out crate))
                    {
                        GameManager.Instance.PostGameTask(new GameTaskEndWithScore(up, down, elo, winpoint, gold, crate));
                    }
                    else
                    {
                        base.End();
                    }
                    _network.Close();
                    return;
            }
        }
        _network.Read(OnRead);
    }
    #endregion
}
