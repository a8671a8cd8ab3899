using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using game;

/// <summary>
/// The Game01 scene's driver. On Awake it sets up the match: the simulation with this object as its
/// view factory, the mission that the lobby set, the game class for MatchInfo._gameMode, the
/// recording (or the replay's input log), the spawn areas and the camera. It then ticks the game at
/// 25 logic frames a second, runs the posted game tasks, and serves Player's placement previews and
/// spawn areas.
/// </summary>
public class GameManager : MonoBehaviour, IUnitViewFactory
{
    private static GameManager _instance = null;
    public static GameManager Instance { get { return _instance; } }

    private GameBase _game;
    private bool _matchEnd = false;
    private float _startTime;
    private int _tickCount;

    /// <summary>
    /// Tasks may come from socket threads, so they are handed over under this lock.
    /// </summary>
    private Queue<IGameTask> _tasks = new Queue<IGameTask>();

    /// <summary>
    /// Spawn areas in world units: the whole field, and each side's own half (UP at +z).
    /// </summary>
    private AreaRect _fullRect;
    private AreaRect[] _halfRects;

    private Dictionary<int, TempObj> _tempObjs = new Dictionary<int, TempObj>();
    private int _tempObjId = 0;

    void Awake()
    {
        _instance = this;

        switch (MatchInfo._gameMode)
        {
            case GAME_MODE.PVP: _game = new GamePvP(); break;
            case GAME_MODE.PVP_AI: _game = new GamePvPAI(); break;
            case GAME_MODE.TRAINING: _game = new GameTraining(); break;
            case GAME_MODE.REPLAY: _game = new GameReplay(); break;
            default: _game = new GameBase(); break;
        }

        PlaceCanvas.Clear();
        GameLogic.Init(this);
        Mission.Instance.Init(_game);

        // A replay restores MatchInfo and queues its units here.
        if (!ReplayManager.Init())
        {
            Debug.LogError("no replay to play");
            Exit();
            return;
        }
        ReplayManager.LogInputStart();

        _fullRect = new AreaRect(-9f, -18f, 9f, 18f);
        _halfRects = new AreaRect[] { new AreaRect(-9f, 0f, 9f, 18f), new AreaRect(-9f, -18f, 9f, 0f) };

        // The camera sits behind the viewer's own side; UP looks the other way.
        Transform cam = Camera.main.transform;
        bool up = MatchInfo._mySide == SIDE.UP;
        cam.position = new Vector3(0, cam.position.y, up ? _game.UpCameraPositionZ : _game.DownCameraPositionZ);
        cam.rotation = Quaternion.Euler(cam.eulerAngles.x, up ? 180f : 0f, 0f);
        Camera.main.orthographicSize = _game.CameraSize;
    }

    void Start()
    {
        _startTime = Time.fixedTime;
        _game.Start();
    }

    void FixedUpdate()
    {
        // One tick per 1/25 s of game time, counted from the start so that it never drifts.
        while (!_matchEnd && _tickCount <= (Time.fixedTime - _startTime) * CONSTANT.FPS + 0.001f)
        {
            _tickCount++;
            _game.Update();
        }
    }

    void Update()
    {
        while (true)
        {
            IGameTask task;
            lock (_tasks)
            {
                if (_tasks.Count == 0)
                {
                    break;
                }
                task = _tasks.Dequeue();
            }
            task.Do();
        }
    }

    /// <summary>
    /// A match left before its end still closes its recording, so the file is not held open.
    /// </summary>
    void OnDestroy()
    {
        if (MatchInfo._gameMode != GAME_MODE.REPLAY)
        {
            ReplayManager.Close();
        }
        ReplayManager.Destroy();
    }

    public void PostGameTask(IGameTask task)
    {
        lock (_tasks)
        {
            _tasks.Enqueue(task);
        }
    }

    /// <summary>
    /// Stops the game loop and the players' input; later tasks still run.
    /// </summary>
    public void SetMatchEnd()
    {
        _matchEnd = true;
        Mission._gameOver = true;
    }

