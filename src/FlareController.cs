/*
 * Shows a flare as a particle effect plus a circle sprite tinted by side: red for UP and blue for
 * DOWN, both at about 31% alpha. In replay mode, OnInit multiplies the particle simulation speed
 * by the particle speed factor.
 */
using UnityEngine;
using game;
using d2;

public class FlareController : UnitController
{
  private Transform _particleTransform;
  private ParticleSystem.MainModule _psMain;
  private SpriteRenderer _circleRenderer;
  /// <summary>
  /// 80/255 gives an alpha of about 0.31.
  /// </summary>
  public static readonly Color UP_COLOR = new Color(220.0f / 255.0f, 0, 0, 80.0f / 255.0f);
  public static readonly Color DOWN_COLOR = new Color(0, 0, 1, 80.0f / 255.0f);

  void Awake()
  {
    _particleTransform = transform.Find("FlareEffect");
    _psMain = _particleTransform.gameObject.GetComponent<ParticleSystem>().main;
    _circleRenderer = transform.Find("Circle").gameObject.GetComponent<SpriteRenderer>();
  }

  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    base.OnInit(unit, pos, rotation, altitude);

    if (MatchInfo._gameMode == GAME_MODE.REPLAY)
    {
      // The speed is multiplied rather than assigned, so the factor scales whatever speed the
      // module currently has.
      _psMain.simulationSpeed *= Util.GetParticleSpeed();
    }

    if (unit.Side == SIDE.UP)
    {
      _circleRenderer.color = UP_COLOR;
    }
    else
    {
      _circleRenderer.color = DOWN_COLOR;
    }
  }

  public override void SetTemp()
  {
    // Both visuals are hidden before the base handles the temporary state.
    _circleRenderer.enabled = false;
    transform.Find("FlareEffect").gameObject.SetActive(false);
    base.SetTemp();
  }
}
