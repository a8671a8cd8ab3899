/*
 * Plays back a recorded match as a GameBase mode. Start adds both sides to the fog flags, finds
 * the two Player objects and resets the frame countdown, then installs an intro loop. That loop
 * hands over to ReplayLoop once CheckIntroFrame reports true. Each ReplayLoop call then runs the
 * shared GameLoop zero, one, two or four times, depending on the pause flag and the chosen speed.
 * When the replay ends, it logs the determinism check result before the base end runs.
 */
using UnityEngine;
using d2;

/*
 * @brief   replay
 */

public class GameReplay : GameBase
{
    /// <summary>
    /// CreateUnit indexes this array with (int)side, so the Up-then-Down order set in Start must
    /// match the numeric values of game.SIDE.
    /// </summary>
    private Player[] _players = null;

    /** replay **/
    private bool _replayPause = false;
    private bool _replayHalf = false;   /**< speed 0.5x **/
    private int _replaySpeed = SPEED_1x;

    /// <summary>
    /// SPEED_HALF is 0, so these values are mode codes. Only the 1x, 2x and 4x values equal the
    /// number of GameLoop steps run per call.
    /// </summary>
    private const int SPEED_HALF = 0;
    private const int SPEED_1x = 1;
    private const int SPEED_2x = 2;
    private const int SPEED_4x = 4;
    /** replay **/

    public override void Start()
    {
        game.Fog.AddSideFlag(game.SIDE.UP);
        game.Fog.AddSideFlag(game.SIDE.DOWN);
               
        _players = new Player[2]{ GameObject.Find("/PlayerUp").GetComponent<Player>(),
                                  GameObject.Find("/PlayerDown").GetComponent<Player>()};

        // Resets the countdown to the full match length before the intro starts.
        _remainFrame = TOTAL_FRAME;

        // The replay begins in the intro loop. Normal stepping starts only when ReplayIntroLoop
        // swaps in ReplayLoop.
        SetIntroLoop(ReplayIntroLoop);
    }

    /** intro **/
    public void ReplayIntroLoop()
    {
        if (CheckIntroFrame())
        {
            SetMainLoop(ReplayLoop);
        }
    }
    /** /intro **/

    public void ReplayLoop()
    {
        // While paused no GameLoop runs, so the simulation frame stays frozen until ToggleReplay
        // clears the flag.
        if (_replayPause)
        {
            return;
        }

        switch (_replaySpeed)
        {
            // The flag flips on every call, and GameLoop runs only when it becomes true. Over
            // calls 1, 2, 3 and 4, steps run on calls 1 and 3, which gives one step per two
            // updates.
            case SPEED_HALF:
                /* 1 update 2 frame */
                _replayHalf = !_replayHalf;
                if (_replayHalf)
                {
                    GameLoop();
                }
                break;
            case SPEED_1x:
                GameLoop();
                break;
            // Faster speeds run extra whole steps within the same update, so per-step logic is
            // unchanged and only more frames pass per update.
            case SPEED_2x:
                GameLoop();
                GameLoop();
                break;
            case SPEED_4x:
                GameLoop();
                GameLoop();
                GameLoop();
                GameLoop();
                break;
            default:
                break;
        }
    }

    public override void End()
    {
        // The literal "all true" counts as success. Any other text is logged as an error, and
        // base.End runs in both cases.
        string result = ReplayManager.CheckDeterministic();
        if (result == "all true")
        {
            Debug.Log("CheckDeterministic:" + result);
        }
        else
        {
            Debug.LogError("CheckDeterministic:" + result);
        }
        
        base.End();
    }

    protected override void CreateUnit(game.UID uid, game.SIDE side, int level, Vector pos)
    {
        base.CreateUnit(uid, side, level, pos);
        // After the base class has created the unit, the owning side's Player is told about it
        // through its replay hook.
        _players[(int)side].OnCreateUnitReplay(uid);
    }

    #region camera look at

    //----------------------------------------
    // camera look at
    //----------------------------------------    
    override public float DownCameraPositionZ { get { return -19.5f; } }
    /// <summary>
    /// Replay uses fixed camera values, mirrored in Z between the two sides.
    /// </summary>
    override public float UpCameraPositionZ { get { return 19.5f; } }
    override public float CameraSize { get { return 18.0f; } }
    //----------------------------------------
    // camera look at
    //----------------------------------------

    #endregion

    #region replay

    //----------------------------------------
    // replay
    //----------------------------------------
    public int ReplaySpeed { get { return _replaySpeed; } }
    /// <summary>
    /// Cycles 1x, 2x, 4x, half, then back to 1x. A value outside these four is left unchanged.
    /// </summary>
    public void ToggleReplaySpeed()
    {
        switch (_replaySpeed)
        {
            case SPEED_1x:
                _replaySpeed = SPEED_2x;
                break;
            case SPEED_2x:
                _replaySpeed = SPEED_4x;
                break;
            case SPEED_4x:
                _replaySpeed = SPEED_HALF;
                break;
            case SPEED_HALF:
                _replaySpeed = SPEED_1x;
                break;
        }
    }

    public bool ReplayPause { get { return _replayPause; } }
    public void ToggleReplay()
    {
        _replayPause = !_replayPause;
    }
    //----------------------------------------
    // replay
    //----------------------------------------

    #endregion
}
