using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;

/// <summary>
/// Posts the fields as an url-encoded form. On a 2xx answer the callback gets the body bytes and
/// State becomes Done; on any error or other status State becomes Failed and the callback does not
/// run.
/// </summary>
public class HttpWebUploadFormTask : HttpUploadTask
{
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    private Dictionary<string, string> form;
    private Action<byte[]> callback;

    public HttpWebUploadFormTask(string url, Dictionary<string, string> form, Action<byte[]> callback = null)
        : base(url)
    {
        this.form = form ?? new Dictionary<string, string>();
        this.callback = callback;
    }

    public override IEnumerator Exec()
    {
        State = global::TaskState.Running;
        System.Threading.Tasks.Task<byte[]> post = Post();
        while (!post.IsCompleted)
            yield return null;

        if (post.IsFaulted || post.IsCanceled)
        {
            Exception e = post.Exception != null ? post.Exception.GetBaseException() : null;
            State = global::TaskState.Failed;
            DebugLogger.LogError("HttpWebUploadFormTask " + url + " failed: " + (e != null ? e.Message : "cancelled"));
            yield break;
        }

        State = global::TaskState.Done;
        if (callback != null)
            callback(post.Result);
    }

    private async System.Threading.Tasks.Task<byte[]> Post()
    {
        using (var content = new FormUrlEncodedContent(form))
        using (HttpResponseMessage response = await client.PostAsync(url, content).ConfigureAwait(false))
        {
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }
    }
}
