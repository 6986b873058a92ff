/*
 * Owns one HttpDownloader, created in the constructor and exposed through a get-only property.
 */
using Network;

public class DownloadMgr
{
    private HttpDownloader httpDownloader;

    public DownloadMgr()
    {
        httpDownloader = new HttpDownloader();
    }

    public HttpDownloader HttpDownloader
    {
        get { return httpDownloader; }
    }
}
