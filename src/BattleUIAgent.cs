/*
 * Copies battle engine state into the shared BattleUIProxy and asks the GUI manager to redraw the
 * battle HUD. ConnectBattleUI caches the two faction colours, fills the proxy once and posts the
 * show event, and Update only does work after that. DisconnectBattleUI empties the proxy and posts
 * the close event. On each sync, new squad and wall dictionaries are built and swapped with the
 * proxy's, so display objects are reused by id and ids missing from the engine drop out. A
 * separate parade path fills squad entries with fixed HP and later only moves them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using V2;
/// <summary>
/// //
/// // 战斗场景下的UI，顶部血条之类
/// //
/// </summary>
public class BattleUIAgent
{
    private BattleView viewRef;
    /// <summary>
    /// Guards Update and DisconnectBattleUI, and makes ConnectBattleUI assert when called twice.
    /// </summary>
    private bool isConnected = false;
    /// <summary>
    /// Builds a fresh BattleConfig on every read and converts its blue hue at full saturation and
    /// value.
    /// </summary>
    public static Color BattleUIColorBlue{get{return HUE2Color(new V2.BattleConfig().dstHUE_BLUE, 1f, 1f);}}
    private Color colorAttacker, colorDefender;
    /// <summary>
    /// Scratch dictionaries that are filled during a sync and then swapped with the proxy's. They
    /// must be empty when a sync starts, because entries are added with Add, which throws on a
    /// repeated key.
    /// </summary>
    private Dictionary<string, SquadDisplayVO> squadsInfoSwap = new Dictionary<string, SquadDisplayVO>();
    private Dictionary<string, BuildingDisplayVO> buildingsInfoSwap = new Dictionary<string, BuildingDisplayVO>();
    public BattleUIAgent(BattleView viewRef) { this.viewRef = viewRef; }
    public void Destroy()
    {
        // Disconnects only while connected, so calling Destroy after DisconnectBattleUI does
        // nothing more.
        if (isConnected) DisconnectBattleUI();        
    }
    public void ConnectBattleUI()
    {
        Utils.Assert(!isConnected, string.Empty);        
        // Colours are computed once per connection and copied into the proxy on every sync.
        colorAttacker=HUE2Color(viewRef.SquadHUE(isAttacker:true, cfg:viewRef.EngineRunner.AssociatedEngine.ctx.cfg), 1f, 1f);
        colorDefender=HUE2Color(viewRef.SquadHUE(isAttacker:false, cfg:viewRef.EngineRunner.AssociatedEngine.ctx.cfg), 1f, 1f);
        // Fills the proxy before isConnected is set and the show event is posted, so the proxy
        // already holds data when the event goes out.
        SyncBattleUIVO();
        isConnected = true;
        
        App.EventMgr.Post(EventId.ShowBattleUI, null);
    }
    public void DisconnectBattleUI()
    {
        if (!isConnected) return;
        
        // Only the proxy's dictionaries need clearing here, because the scratch dictionaries are
        // emptied at the end of every sync.
        App.ProxyMgr.BattleUIProxy.squadsInfo.Clear(); //此处有清理 据说是为了减少内存
        App.ProxyMgr.BattleUIProxy.buildingsInfo.Clear();
        
        isConnected = false; 
        App.EventMgr.Post(EventId.CloseBattleUI, null);
    }
    public void Update()
    {
        if (!isConnected) return;

        // The proxy is refreshed before the GUI redraw so the HUD draws this call's values.
        SyncBattleUIVO();
        App.GUIMgr.UpdateBattleUI();
    }
    private void SyncBattleUIVO()
    {
        Utils.AssertNotNull(viewRef.EngineRunner);
        Engine eng = viewRef.EngineRunner.AssociatedEngine;
        BattleUIProxy proxy = App.ProxyMgr.BattleUIProxy;

        // Current HP totals restart at zero and are rebuilt from the troop squads below, while the
        // max totals come straight from the engine context.
        proxy.attackerTroopsCurHP = 0f;
        proxy.defenderTroopsCurHP = 0f;
        proxy.attackerTroopsMaxHP = eng.ctx.AttackerTroopsMaxHP;
        proxy.defenderTroopsMaxHP = eng.ctx.DefenderTroopsMaxHP;
        proxy.attackerName = eng.ctx.AttackerName;
        proxy.defenderName = eng.ctx.DefenderName;
        proxy.colorAttacker=colorAttacker;
        proxy.colorDefender=colorDefender;
        proxy.actorRootScreenPos = LogicPos2ScreenPos(0, 0, 0);

        foreach (KeyValuePair<int, BaseSquad> pair in eng.ctx.squadDict)
        {
            if (pair.Value.ST == SquadType.TROOP_SQUAD)
            {
                SquadDisplayVO sdVO = null;
                // Reuses the display object already held for this squad id, and Reset clears last
                // sync's fields before they are refilled.
                proxy.squadsInfo.TryGetValue(pair.Value.Id.ToString(), out sdVO);
                sdVO = sdVO == null ? new SquadDisplayVO() : sdVO;
                sdVO.Reset();

                sdVO.generalName = pair.Value.BaseData.general_name;
                sdVO.generalLevel = pair.Value.BaseData.general_level;
                sdVO.generalEvolveTimes = pair.Value.BaseData.general_evolveTimes;
                sdVO.troopName = pair.Value.BaseData.troop_type_str;
                sdVO.troopLevel = pair.Value.BaseData.troop_level;
                SpaceInfo.Offset pos = GetAverageSquadLogicPos(pair.Value);
                sdVO.screenPos = LogicPos2ScreenPos(pos.x, pos.y, 0);
                // A squad is SELF only when it belongs to the attacker faction.
                sdVO.camp = pair.Value.FactionId == eng.ctx.cfg.attackerFactionId ?
                    SquadDisplayVO.Camp.SELF : SquadDisplayVO.Camp.ENEMY;
                sdVO.power = 10000;
                sdVO.curHP = (float)pair.Value.Hp;
                sdVO.maxHP = (float)pair.Value.BaseData.hp;
                // A squad in neither faction stays ENEMY, keeps whatever isAttacker Reset leaves,
                // and adds to neither HP total.
                if (pair.Value.FactionId == eng.ctx.cfg.attackerFactionId)
                {
                    sdVO.isAttacker = true;
                    proxy.attackerTroopsCurHP += sdVO.curHP;
                }
                else if (pair.Value.FactionId == eng.ctx.cfg.defenderFactionId)
                {
                    sdVO.isAttacker = false;
                    proxy.defenderTroopsCurHP += sdVO.curHP;
                }
                squadsInfoSwap.Add(pair.Value.Id.ToString(), sdVO);
            }
            else if (pair.Value.ST == SquadType.WALL_SQUAD)
            {
                BuildingDisplayVO bdVO = null;
                proxy.buildingsInfo.TryGetValue(pair.Value.Id.ToString(), out bdVO);
                bdVO = bdVO == null ? new BuildingDisplayVO() : bdVO;
                bdVO.Reset();
                bdVO.buildingName = "wall";
                bdVO.curHP = (float)pair.Value.Hp;
                bdVO.maxHP = (float)pair.Value.BaseData.hp;
                // The wall label is projected from the wall position shifted by fixed amounts on x
                // and on the third axis.
                bdVO.screenPos = LogicPos2ScreenPos(pair.Value.Position.x + 75, pair.Value.Position.y, 220);
                buildingsInfoSwap.Add(pair.Value.Id.ToString(), bdVO);
            }
            else
            {
                // Any squad type other than troop or wall throws here, so the sync stops before
                // the swap below.
                throw new NotImplementedException();
            }
        }
        // Example: the proxy holds ids {1,2} and the engine now has {2,3}. Entry 2 is reused and 3
        // is created in the scratch dictionary, the proxy ends with {2,3}, and the old dictionary
        // holding 1 comes back as scratch and is cleared.
        Dictionary<string, SquadDisplayVO> __tmpSD = proxy.squadsInfo;
        proxy.squadsInfo = squadsInfoSwap;
        squadsInfoSwap = __tmpSD;
        Dictionary<string, BuildingDisplayVO> __tmpBD = proxy.buildingsInfo;
        proxy.buildingsInfo = buildingsInfoSwap;
        buildingsInfoSwap = __tmpBD;
        squadsInfoSwap.Clear();
        buildingsInfoSwap.Clear();

        if (eng.EngineStage == V2.Engine.Stage.Fighting ||
            eng.EngineStage == V2.Engine.Stage.Sieging)
        {
            // Integer division truncates toward zero. At tick 3000, 5400−3000=2400 and 2400/30=80.
            // At tick 5390, 10/30 gives 0.
            int count = 5400 - eng.BattleTickCount;
            proxy.battleSecondLeft = count / 30;        
        }
        else
        {
            // A value of −1 marks every stage other than Fighting and Sieging.
            proxy.battleSecondLeft = -1;
        }
        
	}
    /// <summary>
    /// Moves only squads that already have a proxy entry, and leaves HP, names and the timer
    /// unchanged. It does not check isConnected.
    /// </summary>
    public void UpdateParade(Engine paradeEngine)
    {
        BattleUIProxy proxy = App.ProxyMgr.BattleUIProxy;
        foreach (KeyValuePair<int, BaseSquad> pair in paradeEngine.ctx.squadDict)
        {
            SquadDisplayVO sdVO = null;
            proxy.squadsInfo.TryGetValue(pair.Value.Id.ToString(), out sdVO);
            if (null == sdVO) continue;

            SpaceInfo.Offset pos = GetAverageSquadLogicPos(pair.Value);
            sdVO.screenPos = LogicPos2ScreenPos(pos.x, pos.y, 0);
        }

        App.GUIMgr.UpdateBattleUI();
    }
    /// <summary>
    /// Builds an entry for every squad whatever its type, with blank names, and sets only the
    /// defender colour. The timer is left at −1.
    /// </summary>
    public void InitBattleUIForParade(Engine paradeEngine)
    {
        Utils.AssertNotNull(paradeEngine);
        BattleUIProxy proxy = App.ProxyMgr.BattleUIProxy;

        proxy.attackerTroopsCurHP = 0f;
        proxy.defenderTroopsCurHP = 0f;
        proxy.attackerTroopsMaxHP = paradeEngine.ctx.AttackerTroopsMaxHP;
        proxy.defenderTroopsMaxHP = paradeEngine.ctx.DefenderTroopsMaxHP;
        proxy.attackerName = string.Empty;
        proxy.defenderName = string.Empty;
        proxy.colorDefender = HUE2Color(paradeEngine.ctx.cfg.dstHUE_BLUE, 1f, 1f);

        foreach (KeyValuePair<int, BaseSquad> pair in paradeEngine.ctx.squadDict)
        {
            SquadDisplayVO sdVO = null;
            proxy.squadsInfo.TryGetValue(pair.Value.Id.ToString(), out sdVO);
            sdVO = sdVO == null ? new SquadDisplayVO() : sdVO;
            sdVO.Reset();

            sdVO.generalName = pair.Value.BaseData.general_name;
            sdVO.generalLevel = pair.Value.BaseData.general_level;
            sdVO.generalEvolveTimes = pair.Value.BaseData.general_evolveTimes;
            sdVO.troopName = pair.Value.BaseData.troop_type_str;
            sdVO.troopLevel = pair.Value.BaseData.troop_level;
            SpaceInfo.Offset pos = GetAverageSquadLogicPos(pair.Value);
            sdVO.screenPos = LogicPos2ScreenPos(pos.x, pos.y, 0);
            sdVO.camp = pair.Value.FactionId == paradeEngine.ctx.cfg.attackerFactionId ?
                SquadDisplayVO.Camp.SELF : SquadDisplayVO.Camp.ENEMY;
            sdVO.power = 10000;
            // Current and max HP are both fixed at 1000, so every bar shows full and each faction
            // total is 1000 times its squad count.
            sdVO.curHP = 1000;
            sdVO.maxHP = 1000;
            if (pair.Value.FactionId == paradeEngine.ctx.cfg.attackerFactionId)
            {
                sdVO.isAttacker = true;
                proxy.attackerTroopsCurHP += sdVO.curHP;
            }
            else if (pair.Value.FactionId == paradeEngine.ctx.cfg.defenderFactionId)
            {
                sdVO.isAttacker = false;
                proxy.defenderTroopsCurHP += sdVO.curHP;
            }
            squadsInfoSwap.Add(pair.Value.Id.ToString(), sdVO);
        }
        Dictionary<string, SquadDisplayVO> __tmpSD = proxy.squadsInfo;
        proxy.squadsInfo = squadsInfoSwap;
        squadsInfoSwap = __tmpSD;
        // The building scratch dictionary is empty here, so this swap leaves the proxy with no
        // building entries.
        Dictionary<string, BuildingDisplayVO> __tmpBD = proxy.buildingsInfo;
        proxy.buildingsInfo = buildingsInfoSwap;
        buildingsInfoSwap = __tmpBD;
        squadsInfoSwap.Clear();
        buildingsInfoSwap.Clear();

        proxy.battleSecondLeft = -1;
    }
    /// <summary>
    /// Averages the positions of the living units only. With no living units sumCount stays 0, and
    /// the float division 0/0 gives NaN for both coordinates.
    /// </summary>
    private SpaceInfo.Offset GetAverageSquadLogicPos(BaseSquad bs)
    {
        SpaceInfo sumPos = new SpaceInfo(0f, 0f);
        int sumCount = 0;
        int j, len = bs.Units.Count;
        for (j = 0; j < len; j++)
        {
            BaseUnit u = bs.Units[j];
            if (u.IsDead) continue;

            sumPos.x += u.position.x;
            sumPos.y += u.position.y;
            sumCount++;
        }
        sumPos.x = sumPos.x / sumCount;
        sumPos.y = sumPos.y / sumCount;
        return new SpaceInfo.Offset(sumPos.x, sumPos.y);
    }
    /// <summary>
    /// Logic coordinates become actor-local coordinates, then world coordinates through the battle
    /// actor root's transform, then screen pixels through the current scene camera. Depth is
    /// dropped.
    /// </summary>
    private Vector2 LogicPos2ScreenPos(float x, float y, float z)
    {
        Camera cam = SceneCameraMgr.Current.camera;
        Vector3 actorPos = viewRef.LogicPos2ActorPos(x, y, z);
        Vector3 worldPos = viewRef.BattleActorRoot.transform.TransformPoint(actorPos);
        Vector3 screenPos = cam.WorldToScreenPoint(worldPos);
        return new Vector2(screenPos.x, screenPos.y);
    }
    /// <summary>
    /// Converts HSV to RGB with h in degrees, and h must be below 360 to reach a sector. Example:
    /// h=120, s=1, v=1 gives h=2, i=2, f=0, m=0 and k=0, so the result is (0,1,0), green. h=360
    /// gives i=6 and falls to black.
    /// </summary>
    public static Color HUE2Color(float h, float s, float v)
    {
        // Zero or negative saturation returns black rather than a grey of brightness v.
        if (s <= 0)  // < is bug fixed.
        {
            return Color.black;
        }
 
        h /= 60;
        int i = (int)h;
        float f = h - i;
        float m = v * (1 - s);
        float n = v * (1 - s * f);
        float k = v * (1 - s * (1 - f));
        switch (i)
        {
            case 0:
                return new Color(v, k, m);
            case 1:
                return new Color(n, v, m);
            case 2:
                return new Color(m, v, k);
            case 3:
                return new Color(m, n, v);
            case 4:
                return new Color(k, m, v);
            case 5:
                return new Color(v, m, n);
            default:
                return Color.black;
        }
    }
}
