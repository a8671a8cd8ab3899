using System;
using System.Collections.Generic;
using UnityEngine;
using game;

/// <summary>
/// The match itself, for every game mode: the intro, then one GameLoop per logic frame that creates
/// the deploys due, runs the simulation, records it and counts the time down. It receives the
/// mission's messages, and the match ends when a headquarters falls or the time runs out, on the
/// scores as they stand. GameManager makes the subclass that MatchInfo._gameMode names and ticks it.
/// </summary>
public class GameBase : IReceiver
{
    /// <summary>
    /// Three minutes of logic frames.
    /// </summary>
    protected const int TOTAL_FRAME = 3 * 60 * CONSTANT.FPS;
    /// <summary>
    /// Three seconds, while the start popup shows.
    /// </summary>
    protected const int INTRO_FRAME = 3 * CONSTANT.FPS;
    /// <summary>
    /// From 200 frames before the end the timer pops each second.
    /// </summary>
    private const int RUSH_FRAME = 200;

    protected int _remainFrame;
    private int _introFrame;
    private Action _loop;
    private List<NewUnit> _newUnits = new List<NewUnit>();
    private bool _endMatch;
    private bool _ended;

    public virtual void Start()
    {
        Fog.AddSideFlag(MatchInfo._mySide);

        _remainFrame = TOTAL_FRAME;

        SetIntroLoop(IntroLoop);
    }

    /// <summary>
    /// One tick of the current loop, at 25 a second.
    /// </summary>
    public void Update()
    {
        _loop();
    }

    protected void SetIntroLoop(Action loop)
    {
        _introFrame = 0;
        _loop = loop;
    }

    protected bool CheckIntroFrame()
    {
        return ++_introFrame >= INTRO_FRAME;
    }

    protected void SetMainLoop(Action loop)
    {
        _loop = loop;
    }

    private void IntroLoop()
    {
        if (CheckIntroFrame())
        {
            SetMainLoop(GameLoop);
        }
    }

    /// <summary>
    /// Units are made in the order they were queued, on their frame.
    /// </summary>
    public virtual void EnqueueUnit(NewUnit newUnit)
    {
        _newUnits.Add(newUnit);
    }

    protected void GameLoop()
    {
        // A fast replay may still call this after the end.
        if (_ended)
        {
            return;
        }

        for (int i = 0; i < _newUnits.Count; )
        {
            NewUnit nu = _newUnits[i];
            if (nu.frame > GameLogic.Frame)
            {
                i++;
                continue;
            }
            _newUnits.RemoveAt(i);
            ReplayManager.LogInput(nu);
            CreateUnit(nu.uid, nu.side, nu.level, nu.pos);
            GameManager.Instance.ReleaseTempUnit(nu.tempObjId);
        }

        if (_remainFrame % CONSTANT.FPS == 0)
        {
            MatchInfo._gameUI.UpdateTimeUI(_remainFrame / CONSTANT.FPS);
        }
        if (_remainFrame == RUSH_FRAME)
        {
            MatchInfo._gameUI.Frame200();
        }

        GameLogic.Update();
        Mission.Instance.Update();
        PlaceCanvas.UpdateAll();
        ReplayManager.LogFrame();

        MatchInfo._gameUI.RefreshUnitPopulation();
        MatchInfo._gameUI.RefreshBuildingPopulation();

        if (--_remainFrame <= 0 && !_endMatch)
        {
            Mission.Instance.EndMatch();
        }

        if (_endMatch)
        {
            _ended = true;
            int up = MatchInfo.Info(SIDE.UP)._score;
            int down = MatchInfo.Info(SIDE.DOWN)._score;
            ReplayManager.LogInputEnd(up > down ? SIDE.UP : (up < down ? SIDE.DOWN : SIDE.NONE));
            // Closed before End, which checks a replay against its recording.
            ReplayManager.Close();
            End();
        }
    }

    /// <summary>
    /// ON_DIE needs nothing here; END_MATCH ends the match after this frame is recorded.
    /// </summary>
    public void OnMessage(object obj)
    {
        object[] messages = (object[])obj;
        MESSAGE_TYPE messageType = (MESSAGE_TYPE)messages[0];

        if (messageType == MESSAGE_TYPE.ON_SCORE || messageType == MESSAGE_TYPE.END_MATCH)
        {
            MatchInfo.Info(SIDE.UP)._score = (int)messages[1];
            MatchInfo.Info(SIDE.DOWN)._score = (int)messages[2];
            MatchInfo._gameUI.SetScore((int)messages[1], (int)messages[2]);
        }

        if (messageType == MESSAGE_TYPE.END_MATCH)
        {
            _endMatch = true;
        }
    }

    /// <summary>
    /// A match without a server shows its result at once.
    /// </summary>
    public virtual void End()
    {
        GameManager.Instance.PostGameTask(new GameTaskEndWithScore(MatchInfo.Info(SIDE.UP)._score, MatchInfo.Info(SIDE.DOWN)._score, 0, 0, 0, 0));
    }

    protected virtual void CreateUnit(UID uid, SIDE side, int level, d2.Vector pos)
    {
        GameLogic.CreateUnit(uid, side, Stat.Get(uid, level), pos);
    }

    public virtual float DownCameraPositionZ { get { return -17.5f; } }
    public virtual float UpCameraPositionZ { get { return 17.5f; } }
    public virtual float CameraSize { get { return 16.0f; } }
}
