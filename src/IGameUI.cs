/*
 * Declares what a game screen must offer so match logic can push per-side deck, coin, timer,
 * score, selection and message updates.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

public interface IGameUI
{
    void SetDeckUI(SIDE side, int coin, int idx, Props props);
    void UpdateCoinUI(SIDE side, int coin, Props[] onDeck);
    void UpdateTimeUI(int remainFrameDivFPS);
    void EndMatch(int upscore, int downscore, int elo, int winpoint, int gold, int crate);
    void SetScore(int upscore, int downscore);
    void Error(string message);
    void Disconnect(string message);
    void Message(string message);
    void HideMessage();
    void TimedMessage(string message, float timeout);
    void BigTimedMessage(string message, float timeout);
    void Frame200();
    /// <summary>
    /// Select, Deselect and ResetCoolFrame address one deck slot by side and index, as SetDeckUI
    /// does.
    /// </summary>
    void Select(SIDE side, int idx);
    void Deselect(SIDE side, int idx);
    void ResetCoolFrame(SIDE sIDE, int idx);
    void RefreshUnitPopulation();
    void RefreshBuildingPopulation();
}
