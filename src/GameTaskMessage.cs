/*
 * Small IGameTask commands that store a message, and for the timed kinds a timeout, and forward
 * them to the matching popup on MatchInfo._gameUI when Do runs. Of the tasks here, only the
 * disconnect task also marks the match ended.
 */
using UnityEngine;

public class GameTaskMessage : IGameTask
{
    string _message;

    public GameTaskMessage(string message)
    {
        _message = message;
    }

    public void Do()
    {
        MatchInfo._gameUI.Message(_message);
    }
}

public class GameTaskTimedMessage : IGameTask
{
    string _message;
    float _timeout;

    public GameTaskTimedMessage(string message, float timeout)
    {
        _message = message;
        _timeout = timeout;
    }

    public void Do()
    {
        // The timeout is passed through unchanged to the UI, which hands it to the popup's
        // TimedPopup component.
        MatchInfo._gameUI.TimedMessage(_message, _timeout);
    }
}

public class GameTaskBigTimedMessage : IGameTask
{
    string _message;
    float _timeout;

    public GameTaskBigTimedMessage(string message, float timeout)
    {
        _message = message;
        _timeout = timeout;
    }

    public void Do()
    {
        // Same as the timed message task, but it targets the separate big popup.
        MatchInfo._gameUI.BigTimedMessage(_message, _timeout);
    }
}

public class GameTaskHideMessage : IGameTask
{
    public GameTaskHideMessage()
    {
    }

    public void Do()
    {
        MatchInfo._gameUI.HideMessage();
    }
}

public class GameTaskDisconnectWithMessage : IGameTask
{
    string _message;

    public GameTaskDisconnectWithMessage(string message)
    {
        _message = message;
    }

    public void Do()
    {
        MatchInfo._gameUI.Disconnect(_message);
        // After the disconnect popup is shown, the match is also marked ended, which the plain
        // message tasks never do.
        GameManager.Instance.SetMatchEnd();
    }
}
