/*
 * Shows one replay card from a Deck.Card id and level. UpdateUI fetches the stats for that uid and
 * level, sets the image from the props name and fills the label with localized text.
 */
using UnityEngine;




//
// 카드 UI에 연결된 스크립트
//
public class ReplayCard : MonoBehaviour
{
	public UISprite		_cardImage;
	public UISprite		_spriteGrade;
	public UILabel		_labelLevel;

	[SerializeField] Deck.Card		_cardData;


	void	Start ()		{}
	void	Update ()		{}





	public	void	SetCardData(Deck.Card cardData)
	{
		_cardData	= cardData;

		UpdateUI ();
	}

	public	void	UpdateUI()
	{
		game.Props props	= game.Stat.Get((game.UID)(_cardData.id), _cardData.level);

		_cardImage	.spriteName = props.Name;
		_labelLevel	.gameObject.SetActive (true);
		// The level label shows the localized "UNIT_" plus name text, not the level.
		_labelLevel	.text		= Localization.Get ("UNIT_" + props.Name);
	}
}
