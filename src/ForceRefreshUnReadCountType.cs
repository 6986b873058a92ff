/// <summary>
/// Which part of the alliance info screen asks for its unread counts to be refreshed.
/// </summary>
public enum ForceRefreshUnReadCountType
{
    AllianceInfoMessage,
    AllianceBriefInfo,
    AllianceDetailInfo,
}
