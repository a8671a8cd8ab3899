/*
 * Each frame, shows the remaining subscription time or, when none is left, the countdown to the
 * next unit refresh. Once that countdown has passed, it sends one UnitRefreshReq, with a
 * FlagManager flag guarding against repeats.
 */
using UnityEngine;
using Zallelor;
using MiniCombatProtocol;

public class ShopRefreshTimer : MonoBehaviour
{
    public UILabel TimeLabel;

    void Update()
    {
        var remainTerm = MemoryStorage.GetSubscriptionTime();
        if (remainTerm.TotalSeconds > 0)
        {
            TimeLabel.text = string.Format(Localization.Get("SUBSCRIPTION_REMAIN_TIME"), remainTerm.Days, System.Math.Abs(remainTerm.Hours), System.Math.Abs(remainTerm.Minutes), System.Math.Abs(remainTerm.Seconds));
        }
        else
        {
            var remainTerm2 = MemoryStorage.GetRemainUnitRefreshTime();
            // Exactly zero still counts as time remaining and is displayed, and only a negative
            // value triggers the request.
            if (remainTerm2.TotalSeconds < 0)
            {
                // While an ack is pending, the label is left unchanged.
                if (FlagManager.IsWaitingUnitRefreshAck)
                    return;

                FlagManager.IsWaitingUnitRefreshAck = true;

                var req = new UnitRefreshReq();
                Singleton<PacketHandler>.Instance.Send(req);
            }
            else
            {
                TimeLabel.text = string.Format(Localization.Get("REFRESH_REMAIN_TIME"), remainTerm2.Days, System.Math.Abs(remainTerm2.Hours), System.Math.Abs(remainTerm2.Minutes), System.Math.Abs(remainTerm2.Seconds));
            }
        }
    }
}
