/*
 * Pooled health display that follows a parent object: Create loads the prefab once, takes an
 * instance from MyPool and calls Init, which picks the per-step delegates and starts with only the
 * level image visible. FixedUpdate runs the level delegate and then the color delegate each
 * physics step, so Init must set both before the first step. Hit and Set update the fill and, on
 * their first call, reveal the bar; Hit also flashes the bar from white back to the side color.
 * Hide parks the canvas far away and Show puts it back beside the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthCanvas : MonoBehaviour
{
	delegate void UPDATE_DLG();
	/// <summary>
	/// Hide moves the canvas here instead of deactivating it, so FixedUpdate keeps running while
	/// hidden.
	/// </summary>
	static Vector3	HIDE_POS = new Vector3( -1000, -1000, -1000 );
	/// <summary>
	/// Level icon offset while no bar is shown; HP_LEVEL_POS shifts it half a unit left once the
	/// bar appears.
	/// </summary>
	static Vector3	FULL_HP_LEVEL_POS	= new Vector3( 0f, -0.3339998f, 0.0f );
	static Vector3	HP_LEVEL_POS		= new Vector3( -0.5f, -0.3339998f, 0.0f );		

	Image			_levelImage;
	Image			_healthBarImage;
	Image			_healthBarBGImage;
	Color			_orgColor;	
	float			_hitTime;
	UPDATE_DLG		_update;
	UPDATE_DLG		_updateLevel;
	Vector3			_localPos;
	Transform		_parentTransform;
	bool			_show;

	static GameObject	_pfHealthCanvas;

	// 변수
	bool			_fullHP;
	game.SIDE		_side;
	game.UNIT_TYPE	_unitType;
	string			_levelPrefix;
	int				_boost;

	public static HealthCanvas Create( GameObject parent, Vector3 localPos, game.SIDE side, game.UNIT_TYPE unitType )
	{
		if( _pfHealthCanvas == null )
		{
			_pfHealthCanvas = Resources.Load("Prefabs/HealthCanvas") as GameObject;
		}
		GameObject obj = MyPool.Instantiate( _pfHealthCanvas );
		HealthCanvas canvas = obj.GetComponent<HealthCanvas>();
		canvas.Init( parent, localPos, side, unitType );
		return canvas;
	}

	void Awake()
	{		
		_levelImage = transform.Find( "Level" ).gameObject.GetComponent<Image>();
		_healthBarImage = transform.Find( "HealthBar" ).gameObject.GetComponent<Image>();
		_healthBarBGImage = transform.Find( "HealthBarBG" ).gameObject.GetComponent<Image>();
		
	}
	
	void FixedUpdate()
	{
		_updateLevel();
		_update();
	}

	void UpdateNothing()
	{
	}
	
	void UpdateColor()
	{
		// The fade lasts 0.5 s: 0.25 s after a hit the color is halfway between white and the side
		// color; past 0.5 s it snaps to the original and the delegate switches itself off.
		if( Time.time - _hitTime > 0.5f )
		{
			_healthBarImage.color = _orgColor;
			_update = UpdateNothing;
			return;
		}
		_healthBarImage.color = Color.Lerp( Color.white, _orgColor, (Time.time-_hitTime)/0.5f );
	}
	
	void UpdateLevel()
	{
		// The sprite is reloaded only when the boost value changes.
		int boost = game.Damage.GetBoost( _side, _unitType );
		if( _boost != boost )
		{
			_boost = boost;
			SetSprite();
		}
	}
	
	public void Init( GameObject parent, Vector3 localPos, game.SIDE side, game.UNIT_TYPE unitType )
	{		
		_side = side;
		_unitType = unitType;
		_boost = game.Damage.GetBoost( _side, _unitType );
		// Only these two unit types follow boost changes; the others keep the sprite chosen here.
		if( _unitType == game.UNIT_TYPE.MAIN_HOUSE || _unitType == game.UNIT_TYPE.M )
		{
			_updateLevel = UpdateLevel;
		}
		else
		{
			_updateLevel = UpdateNothing;
		}

		_localPos = localPos;
		_parentTransform = parent.transform;
		_show = true;
		SetPosition();
		Util.LookCamera( transform );

		if( side == game.SIDE.UP )
		{
			_levelPrefix = Str.level_red;
			_orgColor = VIEW_CONSTANT.UP_COLOR;
		}
		else
		{
			_levelPrefix = Str.level_blue;
			_orgColor = VIEW_CONSTANT.DOWN_COLOR; 
		}		
		SetSprite();
		_healthBarImage.color = _orgColor;
		_healthBarImage.fillAmount = 1f;

		_update = UpdateNothing;
		_fullHP = true;
		_levelImage.rectTransform.localPosition = FULL_HP_LEVEL_POS;
		_healthBarImage.enabled = false;
		_healthBarBGImage.enabled = false;
	}
	
	public void Hit( int hp, int curHp, int damage, bool critical = false )
	{
		_healthBarImage.fillAmount = GetHealthNormalized( hp, curHp );
		_hitTime = Time.time;
		_update = UpdateColor;
		ShowAllImagesOnce();
	}
	
	public void Set( int hp, int curHp )
	{
		_healthBarImage.fillAmount = GetHealthNormalized( hp, curHp );
		ShowAllImagesOnce();
	}
	
	float GetHealthNormalized( int hp, int curHp )
	{
		// Fill ratio, e.g. curHp 30 of hp 120 gives 0.25.
		return System.Convert.ToSingle( curHp ) / System.Convert.ToSingle( hp );
	}
	
	void ShowAllImagesOnce()
	{
		// _fullHP lets the reveal run once per Init; later calls only change the fill.
		if( _fullHP )
		{
			_levelImage.rectTransform.localPosition = HP_LEVEL_POS;
			_healthBarImage.enabled = true;
			_healthBarBGImage.enabled = true;
			_fullHP = false;
		}
	}
	
	void SetSprite()
	{
		// Boost 0 loads the sprite with suffix 1, boost 2 the one with suffix 3.
		_levelImage.sprite = ResManager.GetSprite( _levelPrefix + System.Convert.ToString(_boost+1) );	
	}
	
	public void Release()
	{
		MyPool.Destroy( gameObject );
	}
	
	void OnDisable()
	{
		CancelInvoke();
	}
	
	public void Show()
	{
		_show = true;
		SetPosition();
	}
	public void Hide()
	{
		_show = false;
		this.transform.position = HIDE_POS;
	}
	
	public void SetPosition()
	{
		if( _show )
		{
			// Recomputed only when Show or SetPosition is called; FixedUpdate does not move the
			// canvas.
			this.transform.position = _parentTransform.position + _localPos;
		}
	}
}
