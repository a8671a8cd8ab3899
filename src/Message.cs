/*
 * Names the notification channels that posters and observers share. Each value equals its field
 * name, and AddObserver and PostNotification match on these strings, so a poster and its observer
 * must use the same field. The payload keys differ by message, so handlers must read the key their
 * poster writes.
 */
using UnityEngine;

public class Message
{
	/// <summary>
	/// Payload "index" (int): the deck index that DeckManager compares with its current index.
	/// </summary>
	public static string	Battle_Deck_Selected			= "Battle_Deck_Selected";
	/// <summary>
	/// Payload "key": the card's props key. Every enabled card checks it against its own key.
	/// </summary>
	public static string	Deck_Card_Selected				= "Deck_Card_Selected";
	public static string	Collection_Card_Use_Clicked		= "Collection_Card_Use_Clicked";
	/// <summary>
	/// Payload "propskey" and "props": the key and stat record of the card to view.
	/// </summary>
	public static string	Collection_Card_View_Clicked	= "Collection_Card_View_Clicked";
	public static string	Deck_Change_Canceled			= "Deck_Change_Canceled";
	public static string	Deck_ChangeCard_Selected		= "Deck_ChangeCard_Selected";





	public static string	Purchaser_Initialized			= "Purchaser_Initialized";
	public static string	Purchaser_Purchase_Completed	= "Purchaser_Purchase_Completed";

	public static string	Purchase_Gem_Button_Clicked		= "Purchase_Gem_Button_Clicked";
	public static string	Purchase_Coin_Button_Clicked	= "Purchase_Coin_Button_Clicked";
	public static string	Purchase_Chest_Button_Clicked	= "Purchase_Chest_Button_Clicked";
	public static string	Purchase_Card_Button_Clicked	= "Purchase_Card_Button_Clicked";
	public static string	Purchase_Card_Completed			= "Purchase_Card_Completed";


	/// <summary>
	/// Both completion messages carry an int "id", which cards compare with their uid.
	/// </summary>
	public static string	LevelUp_Card_Completed			= "LevelUp_Card_Completed";
	public static string	Reward_Card_Completed			= "Reward_Card_Completed";
	public static string	Card_Detail_Window_Close		= "Card_Detail_Window_Close";




	public static string	Slot_Chest_Button_Clicked		= "Slot_Chest_Button_Clicked";
	public static string	Slot_Chest_Unlocked				= "Slot_Chest_Unlocked";
	public static string	Slot_Chest_Get_Reward			= "Slot_Chest_Get_Reward";




	public static string	Change_Name_Button_Clicked		= "Change_Name_Button_Clicked";
	public static string	Option_Button_Clicked			= "Option_Button_Clicked";
	public static string	Escape_Clicked					= "Escape_Clicked";
	public static string	Name_Changed					= "Name_Changed";
	public static string	Name_Close						= "Name_Close";

	public static string	Popup_Close						= "Popup_Close";






	public static string	AdsManager_Ads_RequestFinished 	= "AdsManager_Ads_RequestFinished";
	public static string	AdsManager_Ads_WatchFinished	= "AdsManager_Ads_WatchFinished";
}
