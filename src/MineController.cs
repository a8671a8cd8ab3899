/*
 * Shows or hides a mine's sprite and plays its explosion. In replay mode, the per-frame handler
 * chosen in Awake ties the sprite's visibility to the fog flag for the mine's side, checked on odd
 * frames only. In a live game that handler does nothing, and visibility is set once in OnInit to
 * whether the mine belongs to the local side. After OnFire marks the mine exploded, the sprite
 * stays visible.
 */
using UnityEngine;
using game;
using d2;


public class MineController : UnitController
{

  // dynamic
  private delegate void FixedUpdateDlg();
  private Renderer _renderer;
  /// <summary>
  /// Chosen once in Awake from the game mode, so FixedUpdate does no per-frame mode check.
  /// </summary>
  private FixedUpdateDlg _fixedUpdate;
  private bool _exploded;


  //------------------
  // MonoBehaviour
  //------------------
  private void Awake()
  {
    _renderer = transform.Find("SpriteRenderer").gameObject.GetComponent<Renderer>();
    if (MatchInfo._gameMode == GAME_MODE.REPLAY) {
      _fixedUpdate = FixedUpdateReplay;
    } else {
      _fixedUpdate = FixedUpdateGame;
    }
  }

  private void FixedUpdate()
  {
    _fixedUpdate();
  }





  //------------------
  // fixed update
  //------------------
  private void FixedUpdateGame()
  {
  }


  private void FixedUpdateReplay()
  {
    // Even frames are skipped, so fog visibility is refreshed every other frame, for example on
    // frames 1, 3 and 5.
    if (GameLogic.Frame % 2 == 0) {
      return;
    }

    if (_exploded) {
      if (!_renderer.enabled) _renderer.enabled = true;
      return;
    }

    if (Fog.GetSideFlag(_unit.Side)) {
      if (!_renderer.enabled) _renderer.enabled = true;
    } else {
      if (_renderer.enabled) _renderer.enabled = false;
    }
  }





  //------------------
  // callback
  //------------------
  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    base.OnInit(unit, pos, rotation, altitude);
    if (MatchInfo._gameMode != GAME_MODE.REPLAY) {
      // An own mine is visible and an enemy mine is hidden; in a live game, OnFire is the only
      // later change shown.
      _renderer.enabled = _unit.Side == MatchInfo._mySide;
    } else {
      _renderer.enabled = Fog.GetSideFlag(_unit.Side);
    }
    // Cleared so a reinitialised controller starts unexploded and replay visibility follows the
    // fog again.
    _exploded = false;
  }


  // explode
  public override void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos)
  {
    _exploded = true;
    _renderer.enabled = true;
    var pos = transform.position;
    pos.y = POWER;
    MyPool.Instantiate(_explodeParticle, pos, Quaternion.Euler(270, 0, 0));
    SoundManager.Play(_unit.Uid, SoundManager.TYPE.DIE);
  }


  public override void OnShow() {}
  public override void OnHide() {}
}
