/*
 * Handles the visuals of a grenade soldier from game-logic callbacks. OnInit sets the health bar
 * height before the base init runs, and OnSetState maps logic states to animator clips. OnDie
 * either hides the body and spawns a ragdoll for attack type E, or plays a soldier death clip for
 * any other attack type.
 */
using UnityEngine;
using d2;

public class GrenadeController : UnitController
{
    private Animator _anim;

    void Awake()
    {
        _anim = GetComponent<Animator>();

        SetAllRenderers();
    }

    public override void OnInit(game.BaseUnit unit, Vector pos, int rotation, int altitude)
    {
        // Set before base.OnInit so the base init already sees the 2.0 height.
        _healthCanvasY = 2.0f;
        base.OnInit(unit, pos, rotation, altitude);
    }

    /// <summary>
    /// Only the health bar is updated. The base OnHit is not called.
    /// </summary>
    public override void OnHit(int hp, int curHp, int damage)
    {
        _healthCanvas.Hit(hp, curHp, damage);
    }

    public override void OnDie(game.ATTACK_TYPE attackType)
    {
        base.OnDie(attackType);

        // Attack type E replaces the body with a ragdoll instead of playing an animation.
        if (attackType == game.ATTACK_TYPE.E)
        {
            OnHide();

            RagDollController.Spawn(this.gameObject, _unit.Nation, _unit.Id);
        }
        else
        {
            _anim.Play(Util.GetSoldierDeath(_unit));
        }
    }

    public override void OnSetState(game.BaseUnit.STATE state)
    {
        switch (state)
        {
            case game.BaseUnit.STATE.PLACING:
                _anim.Play("combat_idle");
                break;

            case game.BaseUnit.STATE.STOP:
                _anim.Play("combat_idle");
                break;

            case game.BaseUnit.STATE.MOVE:
                // The random normalized start time on the default layer (-1) stops units that
                // start running together from moving in lockstep.
                _anim.Play("guard_run", -1, UnityEngine.Random.Range(0.0f, 1.0f));
                break;

            case game.BaseUnit.STATE.FIRING:
                _anim.Play("combat_shoot"); // 유사
                break;
        }
    }

    public override void SetTemp()
    {
        // The temp marker component is added before the base handling runs.
        gameObject.AddComponent<TempObjController>();
        base.SetTemp();
    }   
}
