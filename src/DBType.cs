/// <summary>
/// String constants naming local data categories, and a separate class holding a version prefix
/// string.
/// </summary>
class DBType
{
    public const string MESSAGE = "message";
    public const string SETARMOR = "setarmor";
    public const string LOCALE = "locale";
    public const string ITEM_MANIFEST = "item_manifest";
    public const string MANIFEST = "manifest";
    public const string ARENAREPORT = "arena_report";
    public const string TROOPSAVING = "troop_saving";
    public const string GDS_DUMP = "gds_dump";
}

class DBConstants
{
    public const string DbVersion = "v011_";
}
