/// <summary>
/// Kinds of mirrored files and the errors a file synchronisation can report.
/// </summary>
public static class FileMirrorDef
{
    public enum FileCategory
    {
        GDS,
        LOCALE,
        ASSET_BUNDLE,
        OTHER,
    }

    public enum FileSyncErrorCode
    {
        FATAL_ERROR,
        DOWNLOAD_DESCRIPTOR_FAILED,
        ILLEGAL_DESCRIPTOR_FORMAT,
        DOWNLOAD_STORAGE_FAILED,
        INCONSISTENT_STORAGE_SIZE,
        FILESYSTEM_NO_PERMISSION,
        FILESYSTEM_NO_SPACE,
        FILESYSTEM_UNKNOWN_ERROR,
    }
}
