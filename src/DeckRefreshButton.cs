/*
 * When the player has at least UnitRefreshGold gold, sends a gold-paid unit refresh request.
 * Otherwise it shows a localized insufficient-gold toast and sends nothing.
 */
using UnityEngine;

public class DeckRefreshButton : MonoBehaviour
{


	public	void	OnButtonClicked()
	{
		if (MemoryStorage.Gold < MiniCombatServer.CommonData.ConstValues.UnitRefreshGold)
		{
			SceneSingleton<LobbyHandler>.Instance.ShowToastMessage (Localization.Get ("INSUFFICIENT_GOLD"), 2f);
		}
		else
		{
			MiniCombatProtocol.UnitRefreshByGoldReq	req = new MiniCombatProtocol.UnitRefreshByGoldReq ();

			Singleton<Zallelor.PacketHandler>.Instance.Send (req);
		}
	}
}
