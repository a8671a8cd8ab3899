/*
 * A view for a coin-producing post. OnInit caches the side's Player, turns the coin canvas to face
 * the camera and takes the coin amount from the unit props' _damage. OnFire serves as a progress
 * tick: its rotation argument carries a 0–100 fill, and at 100 it pays the coins and starts a "+1"
 * image that rises and fades over the following calls. OnShow and OnHide move the coin canvas
 * rather than deactivating it. Awake must run before _OnInit, because _OnInit uses the images it
 * caches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using d2;
using game;

public class CommandPostController : UnitController {
	
	public GameObject _dieParticle;
	
	/// <summary>
	/// Far-off position that OnHide uses to put the coin canvas out of view.
	/// </summary>
	protected static Vector3 HIDE_POS = new Vector3(-1000, -1000, -1000);

	protected Player _player;
	protected Transform _coinCanvasTr;
	protected Vector3 _coinCanvasPos;
	
	protected Image _coinImage;
	protected Image _plusOneImage;
	
	protected RectTransform _plusOneTr;
	protected Vector3 _plusOnePos = new Vector3(0, 0, 0);
	
	protected Color _orgColor;
	protected Color _transparentColor;
	
	/// <summary>
	/// Counts down from 100 in steps of 4, so the "+1" fade lasts 25 OnFire calls.
	/// </summary>
	protected int _alpha;
	
	protected int _deployCoin;
	
	protected void Awake() {
		_coinCanvasTr = transform.Find("CoinCanvas");
		
		_coinImage = _coinCanvasTr.Find("Circle").gameObject.GetComponent<Image>();

		_plusOneImage = _coinCanvasTr.Find("PlusOne").gameObject.GetComponent<Image>();
		_plusOneTr = _plusOneImage.rectTransform;
		
		_orgColor = new Color(_plusOneImage.color.r, _plusOneImage.color.g, _plusOneImage.color.b, 1f);
		_transparentColor = new Color(_plusOneImage.color.r, _plusOneImage.color.g, _plusOneImage.color.b, 0f);
		_alpha = 0;
		
		SetAllRenderers();
	}

	public override void OnInit (BaseUnit unit, Vector pos, int rotation, int altitude) {
		// Default health canvas height for this view; _OnInit lets other callers pass their own.
		_OnInit(unit, pos, rotation, altitude, 2.9f);
	}
	
	protected void _OnInit (BaseUnit unit, Vector pos, int rotation, int altitude, float healthCanvasY) {
		_healthCanvasY = healthCanvasY;
		base.OnInit(unit, pos, rotation, altitude);
		
		string player = ( _unit.Side == SIDE.UP ? "Up" : "Down" );
		this._player = GameObject.Find("/Player" + player).GetComponent<Player>();
		
		this._coinImage.fillAmount = 0f;
		
		Util.LookCamera(this._coinCanvasTr);
		// Stored after the canvas is turned to the camera, so OnShow can restore it after a hide.
		this._coinCanvasPos = this._coinCanvasTr.position;
		
		this._deployCoin = _unit.GetProps()._damage;
		_plusOnePos = new Vector3(0, 0, 0);
	}
	
	public override void OnDie (ATTACK_TYPE attackType) {
		base.OnDie(attackType);
		MyPool.Instantiate(_dieParticle, new Vector3(transform.position.x, POWER, transform.position.z), transform.rotation);
		PlayDieSound(attackType);
	}
	
	public override void OnHit (int hp, int curHp, int damage) {
		_healthCanvas.Hit(hp, curHp, damage, false);
	}

	public override void OnFire (int rotation, int turretRotation, int fireIdx, Vector hitPos) {
		// For example, a rotation of 50 gives a half-filled circle.
		this._coinImage.fillAmount = Convert.ToSingle(rotation) / 100f;
		if(rotation == 100) {
			_player.IncreaseCoin(this._deployCoin);
			_alpha = 100;
			_plusOnePos.y = 0f;
			_plusOneTr.localPosition = _plusOnePos;
		}
		
		if(_alpha > 0) {
			// At _alpha 100 the image is fully opaque. Over 25 calls it rises 0.05 each time,
			// about 1.25 local units in all.
			_plusOneImage.color = Color.Lerp(_transparentColor, _orgColor, Convert.ToSingle(_alpha) / 100f);
			_alpha -= 4;
			_plusOnePos.y += 0.05f;
			_plusOneTr.localPosition = _plusOnePos;
		}
	}
	
	public override void OnShow() {
		base.OnShow();
		_coinCanvasTr.position = _coinCanvasPos;
	}
	
	public override void OnHide() {
		base.OnHide();
		_coinCanvasTr.position = HIDE_POS;
	}
	
	public override void SetTemp() {
		_coinCanvasTr.gameObject.SetActive(false);
		base.SetTemp();
	}
}
