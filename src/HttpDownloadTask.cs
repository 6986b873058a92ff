/*
 * Abstract base for one HTTP download run as a Task, which stores the URL and an error string and
 * leaves progress, byte count, state, stopping, content retrieval and disposal to subclasses.
 */
using System;

public abstract class HttpDownloadTask : Task, IDisposable
{
    /// <summary>
    /// Error has the value 0, so an unassigned DownloadStatus, which is default(DownloadStatus),
    /// reads as Error and not NotStart.
    /// </summary>
    public enum DownloadStatus
    {
        Error = 0,
        NotStart = 1,
        Downloading = 2,
        Cancelled = 3,
        Done = 4
    }

    #region 属性
    protected string url = string.Empty;
    public virtual string Url
    {
        get { return url; }
    }

    public abstract float Progress { get; }

    protected string error = string.Empty;
    public virtual string Error
    {
        get { return error; }
    }

    public abstract UInt64 BytesDownloaded { get; }

    public abstract DownloadStatus State { get; }

    #endregion

    #region 构造函数
    /// <summary>
    /// Only the URL is set here; error stays an empty string until a subclass writes to it.
    /// </summary>
    public HttpDownloadTask(string url)
    {
        this.url = url;
    }

    #endregion

    #region 方法

    public abstract void Stop();

    public abstract byte[] GetContent();

    public abstract void Dispose();

    #endregion
}
