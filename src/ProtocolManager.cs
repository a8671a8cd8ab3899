/*
 * Converts between game data and pvp messages for the start, in-game sync and end exchanges. Each
 * Create method fills a request, packs it through a BinaryWriter into a MemoryStream and returns
 * the bytes. Each Parse method unpacks a response from bytes and copies its fields into return
 * values, out parameters, or, for game sync, a shared pending list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using pvp;
using d2;
using game;

public static class ProtocolManager
{
    public static byte[] CreateStartReq(int matchid, long DbId) {
        StartReq startReq = new StartReq();
        startReq.matchid = matchid;
        // The database id is sent as its decimal string.
        startReq.userid = Convert.ToString(DbId);

        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        startReq.Pack(bw);

        bw.Flush();
        ms.Flush();
        // ToArray comes after Flush so any bytes still buffered in the writer are included.
        byte[] payload = ms.ToArray();

        // Setting the locals to null only drops references; it does not close the streams.
        startReq = null;
        bw = null;
        ms = null;

        return payload;
    }

    public static bool ParseStartRes(byte[] payload) {
        MemoryStream ms = new MemoryStream(payload);
        BinaryReader br = new BinaryReader(ms);

        StartRes startRes = new StartRes();
        startRes.Unpack(br);
        bool result = startRes.result;

        startRes = null;
        br = null;
        ms = null;

        return result;
    }

    /// <summary>
    /// newUnits and deadUnits must not be null; each new unit becomes one pvp.Unit.
    /// </summary>
    public static byte[] CreateGameReq(int matchid, int syncFrame, List<NewUnit> newUnits, List<int> deadUnits, sbyte emoticon) {
        GameReq gameReq = new GameReq();
        for (int i=0; i<newUnits.Count; i++) {
            NewUnit unit = newUnits[i];

            pvp.Unit newbie = new pvp.Unit();
            newbie.frame = unit.frame;
            newbie.side = (int)unit.side;
            newbie.uid = (int)unit.uid;
            newbie.level = unit.level;
            // Logic Vector _y travels as z; ParseGameRes maps z back to _y.
            newbie.pos.x = unit.pos._x;
            newbie.pos.z = unit.pos._y;
            newbie.tempObjId = unit.tempObjId;

            gameReq.newbie.Add(newbie);
        }
        for (int i=0; i<deadUnits.Count; i++) {
            gameReq.dead.Add(deadUnits[i]);
        }

        gameReq.matchid = matchid;
        gameReq.syncframe = syncFrame;
        // -1 means no emoticon, and the field keeps its default.
        if (emoticon != -1) gameReq.emoticon = emoticon;

        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        gameReq.Pack(bw);

        bw.Flush();
        ms.Flush();
        byte[] payload = ms.ToArray();

        gameReq = null;
        bw = null;
        ms = null;

        return payload;
    }

    public static bool ParseGameRes(byte[] payload, List<NewUnit> pendingResUnits, object pendingResLock,
        out int syncFrame, out bool online, out sbyte emoticon1, out sbyte emoticon2) {

        MemoryStream ms = new MemoryStream(payload);
        BinaryReader br = new BinaryReader(ms);

        GameRes gameRes = new GameRes();
        gameRes.Unpack(br);
        bool result = gameRes.result;

        br = null;
        ms = null;

        // On failure the outs get sentinels (-1, online true) and nothing is added to
        // pendingResUnits.
        if (!gameRes.result) {
            syncFrame = -1;
            online = true;
            emoticon1 = -1;
            emoticon2 = -1;
            return false;
        }

        syncFrame = gameRes.syncframe;
        // Units are added under pendingResLock, so code that locks the same object sees each
        // response's units as one batch.
        lock (pendingResLock) {
            for (int i=0; i<gameRes.newbie.Count; i++) {
                pvp.Unit newbie = gameRes.newbie[i];
                // Wire ints are cast back to game.UID and game.SIDE without range checks.
                pendingResUnits.Add(new NewUnit(newbie.frame, (game.UID)newbie.uid, (game.SIDE)newbie.side, newbie.level, new Vector(newbie.pos.x, newbie.pos.z), newbie.tempObjId));
            }
        }
        online = gameRes.online;
        emoticon1 = gameRes.emoticon1;
        emoticon2 = gameRes.emoticon2;
        gameRes = null;

        return result;
    }

    public static byte[] CreateEndReq(int matchid, int upscore, int downscore) {
        EndReq endReq = new EndReq();
        endReq.matchid = matchid;
        endReq.upscore = upscore;
        endReq.downscore = downscore;

        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        endReq.Pack(bw);

        bw.Flush();
        ms.Flush();
        byte[] payload = ms.ToArray();

        endReq = null;
        bw = null;
        ms = null;

        return payload;
    }

    /// <summary>
    /// Every out value is copied whether or not result is true, so reward must be present after
    /// unpacking.
    /// </summary>
    public static bool ParseEndRes(byte[] payload, out int upscore, out int downscore, out int elo, out int winpoint, out int gold, out int crate) {
        MemoryStream ms = new MemoryStream(payload);
        BinaryReader br = new BinaryReader(ms);

        EndRes endRes = new EndRes();
        endRes.Unpack(br);
        bool result = endRes.result;
        upscore = endRes.upscore;
        downscore = endRes.downscore;
        elo = endRes.reward.elo;
        winpoint = endRes.reward.winpoint;
        gold = endRes.reward.gold;
        crate = endRes.reward.crate;
        endRes = null;
        br = null;
        ms = null;

        return result;
    }
}
