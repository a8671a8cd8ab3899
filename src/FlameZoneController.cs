/*
 * Unit controller for a flame zone whose only addition to the base is playing the fire sound once
 * on init.
 */
using UnityEngine;
using game;
using d2;

public class FlameZoneController : UnitController
{
  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    base.OnInit(unit, pos, rotation, altitude);
    SoundManager.Play(_unit.Uid, SoundManager.TYPE.FIRE, null);
  }
}
