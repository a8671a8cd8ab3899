/*
 * End-of-match tasks. When Do runs, each one shows its result through the registered match UI, or
 * loads the Main scene, and marks the match ended on GameManager.
 */
using UnityEngine;

/*
 * @brief 매치가 끝날 때 보여주는 팝업
 */
public class GameTaskEndWithMessage : IGameTask
{
    string _message;

    public GameTaskEndWithMessage(string message)
    {
        _message = message;
    }

    public void Do()
    {
        MatchInfo._gameUI.Error(_message);
        GameManager.Instance.SetMatchEnd();
    }
}

/*
 * @brief 매치가 끝날 때 보여주는 팝업
 */
public class GameTaskEndWithScore : IGameTask
{
    int _upscore = 0;
    int _downscore = 0;
    int _elo = 0;
    int _winpoint = 0;
    int _gold = 0;
    int _crate = 0;

    public GameTaskEndWithScore(int upscore, int downscore, int elo, int winpoint, int gold, int crate)
    {
        _upscore = upscore;
        _downscore = downscore;
        _elo = elo;
        _winpoint = winpoint;
        _gold = gold;
        _crate = crate;
    }
    
    public void Do()
    {
        // The rating change is added locally first. GameUI.EndMatch only stores the scores, and
        // the popup opens later from its Update.
        MemoryStorage.Elo += _elo;
        MatchInfo._gameUI.EndMatch(_upscore, _downscore, _elo, _winpoint, _gold, _crate);
        GameManager.Instance.SetMatchEnd();
    }
}

public class GameTaskImmediateExit : IGameTask
{
    public GameTaskImmediateExit()
    {
    }

    public void Do()
    {
        // Ends the match and loads the Main scene directly, without showing any popup.
        GameManager.Instance.SetMatchEnd();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }
}
