/*
 * Animates a flamethrower soldier. It plays idle, run or shoot clips according to the unit state,
 * and spawns a flame tracer and plays the fire sound on each shot. On death it swaps to a ragdoll
 * for attack type E and otherwise plays a death clip, and in both cases it spawns an explosion
 * effect below ground and plays the death sound.
 */
using UnityEngine;
using game;
using d2;

public class FlameController : UnitController
{
  private Animator _anim;

  void Awake()
  {
    _anim = GetComponent<Animator>();
    _firePoint = transform.Find("FirePoint");
    SetAllRenderers();
  }

  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    // The health-bar height is set before base.OnInit, so it is already in place when the base
    // setup runs.
    _healthCanvasY = 2.0f;
    base.OnInit(unit, pos, rotation, altitude);
  }

  public override void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos)
  {
    base.OnFire(rotation, turretRotation, fireIdx, hitPos);
    MyPool.Instantiate(_tracerParticle, _firePoint.position, _firePoint.rotation);
    SoundManager.Play(_unit.Uid, SoundManager.TYPE.FIRE, null);
  }

  public override void SetTemp()
  {
    // The temporary-object component is added before the base SetTemp runs.
    gameObject.AddComponent<TempObjController>();
    base.SetTemp();
  }

  public override void OnHit(int hp, int curHp, int damage)
  {
    _healthCanvas.Hit(hp, curHp, damage, false);
  }

  public override void OnDie(ATTACK_TYPE attackType)
  {
    base.OnDie(attackType);

    if (attackType == ATTACK_TYPE.E)
    {
      // The model is hidden first so that only the spawned ragdoll remains visible.
      OnHide();
      RagDollController.Spawn(gameObject, _unit.Nation, _unit.Id);
    }
    else
    {
      _anim.Play(Util.GetSoldierDeath(_unit));
    }

    MyPool.Instantiate(_explodeParticle, new Vector3(transform.position.x, -1.0f, transform.position.z), transform.rotation);
    PlayDieSound(attackType);
  }

  public override void OnSetState(BaseUnit.STATE state)
  {
    switch (state)
    {
      case BaseUnit.STATE.PLACING:
        _anim.Play("combat_idle");
        break;
      case BaseUnit.STATE.STOP:
        _anim.Play("combat_idle");
        break;
      case BaseUnit.STATE.MOVE:
        // Starting the run clip at a random normalized time keeps units that start moving together
        // out of step.
        _anim.Play("guard_run", -1, Random.Range(0f, 1f));
        break;
      case BaseUnit.STATE.REBOUND:
        _anim.Play("combat_shoot");
        break;
    }
  }
}
