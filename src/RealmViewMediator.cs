/*
 * Turns a realm list reply into view items when the realm view opens. The realms are sorted in
 * place by RealmComparer, and each then becomes a RealmItemInfo. Only realms with a player get a
 * click handler, which calls OnEnterRealm with that realm's id.
 */
using System.Collections.Generic;
using proto_structs;

public class RealmViewMediator : Mediator<UIRealmView>
{
    /// <summary>
    /// Shared by every comparison, so RealmComparer resets it before each use.
    /// </summary>
    private static Utils.ComparerBuilder builder = new Utils.ComparerBuilder();

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        // param must be an RpRealmList; any other value becomes null through the as-cast.
        View.SetInfo(GetRealmsInfo(param as RpRealmList));
    }

    private List<UIRealmView.RealmItemInfo> GetRealmsInfo(RpRealmList proto)
    {
        var infoList = new List<UIRealmView.RealmItemInfo>();

        // Sorts the reply's own list, so the caller's proto is reordered too.
        proto.realmList.Sort(RealmComparer);

        foreach (var r in proto.realmList)
        {
            var info = new UIRealmView.RealmItemInfo();
            info.metaData = r;
            if (CanEnterRealm(r))
            {
                // Each foreach pass gets a fresh r, so every handler captures its own realm id.
                info.handler = new EventDelegate(() =>
                {
                    OnEnterRealm(r.id);
                });
            }
            infoList.Add(info);
        }
        return infoList;
    }

    private void OnEnterRealm(uint realmId)
    {
    }

    /// <summary>
    /// Priority order: the player's own realm, then realms with a player, then realms matching the
    /// app locale. A full tie returns 0.
    /// </summary>
    private static int RealmComparer(Realm r1, Realm r2)
    {
        // Read on every comparison, so a sort uses the player's current realm and locale.
        var realmId = App.ProxyMgr.PlayerProxy.player.realmId;
        var currentLocale = App.ProxyMgr.ApplicationProxy.ApplicationLocale;

        builder.Reset();

        // 1. 自己的服
        if (builder.TryJudgement(r1.id == realmId, r2.id == realmId))
            return builder.GetResult();
        
        // 2. 有玩家的服优先
        if (builder.TryJudgement(r1.hasPlayer, r2.hasPlayer))
            return builder.GetResult();

        // 3. 按照语言优先
        if (builder.TryJudgement(r1.locale == currentLocale, r2.locale == currentLocale))
            return builder.GetResult();

        return 0;
    }

    private bool CanEnterRealm(Realm r)
    {
        if (r.hasPlayer)
            return true;
        return false;
    }
}
