/*
 * Holds serialized references to the images, cooldown button, coin text and three info objects
 * that one deck entry's UI uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeckUI
{
	[SerializeField]
	public Image bg;
	[SerializeField]
	public Image img;
	[SerializeField]
	public Image commandPoint;
	[SerializeField]
	public CoolTimeButton cbtn;
	[SerializeField]
	public Text coin;
	
	[SerializeField]
	public GameObject humanInfo;
	[SerializeField]
	public GameObject houseInfo;
	[SerializeField]
	public GameObject skillInfo;
}
