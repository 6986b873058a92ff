using System.Collections.Generic;

/// <summary>
/// Local notifications the game schedules while it is in the background: when the general skill
/// points are full again, and when a tournament opens. Scheduled holds each notification's fire time
/// in server seconds (the device's scheduler is not here).
/// </summary>
public static class LocalNotification
{
    public const string GeneralSkillPoint = "general_skill_point";
    public const string TournamentPrefix = "tournament_";

    public static readonly Dictionary<string, ulong> Scheduled = new Dictionary<string, ulong>();

    public static void SetGeneralSkillPointNotification()
    {
        CancelGeneralSkillPointNotification();
        if (App.ProxyMgr == null || App.ProxyMgr.PlayerProxy == null || App.ProxyMgr.PlayerProxy.player == null)
            return;
        int seconds = App.ProxyMgr.PlayerProxy.GetFullPointTime();
        if (seconds > 0)
            Scheduled[GeneralSkillPoint] = App.ProxyMgr.ApplicationProxy.CurrentServerTime + (ulong)seconds;
    }

    public static void CancelGeneralSkillPointNotification()
    {
        Scheduled.Remove(GeneralSkillPoint);
    }

    public static void SetTournamentNotification()
    {
        CancelTournamentNotification();
        if (App.ProxyMgr == null || App.ProxyMgr.TournamentProxy == null || App.ProxyMgr.TournamentProxy.Tournaments == null)
            return;
        long now = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        foreach (var t in App.ProxyMgr.TournamentProxy.Tournaments.Values)
        {
            if (t.openAt > now)
                Scheduled[TournamentPrefix + t.id] = (ulong)t.openAt;
        }
    }

    public static void CancelTournamentNotification()
    {
        var names = new List<string>(Scheduled.Keys);
        foreach (var name in names)
        {
            if (name.StartsWith(TournamentPrefix))
                Scheduled.Remove(name);
        }
    }
}
