/*
 * Keeps the camp war icon's hint flag in step with the camp's fortress rounds. On each heartbeat
 * and each fortress info update, it classifies the round as open, near opening or not open, and
 * sets the flag for the first two. The heartbeat also re-lays out the top-left icons when the
 * join-alliance menu should appear or disappear.
 */
using System.Collections.Generic;
using proto_structs;

public class CampWarMenuMediator : Mediator<CampWarMenu>
{
  public enum OpenState
  {
    NotOpen,
    NearOpen,
    Open,
  }
  
  private OpenState openstate;

  private bool showAllianceMenu;

  private bool isopen;
  private ulong nextopenTime;
  private ulong endTime;

  //提前多久会提示活动会打开了
  private ulong openingDuration;

  private List<string> _mycampFortressTiles;

  public override void OnRegister()
  {
    base.OnRegister();
    AddListener( EventId.HeartBeat, OnHeartbeat );
    AddListener( EventId.FortressSimpleInfoRecv, this.OnRecvFortressSimpleInfo );
  }

  public override void OnOpen(object param)
  {
    base.OnOpen(param);
    this.showAllianceMenu = CheckHasJoinAllianceMenu();
    View.UpdatePos( this.showAllianceMenu );

    // The window is read from the "fortress_opening_time" parameter, or falls back to 20 * 60. It
    // is compared with the same server-time difference as the next round start.
    if (GDSKit.parameter.HasInstance( "fortress_opening_time" ))
    {
      string durationValue = GDSKit.parameter.GetInstance( "fortress_opening_time" ).parameter_value;
      this.openingDuration = System.Convert.ToUInt64( durationValue );
    }
    else
    {
      this.openingDuration = 20 * 60;
    }

    var fortressSimpleInfo = App.ProxyMgr.BorderFortressProxy.GetSimpleFortressInfo();
    App.ProxyMgr.BorderFortressProxy.InitUIState();
    this.View.hasOpenedUI = App.ProxyMgr.BorderFortressProxy.CheckHasOpenUI();
  }

  public override void OnRemove()
  {
    base.OnRemove();
  }

  private void OnHeartbeat( object param )
  {
    // Only a change in the join-alliance condition triggers a relayout, and the cached value is
    // flipped to match it.
    if (this.showAllianceMenu != CheckHasJoinAllianceMenu())
    {
      this.showAllianceMenu = !this.showAllianceMenu;
      View.UpdatePos( this.showAllianceMenu );
    }
    this.CheckFortressStatus();
  }

  private bool CheckHasJoinAllianceMenu()
  {
    // The join-alliance menu applies to players who are not under alliance sanction, are level 3
    // or higher, and have no alliance id.
    bool ret = (!App.ProxyMgr.PlayerProxy.IsInAllianceSanction() && 
        App.ProxyMgr.PlayerProxy.player.level >= 3 && 
        string.IsNullOrEmpty( App.ProxyMgr.PlayerProxy.player.allianceId ));
    return ret;
  }

  private void OnRecvFortressSimpleInfo( object param )
  {
    this.CheckFortressStatus();
  }

  private void CheckFortressStatus()
  {
    //去Proxy拿关卡数据
    var fortressSimpleInfo = App.ProxyMgr.BorderFortressProxy.GetSimpleFortressInfo();

    this.isopen = false;
    // A missing or empty fortress list counts as not open.
    if ( null != fortressSimpleInfo && fortressSimpleInfo.simpleInfo.Count > 0)
    {
      FrontierFortressSimple fortress = null;
      for (int i = 0; i < fortressSimpleInfo.simpleInfo.Count; i++)
      {
        var f = fortressSimpleInfo.simpleInfo[i];
        // Any camp fortress whose round has begun marks the state open. If several fortresses
        // belong to the player's camp, the last one in the list is the one kept.
        if (this.IsMyCampFortress( f ))
        {
          if (f.roundBegin)
          {
            this.isopen = true;
            this.endTime = f.roundTime;
          }

          fortress = f;
        }
      }
      
      if (!this.isopen)
      {
        // With no camp fortress, the first listed fortress's round time is used.
        if (null == fortress )
        {
          fortress = fortressSimpleInfo.simpleInfo[0];
        }

        this.nextopenTime = fortress.roundTime;
        // For example, with an opening window of 1200, a round starting 600 ahead is NearOpen and
        // one starting 1500 ahead is NotOpen. A start time at or before now counts as Open. The
        // signed casts keep a past start negative instead of wrapping around.
        var diff = (long)this.nextopenTime - (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
        if (diff <= 0)
        {
          this.openstate = OpenState.Open;
        }
        else if (diff <= (long)this.openingDuration)
        {
          //距离开服分为两个阶段
          this.openstate = OpenState.NearOpen;
        }
        else if (diff > (long)this.openingDuration)
        {
          this.openstate = OpenState.NotOpen;
        }
      }
      else
      {
        this.openstate = OpenState.Open;
      }
    }
    else
    {
      this.openstate = OpenState.NotOpen;
    }

    RefreshMenuState();
    // The opened-UI mark is reread only when the proxy reports a change, and the change flag is
    // cleared afterwards.
    if ( App.ProxyMgr.BorderFortressProxy.IsUIStateChange() )
    {
        this.View.hasOpenedUI = App.ProxyMgr.BorderFortressProxy.CheckHasOpenUI();
        App.ProxyMgr.BorderFortressProxy.SetUIStateChange( false );
    }
  }

  private void RefreshMenuState()
  {
    if (this.openstate == OpenState.NearOpen || this.openstate == OpenState.Open)
    {
      this.SetStatusOpen();
    }
    else
    {
      this.SetStatusNormal();
    }
  }

  private void SetStatusNormal()
  {
    this.View.SetFlag(false);
  }

  private void SetStatusOpen()
  {
    this.View.SetFlag(true);
  }

  private bool IsMyCampFortress(FrontierFortressSimple fortress)
  {
    if (null == fortress)
    {
      return false;
    }

    // The camp's stronghold tile ids are fetched on first use and reused on later calls.
    if (null == this._mycampFortressTiles)
    {
      this._mycampFortressTiles = App.ProxyMgr.BorderFortressProxy.GetMyCampFortressTileIds();
    }

    Coord c = new Coord(fortress.ffPos.x, fortress.ffPos.y);
    var tile = App.ProxyMgr.MapProxy.GetTile(c);
    // Only stronghold tiles can belong to a camp, so a missing tile or any other tile type returns
    // false.
    if (null == tile || tile.type != MapTileType.Stronghold)
    {
      return false;
    }

    var gds = tile.GetStrongholdGDS();
    
    if (this._mycampFortressTiles.Contains(gds.tile_id))
    {
      return true;
    }
    return false;
  }
}
