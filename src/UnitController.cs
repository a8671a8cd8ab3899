using System.Collections.Generic;
using UnityEngine;
using d2;
using game;

/// <summary>
/// Base of every unit view, and the view itself for units without a controller of their own. The
/// simulation drives it through IUnitView: it places and turns the prefab, keeps a health bar over
/// it, shows a placing bar, shows and hides it with the fog, and gives the object back to the pool.
/// Subclasses may hide Awake, so Awake here only collects the renderers, as theirs do.
/// </summary>
public class UnitController : MonoBehaviour, IUnitView
{
    /// <summary>
    /// Both a height for effects and the force that throws debris.
    /// </summary>
    protected const float POWER = 1.0f;
    private const int MAX_FIRE_POINTS = 5;

    public GameObject _fireEffect;
    public GameObject _tracerParticle;
    public GameObject _explodeParticle;
    public GameObject _debrisParticle;

    protected BaseUnit _unit;
    protected HealthCanvas _healthCanvas;
    protected float _healthCanvasY = 2.0f;
    protected Transform _firePoint;
    protected Vector3 _newPos;

    private Renderer[] _renderers = new Renderer[0];

    private void Awake()
    {
        SetAllRenderers();
    }

    public virtual void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude)
    {
        _unit = unit;
        transform.position = pos.ToVector3(altitude.ToFloat());
        transform.rotation = rotation.ToQuaternion();

        // Units that cannot be hit get no health bar.
        if (unit.GetProps()._hp > 0)
        {
            _healthCanvas = HealthCanvas.Create(gameObject, new Vector3(0, _healthCanvasY, 0), unit.Side, unit.Type);
        }
        if (unit.GetProps()._placeFrame > 0)
        {
            PlaceCanvas.Create(pos, unit.Side, unit.GetProps()._placeFrame);
        }
    }

    public virtual void OnPlacing(int percent)
    {
    }

    public virtual void OnMove(Vector pos, int altitude)
    {
        transform.position = pos.ToVector3(altitude.ToFloat());
        if (_healthCanvas != null)
        {
            _healthCanvas.SetPosition();
        }
    }

    public virtual void OnStop(Vector pos)
    {
        OnMove(pos, 0);
    }

    public virtual void OnRotate(int rotation, int turretRotation)
    {
        transform.rotation = rotation.ToQuaternion();
    }

    public virtual void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos)
    {
    }

    public virtual void OnDie(ATTACK_TYPE attackType)
    {
        ReleaseHealthCanvas();
    }

    public virtual void OnDestroyUnit()
    {
        Release();
    }

    public virtual void OnHit(int hp, int curHp, int damage)
    {
        if (_healthCanvas != null)
        {
            _healthCanvas.Hit(hp, curHp, damage);
        }
    }

    public virtual void OnSetState(BaseUnit.STATE state)
    {
    }

    public virtual void OnShow()
    {
        SetRenderers(true);
        if (_healthCanvas != null)
        {
            _healthCanvas.Show();
        }
    }

    public virtual void OnHide()
    {
        SetRenderers(false);
        if (_healthCanvas != null)
        {
            _healthCanvas.Hide();
        }
    }

    /// <summary>
    /// Makes this object a placement preview; it never gets a unit.
    /// </summary>
    public virtual void SetTemp()
    {
    }

    /// <summary>
    /// Named so that Invoke("Release", t) can call it.
    /// </summary>
    public void Release()
    {
        ReleaseHealthCanvas();
        MyPool.Destroy(gameObject);
    }

    protected void SetAllRenderers()
    {
        _renderers = gameObject.GetComponentsInChildren<Renderer>(true);
    }

    /// <summary>
    /// Collects prefix + "FirePoint", "FirePoint2", ... while they exist.
    /// </summary>
    protected void SetAllFirePoints(List<Transform> list, string prefix)
    {
        for (int i = 1; i <= MAX_FIRE_POINTS; i++)
        {
            Transform firePoint = transform.Find(prefix + "FirePoint" + (i == 1 ? "" : i.ToString()));
            if (firePoint == null)
            {
                break;
            }
            list.Add(firePoint);
        }
    }

    protected void CheckFirePointsCount(List<Transform> list)
    {
        if (list.Count == 0)
        {
            Debug.LogError("no fire point: " + name);
        }
    }

    protected AudioSource CreateAudioSource()
    {
        return gameObject.AddComponent<AudioSource>();
    }

    protected void PlayDieSound(ATTACK_TYPE attackType)
    {
        SoundManager.Play(_unit.Uid, SoundManager.TYPE.DIE);
    }

    private void SetRenderers(bool enabled)
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].enabled = enabled;
        }
    }

    private void ReleaseHealthCanvas()
    {
        if (_healthCanvas != null)
        {
            _healthCanvas.Release();
            _healthCanvas = null;
        }
    }
}
