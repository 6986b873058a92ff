/*
 * Tracks which generals the player has collected and which collection entries are still flagged as
 * new. The collected set is replaced wholesale by each illustration-list push, while new flags
 * live in a key-value store scoped to player id and realm: a name is new until its key is written.
 * Bonus entries from general_illustrations share that store with general names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GDSKit;
using common;
using proto_structs;

public class IllustrationProxy : Proxy
{
    private const string DB_NAME = "illustration_flags";

    /// <summary>
    /// Opened lazily by IsNewCollection for the current player; DoDestroy drops it so the next use
    /// reopens it.
    /// </summary>
    SimpleKeyValueDBWrapper dbWrapper;
    HashSet<string> collection = new HashSet<string>();

    /// <summary>
    /// Clearing first makes generals missing from the latest list drop out; duplicate names
    /// collapse in the set.
    /// </summary>
    public void Seed(RpGeneralIllustrationList list)
    {
        this.collection.Clear();
        foreach (GeneralIllustration entry in list.list)
            this.collection.Add(entry.name);
    }

    public override void DoInit()
    {
        this.RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        this.dbWrapper = null;
        this.UnRegisterNetworkHandlers();
    }

    public bool IsInCollection(string generalName)
    {
        return collection.Contains(generalName);
    }

    public bool IsNewCollection(string generalName)
    {
        if (null == dbWrapper)
        {
            var playerProxy = App.ProxyMgr.PlayerProxy;
            dbWrapper = SimpleKeyValueDBWrapper.CreateSpecific(DB_NAME, playerProxy.player.id, playerProxy.player.realmId.ToString());
        }

        string val = string.Empty;
        if (false == dbWrapper.TryGet(generalName, out val))
            return true;

        return false;
    }

    /// <summary>
    /// Writes the name as both key and value; afterwards IsNewCollection returns false for it.
    /// </summary>
    public void AbandonNewFlag(string generalName)
    {
        Utils.Assert(IsNewCollection(generalName));
        dbWrapper.Add(generalName, generalName);
    }

    public bool IsNewBonusCollection(string effectName)
    {
        var obj = general_illustrations.GetInstance(effectName);
        if (null != obj)
        {
            // Required quality 0 maps to -1, which matches every quality. Example: quality 0,
            // count 5, five generals collected gives 5, not below 5, so the bonus is new unless
            // its key is stored.
            var quality = (0 == obj.need_general_quality ? -1 : obj.need_general_quality);
            var collectionNum = this.GetCollectionNumberByQuality(quality);
            return  IsNewCollection(effectName) && !(collectionNum < obj.need_general_count);
        }
        return false;
    }

    /// <summary>
    /// Only bonuses already reached get a key, so bonuses not yet reached can still become new
    /// later.
    /// </summary>
    public void AbandonAllBonusFlag()
    {
        var effects = general_illustrations.Find((obj) => { return true; });
        foreach (var effect in effects)
        {
            if (IsNewBonusCollection(effect.general_collection_effect_name))
                AbandonNewFlag(effect.general_collection_effect_name);
        }
    }

    public bool IsHaveNewBonusCollection()
    {
        var effects = general_illustrations.Find((obj) => { return true; });
        foreach (var effect in effects)
        {
            if(IsNewBonusCollection(effect.general_collection_effect_name))
                return true;
        }
        return false;
    }

    public int GetCollectionNumber(Predicate<general_stats> predicate)
    {
        var num = 0;
        foreach (var gn in this.collection)
        {
            var cinfo = general_stats.GetInstance(gn);
            // Each collected name is looked up in general_stats and asserted to have general_type
            // "1" before the predicate runs.
            Utils.Assert(cinfo.general_type == "1");
            if (predicate(cinfo))
                num++;
        }
        return num;
    }

    public int GetCollectionNumberByQuality(int quality)
    {
        return this.GetCollectionNumber((general_stats obj) => { return quality < 0 || obj.general_quality == quality; });
    }

    private void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener((uint)ResponseId.GENERAL_ILLUSTRATION_LIST, this.OnRqIllustration);
    }

    private void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener((uint)ResponseId.GENERAL_ILLUSTRATION_LIST, this.OnRqIllustration);
    }

    private void OnRqIllustration(object rp)
    {
        var pillu = rp as RpGeneralIllustrationList;
        this.Seed(pillu);
        App.EventMgr.Post(EventId.GeneralIllustrationUpdated);
    }
}
