/*
 * Exec is a coroutine that starts HTTP downloads through Start and polls them once per yield,
 * until every one has a body or one gives up. The only state shared with the background work is
 * each Job's received counter, written by Download with Interlocked.Add and read by Exec with
 * Interlocked.Read. The queues, the results array and all callbacks are touched only from Exec.
 * Start serves both first tries and retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Network
{
    /// <summary>
    /// Downloads every url of the config over HTTP, at most maxConcurrent at once, trying each up to
    /// retryTimes more times after a failure. Progress is reported per url as the bytes arrive. When
    /// all succeed, successCallback gets the bodies in url order and State is Done; when one url runs
    /// out of tries, the rest are cancelled, failCallback runs and State is Failed. The callbacks run
    /// on the thread that steps Exec.
    /// </summary>
    public class DownloadBunchTask : Task
    {
        /// <summary>
        /// One client serves every download of every instance; a request that hits the 60-second
        /// timeout counts as a failed try.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        private class Job
        {
            public int index;
            public int tries;
            public long received;
            /// <summary>
            /// -1 makes the first poll report, even a count of 0.
            /// </summary>
            public long reported = -1;
            public System.Threading.Tasks.Task<byte[]> download;
        }

        private DownloadConfig cfg;

        public DownloadBunchTask(DownloadConfig cfg)
        {
            this.cfg = cfg;
        }

        public override IEnumerator Exec()
        {
            State = global::TaskState.Running;
            int count = cfg.taskUrls.Count;
            var results = new byte[count][];
            var pending = new Queue<int>();
            for (int i = 0; i < count; ++i)
                pending.Enqueue(i);
            var running = new List<Job>();
            var cancel = new CancellationTokenSource();

            while (pending.Count > 0 || running.Count > 0)
            {
                // Math.Max keeps one download going even when maxConcurrent is 0 or negative.
                while (running.Count < Math.Max(1, cfg.maxConcurrent) && pending.Count > 0)
                    running.Add(Start(new Job { index = pending.Dequeue() }, cancel.Token));

                // Loops over a copy because jobs are removed and re-added inside the loop; a
                // retried job is next checked on a later pass.
                foreach (Job job in running.ToArray())
                {
                    long received = Interlocked.Read(ref job.received);
                    if (received != job.reported && cfg.progressCallback != null)
                    {
                        job.reported = received;
                        // Progress counts the current try only; a retry restarts it at 0, so
                        // reported values can drop.
                        cfg.progressCallback(cfg.taskUrls[job.index], (ulong)received);
                    }

                    if (!job.download.IsCompleted)
                        continue;
                    running.Remove(job);
                    if (job.download.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
                    {
                        results[job.index] = job.download.Result;
                        continue;
                    }
                    // tries counts the attempts so far, which gives retryTimes + 1 attempts in
                    // all. With retryTimes 2, the failures after tries 1 and 2 retry, and the
                    // third failure ends the task.
                    if (job.tries <= cfg.retryTimes)
                    {
                        running.Add(Start(job, cancel.Token));
                        continue;
                    }

                    Exception e = job.download.Exception != null ? job.download.Exception.GetBaseException() : null;
                    DebugLogger.LogError("DownloadBunchTask " + cfg.taskUrls[job.index] + " failed: " + (e != null ? e.Message : "cancelled"));
                    // Cancelling the shared token stops the other running downloads before the
                    // task ends.
                    cancel.Cancel();
                    State = global::TaskState.Failed;
                    if (cfg.failCallback != null)
                        cfg.failCallback(cfg);
                    yield break;
                }
                yield return null;
            }

            State = global::TaskState.Done;
            if (cfg.successCallback != null)
                cfg.successCallback(cfg, new List<byte[]>(results));
        }

        private Job Start(Job job, CancellationToken token)
        {
            job.tries++;
            Interlocked.Exchange(ref job.received, 0);
            job.download = Download(cfg.taskUrls[job.index], job, token);
            return job;
        }

        private static async System.Threading.Tasks.Task<byte[]> Download(string url, Job job, CancellationToken token)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body can be read and
            // counted in chunks; a non-success status throws and fails the try.
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                using (Stream body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var buffer = new MemoryStream())
                {
                    var chunk = new byte[16 * 1024];
                    int read;
                    while ((read = await body.ReadAsync(chunk, 0, chunk.Length, token).ConfigureAwait(false)) > 0)
                    {
                        buffer.Write(chunk, 0, read);
                        Interlocked.Add(ref job.received, read);
                    }
                    return buffer.ToArray();
                }
            }
        }
    }
}
