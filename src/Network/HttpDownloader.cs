/*
 * Checks a DownloadConfig and, if it passes, wraps it in a DownloadBunchTask run by App.TaskMgr; a
 * failing config returns without calling any callback.
 */
namespace Network
{
    public class HttpDownloader
    {
        public void Download(DownloadConfig cfg)
        {
            if (!CheckCfg(cfg))
            {
                return;
            }

            App.TaskMgr.Exec(new DownloadBunchTask(cfg));
        }

        public bool CheckCfg(DownloadConfig cfg)
        {
            // A null cfg throws NullReferenceException here. An empty URL list or a missing
            // callback fails; retryTimes 0 passes, but maxConcurrent must be at least 1.
            return (cfg.taskUrls.Count > 0 &&
                        cfg.retryTimes >= 0 &&
                            cfg.maxConcurrent > 0 &&
                                cfg.successCallback != null &&
                                    cfg.failCallback != null &&
                                        null != cfg.progressCallback);
        }
    }
}
