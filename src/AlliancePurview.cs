/// <summary>
/// An alliance right. The value is the index into the per-title tables of AllianceProxy, and the
/// name is the suffix of its locale key (alliance.rank_desc.*).
/// </summary>
public enum AlliancePurview
{
    dismiss_alliance = 0,
    upgrade_alliance = 3,
    change_flag = 4,
    join_set = 5,
    require_level_set = 6,
    deal_application = 7,
    kick_off_alliance_member = 8,
    change_rank = 9,
    edit_inside_announcement = 10,
    edit_outside_announcement = 14,
}
