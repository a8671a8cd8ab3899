/*
 * Ends a match against the AI by sending one match-end request to the server that carries the
 * match id and both sides' database ids and scores, with UP as player one and DOWN as player two.
 */
using UnityEngine;

public class GamePvPAI : GameBase
{
    #region endgame
    public override void End()
    {
        MiniCombatProtocol.MatchEndReq req = new MiniCombatProtocol.MatchEndReq();
        req.MatchId = MatchInfo._matchid;
        req.Player1DbId = MatchInfo.Info(game.SIDE.UP)._dbid;
        req.Player1Score = MatchInfo.Info(game.SIDE.UP)._score;
        req.Player2DbId = MatchInfo.Info(game.SIDE.DOWN)._dbid;
        req.Player2Score = MatchInfo.Info(game.SIDE.DOWN)._score;
        Zallelor.PacketHandler.Instance.Send(req);
    }
    #endregion
}
