/*
 * Numeric codes for version config and CSV download failures, plus a generic exception error with
 * code -1.
 */
using System;

public class GDSCorErrorCode
{
    public const int DOWNLOAD_VERSION_CFG = 1;
    public const int PARSE_VERSION_CFG = 2;
    public const int DOWNLOAD_CSV_FILE = 3;
}

public class CorExceptionError : CorError
{
    public CorExceptionError()
        : base(-1, "Exception occurs!")
    {

    }
}
