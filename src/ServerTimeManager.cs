/*
 * Keeps a running server UTC clock: after a value is first assigned, each frame advances it by
 * Time.deltaTime.
 */
using System;
using UnityEngine;

public class ServerTimeManager : Singleton<ServerTimeManager>
{
    private DateTime serverTime;
    public DateTime ServerUtcTime
    {
        get { return serverTime; }
        set
        {
            serverTime = value;
            IsSetServerTime = true;
        }
    }

    private bool IsSetServerTime;

    void Update()
    {
        if( IsSetServerTime)
        {
            serverTime = serverTime.AddSeconds(Time.deltaTime);
        }
    }
}
