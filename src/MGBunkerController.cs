/*
 * Drives the visuals of a turret unit: Awake hides the Temp child and collects the fire points
 * under Turret. The unit callbacks then rotate only the turret, spawn pooled muzzle, tracer and
 * impact effects, and pass hits to the health canvas. SetTemp shows the Temp child again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MGBunkerController : UnitController
{
	public GameObject	_dieParticle;
	protected Transform	_turret;
	protected List<Transform> _firePoints = new List<Transform>();

	protected void Awake()
	{
		transform.Find("Temp").gameObject.SetActive( false );
		_turret = transform.Find( "Turret" );
		SetAllFirePoints( _firePoints, "Turret/" );
		SetAllRenderers();
	}
	
	public override void OnInit( game.BaseUnit unit, d2.Vector pos, int rotation, int altitude )
	{
		// Assigned before the base call so this height is already set while base.OnInit runs.
		_healthCanvasY = 2.9f;
		base.OnInit( unit, pos, rotation, altitude );
		CheckFirePointsCount( _firePoints );
	}
	
	public override void OnRotate( int rotation, int turretRotation )
	{
		_turret.rotation = Util.ToQuaternion(turretRotation);
	}
	
	public override void OnFire( int rotation, int turretRotation, int fireIdx, d2.Vector hitPos )
	{
		_turret.rotation = Util.ToQuaternion(turretRotation);

		// fireIdx must fall within the fire points collected in Awake.
		Transform firePoint = _firePoints[fireIdx];
		MyPool.Instantiate( _fireEffect, firePoint.position, firePoint.rotation );
		MyPool.Instantiate( _tracerParticle, firePoint.position, firePoint.rotation );
		// With a hit position, the explosion appears there at muzzle height; without one, debris
		// appears at maximum range straight ahead of the muzzle.
		if( hitPos != null )
		{
			MyPool.Instantiate( _explodeParticle, Util.ToVector3(hitPos,firePoint.position.y), firePoint.rotation );
		}
		else
		{
			Vector3 targetPos = firePoint.position + (firePoint.forward*Util.ToFloat(_unit.MaxRange) ); 
			MyPool.Instantiate( _debrisParticle, targetPos, VIEW_CONSTANT.DEBRIS_ROTATION );
		}
		
		// The fire sound plays only while the unit is in the STOP state.
		if( _unit.State == game.BaseUnit.STATE.STOP )
		{
			SoundManager.Play( _unit.Uid, SoundManager.TYPE.FIRE, null );
		}
	}

	public override void OnDie(game.ATTACK_TYPE attackType)
	{
		base.OnDie(attackType);
		MyPool.Instantiate( _dieParticle, new Vector3( base.transform.position.x,1.0f, base.transform.position.z ), base.transform.rotation );
		PlayDieSound( attackType );
	}
	
	public override void OnHit( int hp, int curHp, int damage )
	{
		_healthCanvas.Hit( hp, curHp, damage, false );
	}
	
	public override void SetTemp()
	{
		transform.Find("Temp").gameObject.SetActive( true );
	}
}
