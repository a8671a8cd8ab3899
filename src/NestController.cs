/*
 * Drives the view of a turret unit: turret rotation, firing effects, animation states and a
 * scatter of sandbags on death. Awake caches the turret, its fire points and its animator, which
 * OnInit and the other callbacks then use. Firing spawns pooled muzzle and tracer effects at the
 * fire point, then either an explosion at the hit position or debris at maximum range along the
 * muzzle's forward direction. On death, six sandbag prefabs are spawned around the unit and pushed
 * outward by an explosion force.
 */
using System.Collections.Generic;
using UnityEngine;
using d2;
using game;


public class NestController : UnitController
{

  // fire point
  protected List<Transform> _firePoints = new List<Transform>();
  protected Transform _turret;
  private Animator _anim;
  /// <summary>
  /// Paired offsets indexed by unit id modulo 4 pick one of four diagonal corners for the death
  /// blast centre; for example, id 6 gives index 2 and offset (+1, -1).
  /// </summary>
  private static int[] _diePosX = new int[] { -1, -1, 1, 1 };
  private static int[] _diePosZ = new int[] { -1, 1, -1, 1 };


  protected void Awake()
  {
    _turret = transform.Find("Turret");
    SetAllFirePoints(_firePoints, "Turret/");
    SetAllRenderers();

    _anim = _turret.gameObject.GetComponent<Animator>();
  }


  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    // Set before base.OnInit, so any use of it there sees 2.5.
    _healthCanvasY = 2.5f;
    base.OnInit(unit, pos, rotation, altitude);
    CheckFirePointsCount(_firePoints);

    _anim.Play("combat_idle");
  }


  public override void OnRotate(int rotation, int turretRotation)
  {
    _turret.rotation = turretRotation.ToQuaternion();
  }


  public override void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos)
  {
    // The turret is turned to the firing angle first, so the fire point transforms used below,
    // which sit under the turret, reflect it.
    _turret.rotation = turretRotation.ToQuaternion();
    var fp = _firePoints[fireIdx];
    
    // fire effect
    MyPool.Instantiate(_fireEffect, fp.position, fp.rotation);

    // tracer
    MyPool.Instantiate(_tracerParticle, fp.position, fp.rotation);

    // explosion or debris
    if (hitPos != null) {
      // The explosion takes its height from the fire point, so it appears at muzzle height above
      // the hit position.
      MyPool.Instantiate(_explodeParticle, hitPos.ToVector3(fp.position.y), fp.rotation);
    }
    else {
      // A miss leaves debris at full range; for example, a range of 5 puts it 5 units in front of
      // the muzzle.
      var debrisPos = fp.position + (fp.forward * _unit.MaxRange.ToFloat());
      MyPool.Instantiate(_debrisParticle, debrisPos, VIEW_CONSTANT.DEBRIS_ROTATION);
    }

    // The fire sound plays only while the unit is in the STOP state.
    if (_unit.State == BaseUnit.STATE.STOP) {
      SoundManager.Play(_unit.Uid, SoundManager.TYPE.FIRE);
    }
  }


  public override void OnDie(ATTACK_TYPE attackType)
  {
    base.OnDie(attackType); 

    Vector3 pos = transform.position;
    var id = _unit.Id % 4;
    pos.x += _diePosX[id];
    pos.z += _diePosZ[id];

    // The bags start at offsets (+1,+1), (+1,-1), (-1,+1), (-1,-1), (0,0) and (+1,0) from the
    // unit, while the force comes from the shifted corner point, so they fly away from that
    // corner.
    ThrowSandbag(Str.sandbag_F, transform.position, pos, 1, 1);
    ThrowSandbag(Str.sandbag_F, transform.position, pos, 1, -1);
    ThrowSandbag(Str.sandbag_G, transform.position, pos, -1, 1);
    ThrowSandbag(Str.sandbag_G, transform.position, pos, -1, -1);
    ThrowSandbag(Str.sandbag_H, transform.position, pos, 0, 0);
    ThrowSandbag(Str.sandbag_H, transform.position, pos, 1, 0);

    PlayDieSound(attackType);
  }


  public override void OnHit(int hp, int curHp, int damage)
  {
    _healthCanvas.Hit(hp, curHp, damage);
  }


  public override void OnSetState(BaseUnit.STATE state)
  {
    switch (state) {
      case BaseUnit.STATE.PLACING:
        _anim.Play("combat_idle");
        break;
      case BaseUnit.STATE.STOP:
        _anim.Play("combat_idle");
        break;
      case BaseUnit.STATE.REBOUND:
        _anim.Play("combat_shoot");
        break;
      case BaseUnit.STATE.DEAD:
        _anim.Play(Util.GetSoldierDeath(_unit));
        break;
    }
  }



  //------------------
  // sandbag
  //------------------
  private void ThrowSandbag(string name, Vector3 pos, Vector3 diePos, int xAdd, int zAdd)
  {
    GameObject org = Res.GetPrefab(name);
    GameObject clone = MyPool.Instantiate(org, new Vector3(pos.x + xAdd, pos.y, pos.z + zAdd), Quaternion.identity);
    var rb = clone.GetComponent<Rigidbody>();
    // An impulse of strength POWER from diePos, with radius 25 and an upward modifier of 3 that
    // lifts the bags.
    rb.AddExplosionForce(POWER, diePos, 25.0f, 3.0f, ForceMode.Impulse);
  }
}
