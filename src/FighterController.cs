/*
 * Runs the same scripted flyby as the fighter-bomber controller, but with a strafing run instead
 * of a bomb. OnFire plays two muzzle particle effects parented to the plane and shows a ground
 * circle marker at the unit's initial position. The circle is hidden again on the 33rd move step
 * or on death. Side and frame parity set the direction and bank just as in the bomber.
 */
using System.Collections.Generic;
using UnityEngine;
using game;
using d2;

public class FighterController : UnitController
{
  const float M = 40f;
  const float Y_SPAWN = 10f;
  const float ROT_X = 21.5f;
  const float X_ADD = 0.003f;
  const float ROT_Z_ADD = 1.5f;
  const int ROTATE_START_FRAME = 50;

  float _z;
  float _zPerFrame;
  float _zMulti;
  float _xAdd;
  int _frameCount;
  float _rotZAdd;
  Vector3 _propRotate = new Vector3(0, 0, 0);
  Transform _prop;
  Vector3 _newProp;
  protected List<Transform> _firePoints = new List<Transform>();
  ScaleController _scaleController;
  public GameObject _pfCircleZone;
  GameObject _circleZone;

  GameObject[] _fireEffects = new GameObject[2];
  ParticleSystem[] _fireParticles = new ParticleSystem[2];
  ParticleSystem.MainModule[] _psMains = new ParticleSystem.MainModule[2];

  void Awake()
  {
    // Children named FirePoint and FirePoint2 must exist, because the loop below indexes them as 0
    // and 1.
    _firePoints.Add(transform.Find("FirePoint"));
    _firePoints.Add(transform.Find("FirePoint2"));
    _scaleController = GetComponent<ScaleController>();
    SetAllRenderers();
    _prop = transform.Find("fighter/prop");

    for (int i = 0; i < 2; i++)
    {
      _fireEffects[i] = GameObject.Instantiate(_fireEffect, _firePoints[i].position, _firePoints[i].rotation);
      // Parenting makes the muzzle effects follow the plane along its path.
      _fireEffects[i].transform.parent = transform;
      _fireParticles[i] = _fireEffects[i].GetComponent<ParticleSystem>();
      // Each MainModule is stored so that OnFire can set simulationSpeed on it later without
      // looking it up again.
      _psMains[i] = _fireParticles[i].main;
    }

    // 원활동구역 생성
    _circleZone = GameObject.Instantiate(_pfCircleZone, Vector3.zero, Quaternion.Euler(90, 0, 0));
    // Scale 6 applies on local X and Y, which span world X and Z after the 90-degree rotation
    // about X.
    _circleZone.transform.localScale = new Vector3(6, 6, 1);
    _circleZone.SetActive(false);
  }

  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    base.OnInit(unit, pos, rotation, altitude);

    // The marker is placed at the unit position before the plane is moved away to its spawn point,
    // using the inherited POWER value as its height.
    _circleZone.transform.position = new Vector3(transform.position.x, POWER, transform.position.z);

    float initZ;
    if (_unit.Side == SIDE.DOWN)
    {
      initZ = transform.position.z - M;
      _zMulti = 1;
      transform.rotation = Quaternion.Euler(ROT_X, 0, 0);

      // Frame parity picks the bank direction, as in the bomber controller.
      if (GameLogic.Frame % 2 == 0)
      {
        _rotZAdd = -1 * ROT_Z_ADD;  // right down
        _xAdd = X_ADD;
      }
      else
      {
        _rotZAdd = ROT_Z_ADD; // left down
        _xAdd = -1 * X_ADD;
      }
    }
    else
    {
      initZ = transform.position.z + M;
      _zMulti = -1;
      transform.rotation = Quaternion.Euler(ROT_X, 180.0f, 0);

      if (GameLogic.Frame % 2 == 0)
      {
        _rotZAdd = -1 * ROT_Z_ADD;  // right up
        _xAdd = -1 * X_ADD;
      }
      else
      {
        _rotZAdd = ROT_Z_ADD; // left up
        _xAdd = X_ADD;
      }
    }

    switch (unit.Uid)
    {
      case UID.US_Fighter:
      case UID.US_FighterBomb:
        _propRotate.Set(0, 70, 0);
        break;
      case UID.German_Fighter:
      case UID.German_FighterBomb:
        _propRotate.Set(0, 0, 70);
        break;
    }

    _z = 0;
    // At 0.8 per step the 40-unit lead-in takes 50 steps, so the plane is over the circle when the
    // bank starts.
    _zPerFrame = 0.8f;
    _frameCount = 0;

    transform.position = new Vector3(transform.position.x, Y_SPAWN, initZ);
    _scaleController.Init(Y_SPAWN, 1.4f);

    SoundManager.Play(_unit.Uid, SoundManager.TYPE.MOVE, null);
  }

  public override void OnMove(Vector pos, int altitude)
  {
    _z += _zPerFrame;
    // Same altitude curve as the bomber: y=10 at the start and a minimum of 2 at _z=40.
    float y = (_z * _z - 80 * _z + 2000) / 200;

    int idx = (_frameCount >= ROTATE_START_FRAME) ? _frameCount - ROTATE_START_FRAME : 0;
    Vector3 newPos = new Vector3(transform.position.x + _xAdd * idx, y, transform.position.z + _zPerFrame * _zMulti);
    transform.LookAt(newPos);

    Vector3 curRotate = transform.rotation.eulerAngles;
    transform.rotation = Quaternion.Euler(curRotate.x, curRotate.y, curRotate.z + _rotZAdd * idx);
    transform.position = newPos;

    // The circle shown by OnFire is hidden when the frame count reaches 32.
    if (_frameCount == 32)
    {
      _circleZone.SetActive(false);
    }

    _frameCount++;

    _newProp = _prop.rotation.eulerAngles + _propRotate;
    _prop.rotation = Quaternion.Euler(_newProp.x, _newProp.y, _newProp.z);
  }

  public override void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos)
  {
    _circleZone.SetActive(true);

    for (int i = 0; i < 2; i++)
    {
      // Simulation speed is refreshed on every shot, so the muzzle particles use the current speed
      // factor.
      _psMains[i].simulationSpeed = Util.GetParticleSpeed();
      _fireParticles[i].Play();
    }

    SoundManager.Play(_unit.Uid, SoundManager.TYPE.FIRE, null);
  }

  public override void SetTemp()
  {
    base.OnHide();
  }

  public override void OnShow() { }
  public override void OnHide() { }

  public override void OnDie(ATTACK_TYPE attackType)
  {
    base.OnDie(attackType);
    // The circle is a separate object that is not parented to the plane, so it has to be hidden
    // explicitly on death.
    _circleZone.SetActive(false);
  }
}
