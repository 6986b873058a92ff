/// <summary>
/// Base of the HTTP upload tasks; State moves Ready, Running (uploading), then Done or Failed.
/// </summary>
public abstract class HttpUploadTask : Task
{
    /// <summary>
    /// Upload states as the upload callers name them; the same values as TaskState.
    /// </summary>
    public static class UploadStatus
    {
        public const global::TaskState Uploading = global::TaskState.Running;
    }

    protected string url;

    protected HttpUploadTask(string url)
    {
        this.url = url;
    }
}
