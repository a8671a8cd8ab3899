using game;
using d2;
using System.IO;
using System;

// ログを残すだけのロガー
public class ReplayLogger : MyLogger
{
	/// <summary>
	/// Reads the recorded log line by line so each new Write can be matched against the line at the
	/// same position.
	/// </summary>
	private StreamReader _sr;
	public bool Deterministic { get { return !HaveDiff; } }

	public ReplayLogger(string logname, string tmpLogname) : base(tmpLogname)
	{
		Logname = logname;

        _sr = File.OpenText(MyLoggerUtil.GetFullPath(Logname));
	}

	public override void Close()
	{
        if (_sr != null)
        {
            _sr.Close();
        }

	    base.Close();
    }

	/// <summary>
	/// Hides rather than overrides the base Write, so the comparison only runs when the call is
	/// made through a ReplayLogger reference.
	/// </summary>
	public new void Write(string format, params object[] args)
	{
		base.Write(format, args);

		string actualFormat = GetEvviliaFormat();
		if (format != actualFormat)
		{
            DiffWrite("invalid format[" + format + "][" + actualFormat + "]");
		}
	}

	/// <summary>
	/// Turns a recorded line into a format pattern by keeping the first space-separated token and
	/// replacing each later token with a numbered placeholder, e.g. "Frame 120" becomes "Frame
	/// {0}". When the recording has no more lines, it returns a fixed text that is never equal to a
	/// real format.
	/// </summary>
	private string GetEvviliaFormat()
	{
	    if (_sr.EndOfStream)
	    {
            return "NULL STRING";
	    }
        
        string readLine = _sr.ReadLine();
        string[] ss = readLine.Split(' ');
        string format = ss[0];
        for (int i = 1; i < ss.Length; i++)
        {
            format += " {" + System.Convert.ToString(i - 1) + "}";
        }

        return format;
	}
}
