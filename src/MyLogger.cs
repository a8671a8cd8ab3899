/*
 * Defines a line logger interface with several file-backed implementations under
 * Application.persistentDataPath. DummyLogger discards everything, EndTimeLogger buffers lines and
 * writes the file once at Close, and EveryTimeLogger writes and flushes each line as it arrives.
 * ReplayLogger and ReplayEveryTimeLogger also keep the lines and, at Close, compare them one by
 * one with another log file, storing the result in Deterministic. The expected order is:
 * construct, Write any number of times, then Close. Every implementation except DummyLogger sets
 * _closed in Close and drops any later Write.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using game;

internal interface MyLogger
{
    void Write(string s);
    void Write(string format, params object[] args);
    void Close();
}

static class MyLoggerUtil
{
	/// <summary>
	/// Joins with "/", so "a.log" becomes persistentDataPath + "/a.log".
	/// </summary>
	public static string GetFullPath(string filename)
	{
		return Application.persistentDataPath + "/" + filename;
	}

	public static string GetLogDir()
	{
		return Application.persistentDataPath;
	}
}

class DummyLogger : MyLogger
{
	public bool Deterministic;
	public void Write(string s)
	{
	}
	public void Write(string format, params object[] args)
	{
	}
	public void Close()
	{
	}
}

/// <summary>
/// 終了時に一括して書き込む
/// </summary>
class EndTimeLogger : MyLogger
{
	private string _filename;
	/// <summary>
	/// Formatted lines in write order; nothing reaches disk before Close.
	/// </summary>
	private List<string> _logs;
	private bool _closed;

	public EndTimeLogger(string filename)
	{
		_filename = MyLoggerUtil.GetFullPath(filename);
		_logs = new List<string>();
		_closed = false;
	}

	public void Write(string s)
	{
		if (_closed)
		{
			return;
		}
		_logs.Add(s);
	}

	public void Write(string format, params object[] args)
	{
		if (_closed)
		{
			return;
		}
		// Formatting happens now, so later changes to the objects in args do not alter the stored
		// line.
		_logs.Add(string.Format(format, args));
	}

	public void Close()
	{
		_closed = true;
		// CreateText overwrites any existing file, so lines logged before a crash that skips Close
		// are lost.
		StreamWriter writer = File.CreateText(_filename);
		for (int i = 0; i < _logs.Count; i++)
		{
			writer.WriteLine(_logs[i]);
		}
		writer.Flush();
		writer.Close();
	}
}

/// <summary>
/// 都度書き込む
/// </summary>
class EveryTimeLogger : MyLogger
{
	private string _filename;
	private StreamWriter _fs;
	private bool _closed;

	public EveryTimeLogger(string filename)
	{
		_filename = MyLoggerUtil.GetFullPath(filename);
		// The file is created, and any existing one truncated, as soon as the logger is
		// constructed.
		_fs = File.CreateText(_filename);
		_closed = false;
	}

	public void Write(string s)
	{
		if (_closed)
		{
			return;
		}
		_fs.WriteLine(s);
		// Flushing each line keeps the file complete up to the last Write even if Close is never
		// reached.
		_fs.Flush();
	}

	public void Write(string format, params object[] args)
	{
		if (_closed)
		{
			return;
		}
		_fs.WriteLine(format, args);
		_fs.Flush();
	}

	public void Close()
	{
		_closed = true;
		// The stream is disposed here, and the _closed check in Write keeps later calls from
		// touching it.
		_fs.Close();
	}
}

/// <summary>
/// 自分のとコンペアする
/// </summary>
class ReplayLogger : MyLogger
{
	private string _filename;
	private string _compareLogFilename;
	private List<string> _logs;
	private bool _closed;
	/// <summary>
	/// False until Close has run the comparison.
	/// </summary>
	public bool Deterministic;
	public ReplayLogger(string filename, string compareLogFilename)
	{
		_filename = MyLoggerUtil.GetFullPath(filename);
		_compareLogFilename = MyLoggerUtil.GetFullPath(compareLogFilename);
		_logs = new List<string>();
		_closed = false;
	}
	public void Write(string s)
	{
		if (_closed)
		{
			return;
		}
		_logs.Add(s);
	}
	public void Write(string format, params object[] args)
	{
		if (_closed)
		{
			return;
		}
		_logs.Add(string.Format(format, args));
	}
	public void Close()
	{
		_closed = true;
		StreamWriter writer = File.CreateText(_filename);
		for(int i = 0; i < _logs.Count; i++)
		{
			writer.WriteLine(_logs[i]);
		}
		writer.Flush();
		writer.Close();
		// 当たっていたら完全に再現できているので確認してみるとよいかも
		Deterministic = CheckDeterministic();
	}
	/// <summary>
	/// Compares the lines kept so far with the compare file and returns false on the first
	/// mismatch, logging it. For example, 10 kept lines against 9 file lines logs "line count not
	/// match:10/9". File.ReadAllLines throws if the compare file is missing.
	/// </summary>
	public bool CheckDeterministic()
	{
		// check
		string[] replayLog = File.ReadAllLines(_compareLogFilename);
		if (_logs.Count != replayLog.Length)
		{
			Debug.LogError("line count not match:" + _logs.Count + "/" + replayLog.Length);
			return false;
		}
		for (int line = 0; line < _logs.Count; line++)
		{
			// String != is an exact ordinal match, so differences in whitespace or case count.
			if (_logs[line] != replayLog[line])
			{
				Debug.LogError("line not match:[" + line + "]" + _logs[line] + "/" + replayLog[line]);
				return false;
			}
		}
		return true;
	}
}

class ReplayEveryTimeLogger : MyLogger
{
	private string _filename;
	private StreamWriter _fs;
	private string _compareLogFilename;
	private List<string> _logs;
	private bool _closed;
	public bool Deterministic;
	public ReplayEveryTimeLogger(string filename, string compareLogFilename)
	{
		_filename = MyLoggerUtil.GetFullPath(filename);
		_fs = File.CreateText(_filename);
		_compareLogFilename = MyLoggerUtil.GetFullPath(compareLogFilename);
		_logs = new List<string>();
		_closed = false;
	}
	public void Write(string s)
	{
		if (_closed)
		{
			return;
		}
		_logs.Add(s);
		// Each line is both kept for the comparison and streamed to the file.
		_fs.WriteLine(s);
		_fs.Flush();
	}
	public void Write(string format, params object[] args)
	{
		if (_closed)
		{
			return;
		}
		_logs.Add(string.Format(format, args));
		_fs.WriteLine(format, args);
		_fs.Flush();
	}
	public void Close()
	{
		_closed = true;
		_fs.Close();
		// Rewrites the streamed file from _logs, which hold the same lines in the same order.
		StreamWriter writer = File.CreateText(_filename);
		for(int i = 0; i < _logs.Count; i++)
		{
			writer.WriteLine(_logs[i]);
		}
		writer.Flush();
		writer.Close();
		// 当たっていたら完全に再現できているので確認してみるとよいかも
		Deterministic = CheckDeterministic();
	}
	public bool CheckDeterministic()
	{
		// check
		string[] replayLog = File.ReadAllLines(_compareLogFilename);
		if (_logs.Count != replayLog.Length)
		{
			Debug.LogError("line count not match:" + _logs.Count + "/" + replayLog.Length);
			return false;
		}
		for (int line = 0; line < _logs.Count; line++)
		{
			if (_logs[line] != replayLog[line])
			{
				Debug.LogError("line not match:[" + line + "]" + _logs[line] + "/" + replayLog[line]);
				return false;
			}
		}
		return true;
	}
}
