/*
 * A Unity component that, from Awake on, writes every log entry except plain LogType.Log messages
 * to errorLog.log in the logger directory. Each entry is one UTF-8 line holding the type, the
 * stack trace and the condition.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class LogCollector : MonoBehaviour
{
    private string filename;
    // The threaded callback can run on several threads at once; one writer at a time.
    private static readonly object fileLock = new object();

    private void Awake()
    {
        this.filename = Path.Combine(MyLoggerUtil.GetLogDir(), "errorLog.log");
        // The threaded callback receives entries from any thread, not only the main thread.
        Application.logMessageReceivedThreaded += this.CaptureLogThread;
    }

    private void CaptureLogThread(string condition, string stacktrace, LogType type)
    {
        if (type == LogType.Log) return;//正常時は除外
        string outputText = string.Format("logType: {0}, stacktrace: {1}, condition: {2}\n", type.ToString(), stacktrace, condition);

        //NOTE このタイミングだとまだファイルが削除された状態のままになっているので、ファイルが無かったらTextを作る
        lock (fileLock)
        {
            // The existence check sits inside the lock, so two threads cannot both find no file
            // and both create it. When the file is missing the write creates it.
            if (!File.Exists(this.filename))
            {
                File.WriteAllText(this.filename, outputText, Encoding.UTF8);
            }
            else
            {
                File.AppendAllText(this.filename, outputText, Encoding.UTF8);
            }
        }
    }

    private void ClearLog()
    {
        File.Delete(this.filename);
    }
}
