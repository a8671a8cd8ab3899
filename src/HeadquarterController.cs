/*
 * Controls the visuals of a headquarters, built on the command post controller. On init it adds a
 * flag coloured by the owner's nation and side as a child of the building. On death it spawns
 * particles and rubble, shakes the main camera, plays the die sound and calls Release after one
 * second. Show and hide move the coin canvas in and out of view rather than toggling it.
 */
using UnityEngine;
using d2;

public class HeadquarterController : CommandPostController
{
    public GameObject _germanFlagBlue = null;
    public GameObject _germanFlagRed = null;
    public GameObject _usFlagBlue = null;
    public GameObject _usFlagRed = null;

    private CameraShake _cameraShake;

    void Awake()
    {
        // This Awake hides the base one, so the base setup has to be called explicitly.
        base.Awake();

        _cameraShake = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShake>();
    }

    public override void OnInit(game.BaseUnit unit, Vector pos, int rotation, int altitude)
    {
        _OnInit(unit, pos, rotation, altitude, 3.4f);

        GameObject obj = null;
        // The DOWN side takes the blue flag and UP takes the red one, matching the side colours
        // GameUI uses.
        if (MatchInfo.Info(unit.Side)._nation == game.NATION.USA)
        {
            obj = (unit.Side == game.SIDE.DOWN) ? _usFlagBlue : _usFlagRed;
        }
        else if (MatchInfo.Info(unit.Side)._nation == game.NATION.DEU)
        {
            obj = (unit.Side == game.SIDE.DOWN) ? _germanFlagBlue : _germanFlagRed;
        }

        // Flag X mirrors with the local player's side, as the rubble rotation below does. The flag
        // is placed in world space at the building's Z and then parented to it.
        var flagX = (MatchInfo._mySide == game.SIDE.DOWN) ? 0.652f : -0.652f;
        var flag = (GameObject)Instantiate(obj, new Vector3(flagX, 3.00f, transform.position.z), Util.GetFlagRotation());
        flag.transform.SetParent(transform);
    }
    
    public override void OnDie(game.ATTACK_TYPE attackType)
    {
        base.OnDie(attackType);

        Vector3 rubblePosition = transform.position;
        // Particles spawn at the building's X and Z but at a fixed height of 1.0.
        rubblePosition.y = 1.0f;

        MyPool.Instantiate(_dieParticle, rubblePosition, transform.rotation);

        _cameraShake.Shake();
        // The rubble faces 0° when the local player is DOWN and 180° when it is UP.
        Instantiate(Res.GetPrefab(Str.Rubble), transform.position, Quaternion.Euler(0f, (MatchInfo._mySide == game.SIDE.DOWN) ? 0f : 180f, 0f));

        // Release runs by name through Invoke after one second, once the death effects have
        // started.
        Invoke("Release", 1.0f);

        SoundManager.Play(_unit.Uid, SoundManager.TYPE.DIE);
    }

    public override void OnShow()
    {
        // Show and hide move the coin canvas between its stored position and
        // CommandPostController.HIDE_POS.
        _coinCanvasTr.position = _coinCanvasPos;
    }

    public override void OnHide()
    {
        _coinCanvasTr.position = CommandPostController.HIDE_POS;
    }
}
