/*
 * Drives one deploy button. Each fixed step, it counts the frames since the player last created
 * this slot's unit and shows that count as the image fill. The button is enabled only once the
 * cooldown has passed and the player holds at least the slot's coin cost. Pointer events are
 * forwarded to the Player with the slot index. Nothing happens until SetPlayer has found the
 * player, and Init sets the cost.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using game;

public class CoolTimeButton : MonoBehaviour {

	public int _index;
	
	private Image _img;
	private Button _btn;
	private int _coin;
	
	private Player _player;
	
	private GameObject _selectedObj;
	
	// Awake, so that the player's Init of the coin cost, made in its Start, is kept.
	void Awake () {
		this._img = this.gameObject.GetComponent<Image>();
		this._btn = this.gameObject.GetComponent<Button>();
		
		_coin = 0;

		// Optional "Selected" sibling under the same parent, toggled by Select and Deselect.
		Transform tr = this.gameObject.transform.parent.Find("Selected");
		if(tr != null) {
			_selectedObj = tr.gameObject;
		}
	}
	
	void FixedUpdate () {
		if(_player == null) {
			return;
		}
		
		int lapFrame = GameLogic.Frame - _player.LastCreateFrame(_index);
		
		if(lapFrame >= _player.CreateCoolFrame(_index)) {
			this._img.fillAmount = 1f;
			// The enabled flag is written only when it has to change. For example, with a cost of
			// 5 and 4 coins, the button stays disabled.
			if( (_coin <= _player.Coin) && (!this._btn.enabled) ) {
				this._btn.enabled = true;
			}
			else if( (_coin > _player.Coin) && this._btn.enabled ) {
				this._btn.enabled = false;
			}
		}
		else {
			// For example, 30 of 60 cooldown frames gives a fill of 0.5.
			this._img.fillAmount = Convert.ToSingle(lapFrame) / _player.CreateCoolFrame(_index);
			if(this._btn.enabled) {
				this._btn.enabled = false;
			}
		}
	}
	
	public void OnButtonDown() {
		_player.OnButtonDown(_index);
	}
	
	public void OnButtonDrag() {
		_player.OnButtonDrag(_index);
	}
	
	public void OnButtonUp() {
		_player.OnButtonUp(_index);
	}
	
	public void OnButtonClick() {
		_player.OnButtonClick(_index);
	}
	
	public void SetPlayer(SIDE side) {
		string player = ( side == SIDE.UP ? "Up" : "Down" );
		this._player = GameObject.Find("/Player" + player).GetComponent<Player>();
	}
	
	public void Init(int coin) {
		this._coin = coin;
	}
	
	/// <summary>
	/// Disables the button at once; the next FixedUpdate decides again from the frame count and the
	/// coins.
	/// </summary>
	public void ResetCoolFrame() {
		if(this._btn.enabled) {
			this._btn.enabled = false;
		}
	}
	
	public void Select() {
		_selectedObj.SetActive(true);
	}
	
	public void Deselect() {
		_selectedObj.SetActive(false);
	}
}
