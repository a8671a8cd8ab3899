/*
 * Start scene choice: None is 0, CleanStart 1, Restore 2.
 */
using MiniCombatProtocol;
using UnityEngine;
using UnityEngine.UI;

public enum StartScene
{
    None, CleanStart, Restore
}
