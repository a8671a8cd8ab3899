/*
 * Shows one replay summary as a list row with a result label, an elapsed-time label and two deck
 * panels. When its button is pressed, it puts the match setup into static state and loads the
 * Game01 scene.
 */
using UnityEngine;
using game;
using UnityEngine.SceneManagement;

public class ReplayItem : MonoBehaviour {
    public ReplayDeck myDeck;
    public ReplayDeck enemyDeck;

    public UILabel Result;
    public UILabel BattleTime;

    private ReplaySummary _replaySummary;
    [SerializeField]
    private int _index;

    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetReplaySummary(ReplaySummary replaySummary, int index) {

        // The result is read from sides[0]'s point of view: exactly one winner gives win or
        // defeat, and both or neither winning shows a draw.
        if (replaySummary.sides[0].win && !replaySummary.sides[1].win) {
            Result.text = Localization.Get("REPLAY_WIN");
        }
        else if (!replaySummary.sides[0].win && replaySummary.sides[1].win) {
            Result.text = Localization.Get("REPLAY_DEFEAT");
        }
        else {
            Result.text = Localization.Get("REPLAY_DRAW");
        }

        System.TimeSpan since = System.DateTime.Now - replaySummary.dateTime;
        // Whole days are truncated and hours and minutes are shown as absolute values, e.g. 1 day
        // 3 h 20 min ago formats as 1, 3, 20.
        BattleTime.text = string.Format(Localization.Get("REPLAY_TIME"), (int)since.TotalDays, System.Math.Abs(since.Hours), System.Math.Abs(since.Minutes));
        
        _index = index;
        _replaySummary = replaySummary;

        if (replaySummary.sides != null && replaySummary.sides.Length == 2) {
            myDeck.SetSideData(_replaySummary.sides[0]);
            enemyDeck.SetSideData(_replaySummary.sides[1]);
        }
    }

    public void ReplayButtonClicked() {
        Debug.Log("Play Replay Battle ID : " + _replaySummary.replayNo);
        AnalyticsEvents.ReplayView(_replaySummary);

        MemoryStorage.ReplayNo = _replaySummary.replayNo;
        
        // The mission object and both sides' match info are set before the scene load at the end.
        Mission.Instance = new SiegeMission();
        for (int i = 0; i < 2; i++) {
            MatchInfo.Info(_replaySummary.sides[i].side).InitReplay(
                _replaySummary.sides[i].dbid,
                _replaySummary.sides[i].name,
                _replaySummary.sides[i].level,
                _replaySummary.sides[i].elo,
                _replaySummary.sides[i].nation);
        }

        // The local side is the one whose dbid matches the stored DbId; if sides[0] does not
        // match, sides[1]'s side is used without a further check.
        MatchInfo.Setting(GAME_MODE.REPLAY,
            _replaySummary.sides[0].dbid == MemoryStorage.DbId ? _replaySummary.sides[0].side : _replaySummary.sides[1].side);

        SceneManager.LoadScene("Game01");
    }
}
