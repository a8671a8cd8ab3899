/*
 * Training mode that uses GameBase behaviour as it is, with no overrides.
 */
using UnityEngine;

public class GameTraining : GameBase
{
}
