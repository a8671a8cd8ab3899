/*
 * Drives the visible shell for a projectile unit. OnInit places it from logic coordinates, picks
 * an explosion height by uid and sets a fixed pitch. OnMove turns the shell toward each new
 * position and moves it there. OnDie spawns the explosion at that stored height, releases the
 * object, shakes the camera for mortar and howitzer shells and plays the death sound.
 */
using UnityEngine;
using System;
using d2;
using game;

public class ProjectileController : UnitController {

    /// <summary>
    /// Pitch in degrees given to every shell at spawn, before OnMove starts aiming it.
    /// </summary>
    private const int ANGLE = -60;

    private UID _uid;
    private CameraShake _cameraShake;
    private float _explodeY;
    private ScaleController _scaleController;

    protected AudioSource _audio;

    public static int GravityMulti {
        get { return 3; }
    }

    void Awake() {
        _cameraShake = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShake>();
        _scaleController = GetComponent<ScaleController>();
        _audio = CreateAudioSource();
    }

    public override void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude) {
        // Logic x/y map to world x/z, and altitude becomes world y.
        _newPos.Set(Util.ToFloat(pos._x), Util.ToFloat(altitude), Util.ToFloat(pos._y));
        transform.position = _newPos;

        _uid = unit.Uid;

        // Uids not listed keep whatever _explodeY already held; grenade shells explode at y = -1.
        switch (unit.Uid) {
            case UID.MortarShell: {
                _explodeY = POWER;
                break;
            }
            case UID.HowitzerShell: {
                _explodeY = POWER;
                break;
            }
            case UID.US_GrenadeShell:
            case UID.German_GrenadeShell: {
                _explodeY = -1;
                break;
            }
        }

        // rotation is in hundredths of a degree: 9000 gives (45000 - 9000) / 100 = 360 degrees of
        // yaw.
        transform.rotation = Quaternion.Euler(ANGLE, Convert.ToSingle(45000 - rotation) / 100, 0);

        _scaleController.Init(transform.position.y, 1);
    }

    public override void OnMove(Vector pos, int altitude) {
        _newPos.Set(Util.ToFloat(pos._x), Util.ToFloat(altitude), Util.ToFloat(pos._y));

        // LookAt runs before the move, so the shell points along its direction of travel.
        transform.LookAt(_newPos);
        transform.position = _newPos;
    }

    public override void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos) {
        SoundManager.Play(_uid, SoundManager.TYPE.MOVE, _audio);
    }

    public override void OnDie(ATTACK_TYPE attackType) {
        base.OnDie(attackType);

        // The explosion uses the fixed _explodeY, not the shell's current height.
        MyPool.Instantiate(_explodeParticle, new Vector3(transform.position.x, _explodeY, transform.position.z), Quaternion.Euler(0, 0, 0));

        Release();

        switch (_uid) {
            case UID.MortarShell: _cameraShake.ShakeTiny(); break;
            case UID.HowitzerShell: _cameraShake.ShakeSmall(); break;
        }

        SoundManager.Play(_uid, SoundManager.TYPE.DIE, null);
    }

    public override void OnDestroyUnit() { }
}
