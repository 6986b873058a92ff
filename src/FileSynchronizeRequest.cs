/*
 * Holds the state of one synchronization run: the remote descriptors to fetch, the total and
 * finished byte counts, the bytes of downloads still in flight keyed by URL, retry and cleanup
 * settings, and hooks keyed by sync stage and by error code. In-flight bytes are kept in a
 * dictionary plus a running sum, so progress can include partly downloaded files without re-adding
 * every entry on each query.
 */
using System.Collections.Generic;

public class FileSynchronizeRequest 
{
    public delegate void SyncErrorHook(object param);
    public delegate bool WorkflowHook();

    public bool isSuccess = false;

    public List<RemoteDescriptorInfo> remoteInfos = new List<RemoteDescriptorInfo>();
    
    public ulong TotalBytes { get; set; }
    public ulong CurrentFinishBytes { get; set; }

    private Dictionary<string, ulong> mLoadingTaskProgress = new Dictionary<string, ulong>();
    private ulong cachedLoadingBytes = 0;
  
    public ulong CurBytesWithLoading { get { return cachedLoadingBytes + CurrentFinishBytes; } }

    public void UpdateLoadingProgress(string url, ulong curSize)
    {
        ulong oldSize = 0;
        if (mLoadingTaskProgress.ContainsKey(url))
        {
            oldSize = mLoadingTaskProgress[url];
        }

        // The stored value replaces the old one, so a later RemoveLoading subtracts exactly what
        // this URL last contributed.
        mLoadingTaskProgress[url] = curSize;
        // Adds only the change: a URL reported at 300 and then at 500 raises the sum by 200.
        cachedLoadingBytes += (curSize - oldSize);
    }

    public void RemoveLoading(string url)
    {
        if(mLoadingTaskProgress.ContainsKey(url)) {
            cachedLoadingBytes -= mLoadingTaskProgress[url];
        }

        mLoadingTaskProgress.Remove(url);
    }

    /// <summary>
    /// Clears the descriptor list and all in-flight tracking, but leaves TotalBytes and
    /// CurrentFinishBytes as they are.
    /// </summary>
    public void Abolish() {
        remoteInfos.Clear();
        mLoadingTaskProgress.Clear();
		cachedLoadingBytes = 0;
    }

    public float GetProgress() 
    {
        // TotalBytes is unsigned, so this only catches zero; that counts as complete and avoids
        // dividing by zero.
        if (TotalBytes <= 0)
            return 1;

        // For example, 400 finished plus 100 in flight out of 1000 total gives 0.5.
        return (float)CurBytesWithLoading / (float)TotalBytes;
    }

    public Dictionary<FileMirror.SyncStage, WorkflowHook> workflowHooks = new Dictionary<FileMirror.SyncStage, WorkflowHook>();
    public Dictionary<FileMirrorDef.FileSyncErrorCode, SyncErrorHook> errorHooks = new Dictionary<FileMirrorDef.FileSyncErrorCode, SyncErrorHook>();

    public int downloadRetryTimes = 3;
    public bool clearRedundant = true;
}
