/*
 * Describes one batch download with its URLs, concurrency limit, retry count, and success, failure
 * and progress callbacks; HttpDownloader rejects it unless all three callbacks are set.
 */
using System;
using System.Collections.Generic;

namespace Network
{
    public class DownloadConfig
    {
        public delegate void OnDownloadSucceed(DownloadConfig cfg, List<byte[]> results);
        public delegate void OnDownloadFailed(DownloadConfig cfg);
        public delegate void OnDownloadProgress(string url, UInt64 curSize);

        public List<string> taskUrls = new List<string>();

        /// <summary>
        /// The defaults of 2 concurrent downloads and 3 retries both pass HttpDownloader.CheckCfg.
        /// </summary>
        public int maxConcurrent = 2;

        public int retryTimes = 3;

        public OnDownloadSucceed successCallback;

        public OnDownloadFailed failCallback;

        public OnDownloadProgress progressCallback;
    }
}