    public void Exit()
    {
        SetMatchEnd();
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// A recorded deploy of a replay, made on its frame.
    /// </summary>
    public void EnqueueUnit(int frame, UID uid, SIDE side, int level, d2.Vector pos)
    {
        _game.EnqueueUnit(new NewUnit(frame, uid, side, level, pos, VIEW_CONSTANT.INVALID_TEMP_OBJ_ID));
    }

    /// <summary>
    /// A deploy of a Player, made on the next logic frame.
    /// </summary>
    public void EnqueueUnit(UID uid, SIDE side, int level, Vector3 pos, int tempObjId)
    {
        _game.EnqueueUnit(new NewUnit(GameLogic.Frame, uid, side, level, Util.ToD2Vector(pos), tempObjId));
    }

    //----------------------------------------
    // replay
    //----------------------------------------
    public int ReplaySpeed
    {
        get
        {
            GameReplay replay = _game as GameReplay;
            return (replay != null) ? replay.ReplaySpeed : 1;
        }
    }

    public void ToggleReplaySpeed()
    {
        ((GameReplay)_game).ToggleReplaySpeed();
    }

    public bool ReplayPause { get { return ((GameReplay)_game).ReplayPause; } }

    public void ToggleReplay()
    {
        ((GameReplay)_game).ToggleReplay();
    }

    //----------------------------------------
    // views
    //----------------------------------------
    public IUnitView OnCreate(UID uid)
    {
        return MyPool.Instantiate(Res.GetPrefab(uid)).GetComponent<UnitController>();
    }

    public IUnitView OnCreate(string name)
    {
        return MyPool.Instantiate(Res.GetPrefab(name)).GetComponent<UnitController>();
    }

    public GameObject InstantiateUnit(string prefabName, Vector3 pos, Quaternion rot)
    {
        return Instantiate(Res.GetPrefab(prefabName), pos, rot);
    }

    //----------------------------------------
    // placement
    //----------------------------------------
    public TempObj CreateTempUnit(Props props, Vector3 pos, Quaternion rot)
    {
        GameObject obj = Instantiate(Res.GetPrefab(props._uid), pos, rot);
        obj.GetComponent<UnitController>().SetTemp();

        TempObj tempObj = new TempObj(_tempObjId++, obj);
        _tempObjs.Add(tempObj.id, tempObj);
        return tempObj;
    }

    /// <summary>
    /// The deployed unit has appeared, so its preview goes.
    /// </summary>
    public void ReleaseTempUnit(int id)
    {
        TempObj tempObj;
        if (_tempObjs.TryGetValue(id, out tempObj))
        {
            _tempObjs.Remove(id);
            tempObj.Release();
        }
    }

    public void CreateTempRect(Props props)
    {
        HideTempArea();
        if (props._spawnRectType == SPAWN_RECT_TYPE.F)
        {
            _fullRect.Show();
        }
        else if (props._spawnRectType == SPAWN_RECT_TYPE.H)
        {
            _halfRects[(int)MatchInfo._mySide].Show();
        }
    }

    public void HideTempArea()
    {
        _fullRect.Hide();
        _halfRects[0].Hide();
        _halfRects[1].Hide();
    }

    public bool CheckFullArea(Vector3 pos)
    {
        return _fullRect.In(pos);
    }

    public bool CheckHalfArea(SIDE side, Vector3 pos)
    {
        return _halfRects[(int)side].In(pos);
    }

    public void AdjustPositionByHalfRect(SIDE side, ref Vector3 pos)
    {
        Clamp(_halfRects[(int)side], ref pos);
    }

    public void AdjustPositionByFullRect(SIDE side, ref Vector3 pos)
    {
        Clamp(_fullRect, ref pos);
    }

    private static void Clamp(AreaRect rect, ref Vector3 pos)
    {
        pos.x = System.Math.Clamp(pos.x, rect._minX, rect._maxX);
        pos.z = System.Math.Clamp(pos.z, rect._minZ, rect._maxZ);
    }
}
