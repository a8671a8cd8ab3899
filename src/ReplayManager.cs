/*
 * Records a match to numbered input and frame logs, and in replay mode loads a chosen input log
 * back into match settings and queued unit deployments. Init chooses the mode from
 * MatchInfo._gameMode and must run before any Log call; in a live match the replay number is the
 * current Unix time in seconds. During play, LogInputStart writes two header lines, LogInput
 * writes one line per deployment, LogFrame writes a unit snapshot each frame and LogInputEnd
 * writes a timestamp and winner line. Close then keeps only the newest REPLAY_SIZE recordings, and
 * GetReplaySummaryList parses the same input files for a replay list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using d2;
using game;
using UnityEngine;

// replay.logは無視
public static class ReplayManager
{
    /// <summary>
    /// VERSION_STRING plus REPLAY_VERSION forms the first line, e.g. "Version14"; CheckVersion
    /// rejects files with any other number, both when loading and when listing.
    /// </summary>
    private const string VERSION_STRING = "Version";
    private const int REPLAY_VERSION = 14;
    /// <summary>
    /// Number of recordings Close keeps; older input/frame pairs are deleted.
    /// </summary>
    private const int REPLAY_SIZE = 5;

    private static MyLogger _inputLogger;
    private static MyLogger _frameLogger;
    /// <summary>
    /// Number chosen in Init for a live recording; it names both files, e.g. input1234567890.log
    /// and frame1234567890.log.
    /// </summary>
    private static int _replayNo;
    /// <summary>
    /// First 14 characters of the loaded file's last line; LogInputEnd writes it back during a
    /// replay.
    /// </summary>
    private static string _recordedTime;

	public static bool Init()
	{
        if (MatchInfo._gameMode == GAME_MODE.REPLAY)
        {
            int replayNo = 0;
            // A ReplayNo of 0 means no recording was picked, so the newest one is played (the
            // largest number, last in the ascending list); with none on disk Init fails.
            if (MemoryStorage.ReplayNo == 0)
            {
                //inputlogを開き、マッチング情報を読み取る
                List<int> replayList = ReplayManager.GetReplayList();
                if (replayList.Count > 0)
                {
                    replayNo = replayList[replayList.Count - 1];
                }
                else
                {
                    return false;
                }
            }
            else
            {
                replayNo = MemoryStorage.ReplayNo;
                // Cleared after use, so a later Init without a new choice falls back to the newest
                // recording.
                MemoryStorage.ReplayNo = 0;
            }

            // Loading must succeed before the loggers are created; on failure Init returns false
            // without assigning them.
            if (!LoadInputLog(MyLoggerUtil.GetFullPath("input" + replayNo + ".log")))
            {
                return false;
            }

            //replay時はloggerにログを書かない
            _inputLogger = new ReplayLogger("replay_input.log", "input" + replayNo + ".log");
            _frameLogger = new ReplayLogger("replay_frame.log", "frame" + replayNo + ".log");
        }
        else
        {
            // Unix time in seconds, which is 10 digits for current clocks and so passes the
            // 10-character filter in GetReplayList and GetReplaySummaryList.
            _replayNo = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            _inputLogger = new EveryTimeLogger("input" + _replayNo + ".log");
            _frameLogger = new EveryTimeLogger("frame" + _replayNo + ".log");
        }

        return true;
	}

    // 閉じる
	public static void Close()
	{
        // Assumes Init created both loggers.
        _inputLogger.Close();
        _frameLogger.Close();

        // replayでない場合、リプレイ用のファイルをREPLAY_SIZE個残して削除する
        if (MatchInfo._gameMode != GAME_MODE.REPLAY)
        {
            List<int> replayList = ReplayManager.GetReplayList();
            // GetReplayList is ascending, so the first removeCount entries are the oldest; e.g. 8
            // recordings with REPLAY_SIZE 5 delete the 3 lowest numbers, and the just-finished
            // recording, having the largest number, is kept.
            int removeCount = replayList.Count - REPLAY_SIZE;
            if (removeCount > 0)
            {
                for (int i = 0; i < removeCount; i++)
                {
                    int replayNo = replayList[i];
                    RemoveFile("input", replayNo);
                    RemoveFile("frame", replayNo);
                }
            }
        }
	}

    public static void Destroy()
    {
        // After Destroy, every Log and Close call needs a new Init first.
        _inputLogger = null;
        _frameLogger = null;
    }

	// replayが正しいかを返す
    public static string CheckDeterministic()
	{
		// The casts hold only in replay mode, where Init creates ReplayLogger instances; in a live
		// match they throw InvalidCastException.
		bool inputDeterministic = ((ReplayLogger)_inputLogger).Deterministic;
		bool frameDeterministic = ((ReplayLogger)_frameLogger).Deterministic;

	    // The result names the log that diverged: input true and frame false gives "frame false".
	    return inputDeterministic && frameDeterministic ? "all true" :
	        (inputDeterministic && !frameDeterministic) ? "frame false" :
	        (!inputDeterministic && frameDeterministic) ? "input false" : "all false";
	}

	public static void LogInputStart()
	{
        string upPlayerStr = MakeStartLine(game.SIDE.UP);
        string downPlayerStr = MakeStartLine(game.SIDE.DOWN);

        _inputLogger.Write(VERSION_STRING + Convert.ToString(REPLAY_VERSION));
        // Split on '/', fields (int)SIDE.UP and (int)SIDE.DOWN hold the MakeStartLine strings
        // (RestoreStartLine indexes by the side value) and field 2 holds the match id.
        _inputLogger.Write("{0}/{1}/{2}", upPlayerStr, downPlayerStr, MatchInfo._matchid);
	}

	public static void LogInput(NewUnit nu)
	{
		// The recorded line has the shape "frame deployFrame/uid/side/level/x,y". LoadInputLog splits
		// it on space, slash and comma, expects at least 7 fields, and enqueues at deployFrame.
		_inputLogger.Write("{0} {1}/{2}/{3}/{4}/{5},{6}", GameLogic.Frame, nu.frame, nu.uid, nu.side, nu.level, nu.pos._x, nu.pos._y);
	}

	public static void LogInputEnd(game.SIDE winSide)
	{
		// The last line is a 14-digit timestamp followed by a single winner digit.
		// GetReplaySummaryList reads it back from a fixed distance from the end of the file.
		// A replay writes the recording's time, so that only the winner can differ from it.
		string time = (MatchInfo._gameMode == GAME_MODE.REPLAY) ? _recordedTime : System.DateTime.Now.ToString("yyyyMMddHHmmss");
		_inputLogger.Write("{0}{1}", time, (int)winSide);
	}

	public static void LogFrame()
	{
		// One "Frame N" line, then one line per physics unit with id, uid, state and x,y; in a
		// replay these go to the ReplayLogger whose Deterministic flag CheckDeterministic reads.
		_frameLogger.Write("Frame {0}", GameLogic.Frame);

		for (int i = 0; i < d2.Physics._units.Count; i++)
		{
			BaseUnit unit = (BaseUnit)d2.Physics._units[i];
			_frameLogger.Write("{0} {1} {2} {3},{4}", unit.Id, unit.Uid, unit.State, unit._pos._x, unit._pos._y);
		}
	}

	/// <summary>入力ログファイルを読み込み、リプレイを行うために試合情報とイベントを擬似的に作成して投げておく</summary>
    /// <param name="inputLogFilename">パス付きのファイル名</param>
    private static bool LoadInputLog(string inputLogFilename)
	{
        if (!File.Exists(inputLogFilename))
        {
            Debug.LogError("file not exists:" + inputLogFilename);
            return false;
        }

        // The whole file is read at once; the two header lines must be present.
        string[] lines = File.ReadAllLines(inputLogFilename);
	    const int HEADER_LINE_COUNT = 2;
        if (lines.Length < HEADER_LINE_COUNT)
        {
            Debug.LogError("invalid line counts:" + lines.Length);
            return false;
        }

        string lastLine = lines[lines.Length - 1];
        // Up to 14 characters are taken, so a shorter last line is kept whole instead of throwing.
        _recordedTime = lastLine.Substring(0, System.Math.Min(14, lastLine.Length));

        // first line
	    string versionString = lines[0];
        if (!CheckVersion(versionString))
        {
            return false;
        }

        // second line
        string[] playerStrList = lines[1].Split('/');
        RestoreStartLine(game.SIDE.UP, playerStrList);
        RestoreStartLine(game.SIDE.DOWN, playerStrList);
        int matchid = Convert.ToInt32(playerStrList[2]);
        // The local side is the one whose recorded dbid equals MemoryStorage.DbId; if neither
        // matches, DOWN is used.
        MatchInfo.Setting(GAME_MODE.REPLAY, MatchInfo.Info(game.SIDE.UP)._dbid == MemoryStorage.DbId ? game.SIDE.UP : game.SIDE.DOWN, matchid);

        // Data lines start after the header; the final timestamp line splits into one field and is
        // skipped by the 7-field check, as is a blank line.
        for (int i = HEADER_LINE_COUNT; i < lines.Length; i++)
        {
            string[] s = lines[i].Split(new char[] { ' ', '/', ',' });
            if (s.Length < 7)
            {
                continue;
            }

            // s[0], the frame the line was recorded on, is unused; each unit is queued at its
            // deploy frame s[1], and Enum.Parse accepts the enum names LogInput writes.
            int deployFrame = Convert.ToInt32(s[1]);
            UID uid = (UID) Enum.Parse(typeof (UID), s[2]);
            SIDE side = (SIDE)Enum.Parse(typeof(SIDE), s[3]);
            int level = Convert.ToInt32(s[4]);
            Vector pos = new Vector(Convert.ToInt32(s[5]), Convert.ToInt32(s[6]));
            GameManager.Instance.EnqueueUnit(deployFrame, uid, side, level, pos);
        }

        return true;
	}

    public static List<ReplaySummary> GetReplaySummaryList()
    {
        List<ReplaySummary> summaryList = new List<ReplaySummary>();

        // Uses the same filename filter as GetReplayList; each accepted file becomes one
        // ReplaySummary, and the list is sorted by ReplaySummary.Compare.
        string[] fileList = Directory.GetFiles(MyLoggerUtil.GetLogDir());
        const string inputString = "input";
        const string extension = ".log";
        foreach (string fname in fileList)
        {
            int idx = fname.IndexOf(inputString);
            int extensionIdx = fname.IndexOf(extension);
            if (fname.IndexOf("replay_input") != -1 || idx == -1 || extensionIdx == -1)
            {
                continue;
            }

            idx += inputString.Length;
            // Exactly 10 characters must sit between "input" and ".log"; e.g. input1234567890.log
            // gives replayNo 1234567890.
            if (extensionIdx - idx != 10)
            {
                continue;
            }

            int replayNo = Convert.ToInt32(fname.Substring(idx, extensionIdx - idx));
            ReplaySummary replaySummary = new ReplaySummary();
            replaySummary.replayNo = replayNo;

            // The first pass reads only the version and player lines; a file that fails
            // CheckVersion is skipped.
            StreamReader sr = new StreamReader(fname);
            string verLine = sr.ReadLine();
            if (!CheckVersion(verLine))
            {
                sr.Close();
                continue;
            }

            string userLine = sr.ReadLine();
            sr.Close();

            string dateString = string.Empty;
            DateTime dt = DateTime.Now;
            int winSide = 2;

            // The second pass reads the 15 bytes before the file's final byte, i.e. the 14-digit
            // timestamp and winner digit; a file of 15 bytes or fewer keeps dt as now and winSide
            // as 2.
            using (var reader = new BinaryReader(File.Open(fname, FileMode.Open)))
            {
                int pos = (int)reader.BaseStream.Length;
                if (pos > 15)
                {
                    long lastPos = -16;
                    reader.BaseStream.Seek(lastPos, SeekOrigin.End);
                    Byte[] bytes = reader.ReadBytes(15);
                    dateString = System.Text.Encoding.UTF8.GetString(bytes);
                    // A tail that fails to parse is logged; dt and winSide keep whatever was set
                    // before the exception.
                    try
                    {
                        dt = DateTime.ParseExact(dateString.Substring(0, 14), "yyyyMMddHHmmss", null);
                        winSide = Convert.ToInt32(dateString.Substring(14, 1));
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex.Message);
                    }
                }
            }
            

            // ユーザ情報
            string[] userList = userLine.Split('/');
            // Fields follow MakeStartLine's order, with card pairs starting at index 5; i is the
            // side's index.
            for (int i = 0; i < 2; i++)
            {
                // dbid,name,level,elo,nation,card1,level1,card2,level2,...
                string[] parameter = userList[i].Split(',');

                replaySummary.sides[i].side = (game.SIDE)i;
                replaySummary.sides[i].dbid = Convert.ToInt64(parameter[0]);
                replaySummary.sides[i].name = parameter[1];
                replaySummary.sides[i].level = Convert.ToInt32(parameter[2]);
                replaySummary.sides[i].elo = Convert.ToInt32(parameter[3]);
                replaySummary.sides[i].nation = (game.NATION)Convert.ToInt32(parameter[4]);
                for (int j = 5; j < parameter.Length; j += 2)
                {
                    replaySummary.sides[i].cards.Add(new Deck.Card(Convert.ToInt32(parameter[j]), Convert.ToInt32(parameter[j + 1])));
                }
            }

            // winSide indexes sides directly, so any value other than SIDE.NONE marks that entry
            // as the winner.
            if (winSide != (int) game.SIDE.NONE)
            {
                replaySummary.sides[winSide].win = true;
            }

            replaySummary.dateTime = dt;

            replaySummary.MakeMeLeft();
            summaryList.Add(replaySummary);
        }

        summaryList.Sort(ReplaySummary.Compare);
        return summaryList;
    }

    /// <summary>
    /// "Version14" yields "14", which matches REPLAY_VERSION; null, a missing prefix or an empty
    /// number logs a warning and returns false, and a non-numeric suffix makes Convert.ToInt32
    /// throw.
    /// </summary>
    private static bool CheckVersion(string strVer)
    {
        if (strVer == null || !strVer.StartsWith(VERSION_STRING))
        {
            Debug.LogWarning("invalid version string");
            return false;
        }

        string strRplVer = strVer.Substring(VERSION_STRING.Length, strVer.Length - VERSION_STRING.Length);
        if (strRplVer.Length == 0)
        {
            Debug.LogWarning("invalid version string");
            return false;
        }

        if (Convert.ToInt32(strRplVer) != REPLAY_VERSION)
        {
            Debug.LogWarning("invalid version");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns replay numbers in ascending order, oldest first since they are Unix seconds; Init
    /// takes the last and Close deletes from the front.
    /// </summary>
    private static List<int> GetReplayList()
    {
        List<int> ret = new List<int>();

        // input*.logを集め、ソートして返す(frame*.logも存在するはずなので見る必要はない)
        string[] fileList = Directory.GetFiles(MyLoggerUtil.GetLogDir());
        const string inputString = "input";
        const string extension = ".log";
        foreach (string fname in fileList)
        {
            int idx = fname.IndexOf(inputString);
            int extensionIdx = fname.IndexOf(extension);
            if (fname.IndexOf("replay_input") != -1 || idx == -1 || extensionIdx == -1)
            {
                continue;
            }

            idx += inputString.Length;
            if (extensionIdx - idx != 10)
            {
                continue;
            }

            int replayNo = Convert.ToInt32(fname.Substring(idx, extensionIdx - idx));
            ret.Add(replayNo);
        }

        ret.Sort();

        return ret;
    }

    /// <summary>
    /// A failed delete is logged and swallowed, so Close goes on with the remaining files.
    /// </summary>
    private static void RemoveFile(string type, int replayNo)
    {
        string removeFileName = type + replayNo + ".log";
        try
        {
            File.Delete(MyLoggerUtil.GetFullPath(removeFileName));
        }
        catch (Exception ex)
        {
            Debug.LogError("File.Delete failed:" + removeFileName + ":" + ex);
        }
    }

    /// <summary>
    /// Produces "dbid,name,level,elo,nation" followed by one uid,level pair per deck entry, with
    /// enums written as ints; RestoreStartLine and GetReplaySummaryList parse this exact order.
    /// </summary>
    private static string MakeStartLine(SIDE side)
    {
        PlayerInfo info = MatchInfo.Info(side);

        string playerStr = Convert.ToString(info._dbid) + "," +
                           info._name + "," +
                           Convert.ToString(info._userLevel) + "," +
                           Convert.ToString(info._elo) + "," +
                           Convert.ToString((int) info._nation);

        foreach (Props props in info._deck)
        {
            playerStr += "," + Convert.ToString((int)props._uid) + "," + Convert.ToString(props._level);
        }
        

        return playerStr;
    }

    /// <summary>
    /// Inverse of MakeStartLine: overwrites the side's PlayerInfo and rebuilds its deck from pairs
    /// at indices 5, 7 and so on; CreatePropsMap runs after every card is added.
    /// </summary>
    private static void RestoreStartLine(SIDE side, string[] startLine)
    {
        string playerStr = startLine[(int) side];
        string[] playerStrList = playerStr.Split(',');
        MatchInfo.Info(side)._dbid = Convert.ToInt64(playerStrList[0]);
        MatchInfo.Info(side)._name = playerStrList[1];
        MatchInfo.Info(side)._userLevel = Convert.ToInt32(playerStrList[2]);
        MatchInfo.Info(side)._elo = Convert.ToInt32(playerStrList[3]);
        MatchInfo.Info(side)._nation = (NATION) Convert.ToInt32(playerStrList[4]);
        Deck deck = new Deck();
        for (int i = 5; i < playerStrList.Length; i += 2)
        {
            deck.Add((UID) Convert.ToInt32(playerStrList[i]), Convert.ToInt32(playerStrList[i + 1]));
        }
        deck.CreatePropsMap();
        MatchInfo.Info(side)._deck = deck;
    }
}
