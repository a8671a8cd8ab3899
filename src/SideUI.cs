/*
 * Holds one player's replay HUD references: coin, unit and building counts, and one DeckUI per
 * deck slot. Init finds them under "/UICanvasReplay/" by the screen panel name uiSide, while
 * userSide goes to each CoolTimeButton, so the two differ when ReplayUI swaps sides.
 */
using System;
using game;

using UnityEngine;
using UnityEngine.UI;

internal class SideUI
{
	public Text _coinText;
	public Text _unitPopulationText;
	public Text _buildingPopulationText;
	public DeckUI[] _deckUIs = new DeckUI[VIEW_CONSTANT.DECK_COUNT];

    public void Init(SIDE userSide, string uiSide)
    {
        //Canvasの初期化処理
		_coinText = GameObject.Find("/UICanvasReplay/" + uiSide + "Player/Coin/Number").GetComponent<Text>();
		_unitPopulationText = GameObject.Find("/UICanvasReplay/" + uiSide + "Player/Unit/Number").GetComponent<Text>();
		_buildingPopulationText = GameObject.Find("/UICanvasReplay/" + uiSide + "Player/Building/Number").GetComponent<Text>();
        for (int i = 0; i < VIEW_CONSTANT.DECK_COUNT; ++i)
        {
            // Slot objects are numbered from 1: with uiSide "Down", i 0 looks up
            // "/UICanvasReplay/DownDeck/DeckReplay1".
            string iStr = Convert.ToString(i + 1);
            string head = "/UICanvasReplay/" + uiSide + "Deck/DeckReplay" + iStr;
            DeckUI deckUI = new DeckUI();
            deckUI.bg = GameObject.Find(head + "/Grayscale").GetComponent<Image>();
            deckUI.img = GameObject.Find(head + "/Unit").GetComponent<Image>();
            deckUI.commandPoint = GameObject.Find(head + "/CoinIcon").GetComponent<Image>();
            // The Unit object supplies both the Image and the CoolTimeButton.
            deckUI.cbtn = GameObject.Find(head + "/Unit").GetComponent<CoolTimeButton>();
            deckUI.cbtn.SetPlayer(userSide);
            deckUI.coin = GameObject.Find(head + "/CoinIcon/Number").GetComponent<Text>();
            _deckUIs[i] = deckUI;
        }
    }
}
