/// <summary>
/// Plain data holder for alliance management settings, with no behavior of its own.
/// </summary>
public class AllianceManagementStruct
{
	public uint requiredLevel;
	public bool openApplication;
	public bool openEnrollment;
	public string desc;
	public string flag;
	public string announcement;
}
