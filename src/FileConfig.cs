/// <summary>
/// Settings of the file mirror's downloads.
/// </summary>
public static class FileConfig
{
    /// <summary>
    /// How many more times a failed file download is tried.
    /// </summary>
    public static int retryTimes = 3;
}
