using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

/// <summary>
/// Named outlets for log text. A FILE_SYSTEM pipe appends to the file its name gives, a REMOTE
/// pipe posts each message to the log server ("/log" on ApplicationProxy.LogServerIp, once known),
/// a SCREEN pipe keeps the latest messages for showing on screen. Safe to use from any thread.
/// </summary>
public class DumpPipe
{
    public enum PipeType
    {
        FILE_SYSTEM,
        REMOTE,
        SCREEN,
    }

    private const int SCREEN_LINES = 20;
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    private Dictionary<string, PipeType> _pipes = new Dictionary<string, PipeType>();
    private List<string> _screenLines = new List<string>();
    private object _lock = new object();

    /// <summary>
    /// The latest messages sent to SCREEN pipes, oldest first.
    /// </summary>
    public string[] ScreenLines
    {
        get { lock (_lock) { return _screenLines.ToArray(); } }
    }

    public void ConnectToPipe(PipeType type, string name)
    {
        lock (_lock)
        {
            _pipes[name] = type;
        }
    }

    public void ClosePipe(string name)
    {
        lock (_lock)
        {
            _pipes.Remove(name);
        }
    }

    /// <summary>
    /// A message to a pipe that is not connected is dropped.
    /// </summary>
    public void Dump(string message, string name)
    {
        PipeType type;
        lock (_lock)
        {
            if (name == null || !_pipes.TryGetValue(name, out type))
                return;
            if (type == PipeType.FILE_SYSTEM)
            {
                // A log that cannot be written is given up; logging it would loop.
                try { File.AppendAllText(name, message); }
                catch (Exception) { }
                return;
            }
            if (type == PipeType.SCREEN)
            {
                _screenLines.Add(message);
                if (_screenLines.Count > SCREEN_LINES)
                    _screenLines.RemoveAt(0);
                return;
            }
        }
        PostRemote(message);
    }

    public void DumpBatch(string message, params string[] names)
    {
        foreach (string name in names)
            Dump(message, name);
    }

    void PostRemote(string message)
    {
        string server = (App.ProxyMgr != null && App.ProxyMgr.ApplicationProxy != null) ? App.ProxyMgr.ApplicationProxy.LogServerIp : null;
        if (string.IsNullOrEmpty(server))
            return;
        var form = new Dictionary<string, string>();
        form.Add("LogType", "ClientError");
        form.Add("Content", message);
        // Fire and forget; a failed post is not logged, as that would post again.
        client.PostAsync("http://" + server + "/log", new FormUrlEncodedContent(form)).ContinueWith(t => { var unused = t.Exception; });
    }
}
