/*
 * Drives a fighter-bomber's scripted flyby. OnInit places the plane 40 units before its unit
 * position along Z at height 10. Each OnMove step advances it along a parabolic altitude curve,
 * banks it sideways after frame 50, spins the propeller, and animates a single reused bomb that
 * falls between frames 35 and 65. OnFire hides the bomb and spawns the blast at the position
 * captured in OnInit, with a small camera shake. The unit's side sets the flight direction, and
 * the parity of the game frame sets whether the plane veers left or right.
 */
using System.Collections.Generic;
using UnityEngine;
using game;
using d2;

public class FighterBombController : UnitController
{
  const float M = 40f;
  const float Y_SPAWN = 10f;
  const float ROT_X = 21.5f;
  const float X_ADD = 0.003f;
  const float ROT_Z_ADD = 1.5f;
  const int ROTATE_START_FRAME = 50;
  const float EXPLODE_Y = 0.1f;
  const float BOMB_RELEASE_Y = 1.8f;
  const float BOMB_DEC_Y = 0.05f;
  const float BOMB_START_FRAME = 35;
  const float BOMB_END_FRAME = 65;

  float _z;
  float _zPerFrame;
  float _zMulti;
  float _xAdd;
  int _frameCount;
  float _rotZAdd;
  Vector3 _propRotate = new Vector3(0, 0, 0);
  Transform _prop;
  Vector3 _newProp;
  Vector3 _firePos;
  protected List<Transform> _firePoints = new List<Transform>();
  ScaleController _scaleController;
  public GameObject _pfBomb;
  GameObject _bomb;
  protected AudioSource _audio;
  CameraShake _cameraShake;

  void Awake()
  {
    _scaleController = GetComponent<ScaleController>();
    SetAllRenderers();
    _prop = transform.Find("fighter/prop");
    // One bomb object is created per controller and reused for every flight by toggling it active.
    _bomb = GameObject.Instantiate(_pfBomb, Vector3.zero, Quaternion.identity);
    _cameraShake = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShake>();
    _audio = CreateAudioSource();
  }

  public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
  {
    base.OnInit(unit, pos, rotation, altitude);
    // This position is captured before the plane is moved to its spawn point, so OnFire's blast
    // lands at the unit's initial position rather than where the plane is.
    _firePos = transform.position;

    float initZ;
    if (_unit.Side == SIDE.DOWN)
    {
      initZ = transform.position.z - M;
      _zMulti = 1;
      transform.rotation = Quaternion.Euler(ROT_X, 0, 0);

      // Frame parity picks the bank. For the DOWN side, even frames roll negative on Z and drift
      // toward +X, and odd frames do the mirror of that.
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

    // Any other unit id leaves _propRotate unchanged, which is zero on a fresh instance, so the
    // propeller does not spin.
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
    // At 0.8 per step the plane covers the 40-unit lead-in in 50 steps, reaching the unit position
    // on the frame the bank begins.
    _zPerFrame = 0.8f;
    _frameCount = 0;

    transform.position = new Vector3(transform.position.x, Y_SPAWN, initZ);
    _scaleController.Init(Y_SPAWN, 1.4f);

    _bomb.SetActive(false);
    SoundManager.Play(_unit.Uid, SoundManager.TYPE.MOVE, null);
  }

  public override void OnMove(Vector pos, int altitude)
  {
    _z += _zPerFrame;
    // The parabola gives y=10 at _z=0, matching Y_SPAWN, and a minimum of y=2 at _z=40 over the
    // target. It then climbs again. For example, _z=20 gives (400-1600+2000)/200=4.
    float y = (_z * _z - 80 * _z + 2000) / 200;

    // idx stays 0 for the first 50 frames and then grows by one each frame, so drift and roll
    // increase after the pass. At frame 60 the sideways step is 10*0.003=0.03.
    int idx = (_frameCount >= ROTATE_START_FRAME) ? _frameCount - ROTATE_START_FRAME : 0;
    Vector3 newPos = new Vector3(transform.position.x + _xAdd * idx, y, transform.position.z + _zPerFrame * _zMulti);
    transform.LookAt(newPos);

    Vector3 curRotate = transform.rotation.eulerAngles;
    // LookAt resets the roll each step, so the bank is _rotZAdd*idx rather than an accumulated
    // sum. For example, it is 15 degrees at frame 60.
    transform.rotation = Quaternion.Euler(curRotate.x, curRotate.y, curRotate.z + _rotZAdd * idx);
    transform.position = newPos;

    if (_frameCount == BOMB_START_FRAME)
    {
      _bomb.SetActive(true);
      // The bomb appears at the plane's X/Z at the fixed release height of 1.8.
      _bomb.transform.position = new Vector3(transform.position.x, BOMB_RELEASE_Y, transform.position.z);
      _bomb.transform.rotation = transform.rotation;
      _bomb.transform.localScale = Vector3.one;
      SoundManager.Play(_unit.Uid, SoundManager.TYPE.FIRE, _audio);
    }
    else if (_frameCount > BOMB_START_FRAME && _frameCount < BOMB_END_FRAME)
    {
      _bomb.transform.position = new Vector3(_bomb.transform.position.x, _bomb.transform.position.y - BOMB_DEC_Y, _bomb.transform.position.z + (_zPerFrame / 2) * _zMulti);
      _bomb.transform.localScale *= 0.98f;
    }

    _frameCount++;

    // Each step adds 70 degrees to the propeller's current world euler angles, around the axis
    // chosen by nation.
    _newProp = _prop.rotation.eulerAngles + _propRotate;
    _prop.rotation = Quaternion.Euler(_newProp.x, _newProp.y, _newProp.z);
  }

  public override void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos) {
    _bomb.SetActive(false);
    // The blast uses _firePos from OnInit, not the plane's current position.
    MyPool.Instantiate(_fireEffect, new Vector3(_firePos.x, EXPLODE_Y, _firePos.z), Quaternion.Euler(0, 0, 0));
    _cameraShake.ShakeSmall();
    _audio.Stop();
    SoundManager.Play(_unit.Uid, SoundManager.TYPE.DIE, null);
  }

  public override void SetTemp() {
    // This calls the base OnHide directly because this class overrides OnShow and OnHide as
    // no-ops.
    base.OnHide();
    _bomb.SetActive(false);
  }

  public override void OnShow() { }
  public override void OnHide() { }
}
