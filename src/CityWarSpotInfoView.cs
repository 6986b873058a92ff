/*
 * Builds the info panel and action menu for a city-war map tile. A caller stores the tile
 * coordinates with SetPosition, the player's chosen march team with SetMarchTeamInfo, and the tile
 * record with SetTileData. SetTileData fills the labels in one of two ways, for a tile held by no
 * alliance or for one held by an alliance, and shows the player's own marches headed to the tile.
 * GetMenuInfos then reads the same stored capitalInfo, x, y and team to build buttons whose
 * callbacks close the view and either open a dialog or send a march request. GetMenuInfos
 * dereferences capitalInfo, so SetTileData must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using proto_structs;
using UnityEngine;

public class CityWarSpotInfoView : GUIView, ICityInfoView
{
    public CityInfoMenuItem menuItemTemplate;
    public GameObject menuGo;
    public GameObject headIconRoot;
    public CircleSprite sprHeadIcon;
    public UILabel lblSpotName;
    public UILabel lblCoord;
    public GameObject npcInfoRoot;
    public UILabel lblSquadPower;
    public UILabel lblFirstCaptureScore;
    public UILabel lblScoresPerSecond1;
    public GameObject captureInfoRoot;
    public UILabel lblDenfenceSquadsCount;
    public UILabel lblScoresPerSecond2;

    /// <summary>
    /// Used in step with mySquadsIconRoot: slot i of both arrays shows the i-th matching march.
    /// Both need at least as many entries as the player has marches bound for this tile.
    /// </summary>
    public CircleSprite[] mySquadsInfo;
    public UILabel lblStationedTitle;
    public GameObject mySquadsRoot;
    public GameObject[] mySquadsIconRoot;

    //alliance info in tile.
    private AllianceBanner objFlag;
    public GameObject allianceBannerTemplate;
    public GameObject bannerRoot;

    /// <summary>
    /// Set by SetMarchTeamInfo. The station and enemy-attack callbacks send no march while this is
    /// null.
    /// </summary>
    private MarchTeam team;
    /// <summary>
    /// Kept as uint and cast to int whenever a Coord is built from x and y.
    /// </summary>
    private uint x;
    private uint y;

    private MapCityWarCapital capitalInfo;

    /// <summary>
    /// Creates the banner from the template only once and parents it under bannerRoot; later calls
    /// do nothing because objFlag is already set.
    /// </summary>
    public void initBanner()
    {
        if ((objFlag == null))
        {
            GameObject AllianceBanner = (UnityEngine.GameObject)GameObject.Instantiate(allianceBannerTemplate);
            objFlag = AllianceBanner.GetComponent<AllianceBanner>();
            Utils.AddChildAndReset(bannerRoot, objFlag.gameObject);
        }
    }

    public void SetPosition(uint xPos, uint yPos)
    {
        x = xPos;
        y = yPos;
        lblCoord.text = new Coord((int)x, (int)y).ToString();
    }

    public void SetMarchTeamInfo(MarchTeam marchTeam)
    {
        team = marchTeam;
    }

    /// <summary>
    /// With a null record, a default record with an empty allianceId is built, so the view takes
    /// the unowned branch below.
    /// </summary>
    public void SetTileData(MapCityWarCapital tileData)
    {
        capitalInfo = tileData;

        if (capitalInfo == null)
        {
            capitalInfo = new MapCityWarCapital();
            capitalInfo.allianceFlag = string.Empty;
            capitalInfo.allianceId = string.Empty;
            capitalInfo.monsterPower = 999;
            capitalInfo.reinforceCount = 100;
            capitalInfo.tileId = "campsite_w1";
        }

        // Static config for this tile id, giving the squads, scores and squad_count used in both
        // branches.
        GDSKit.citywar_tile tileInfo = GDSKit.citywar_tile.GetInstance(capitalInfo.tileId);

        // An empty allianceId means no alliance holds the tile: show a general from the tile's
        // configured squads, hide the banner and show the NPC section.
        if (String.IsNullOrEmpty(capitalInfo.allianceId))
        {
            // The int overload of Random.Range excludes the upper bound. With 3 squads it picks 0,
            // 1 or 2, so a different general may appear each time the panel is filled.
            int squadIndex = UnityEngine.Random.Range(0, tileInfo.squad.Length);

            GDSKit.citywar_tile.composed_squad squad = tileInfo.squad[squadIndex];
            GDSKit.general_stats generalInfo = GDSKit.general_stats.GetInstance(squad.general_name);

            sprHeadIcon.spriteName = "gnr_icon_" + generalInfo.general_icon.ToLower();
            headIconRoot.gameObject.SetActive(true);

            if (objFlag != null)
            {
                objFlag.gameObject.SetActive(false);

            }

            // The name is picked by substring of the tile id, tested in order castle, stronghold,
            // campsite. An id with none of these leaves lblSpotName showing its previous text.
            if (capitalInfo.tileId.Contains("castle"))
            {
                lblSpotName.text = DI18n.T("citywartile.castle.name");

            }
            else if (capitalInfo.tileId.Contains("stronghold"))
            {
                lblSpotName.text = DI18n.T("citywartile.stronghold.name");

            }
            else if (capitalInfo.tileId.Contains("campsite"))
            {
                lblSpotName.text = DI18n.T("citywartile.campsite.name");
            }



            npcInfoRoot.gameObject.SetActive(true);
            captureInfoRoot.gameObject.SetActive(false);


            // Power comes from the live tile record, while both scores come from the static tile
            // config.
            lblSquadPower.text = DI18n.T("citywartile.detail.power") + " : " + capitalInfo.monsterPower;
            lblFirstCaptureScore.text = DI18n.T("citywartile.detail.first_capture_score") + " : " + tileInfo.score_first_kill;
            lblScoresPerSecond1.text = DI18n.T("citywartile.detail.score_per_minute") + " : " + tileInfo.score_per_minute;


        }
        else
        {
            // Alliance-held tile: the banner replaces the general icon and the capture section
            // replaces the NPC section.
            headIconRoot.gameObject.SetActive(false);

            if (objFlag != null)
            {
                objFlag.gameObject.SetActive(true);
                objFlag.SetFlagStr(capitalInfo.allianceFlag);

            }

            Dictionary<string, object> param = new Dictionary<string, object>();
            // The holder's tag and name are combined by RankListProxy and inserted as
            // alliance_name into the localized title.
            param.Add("alliance_name", App.ProxyMgr.RankListProxy.GetAllianceText(capitalInfo.allianceTag,capitalInfo.allianceName));
            lblSpotName.text = DI18n.T("citywartile.occuping.name", param);

            npcInfoRoot.gameObject.SetActive(false);
            captureInfoRoot.gameObject.SetActive(true);

            lblScoresPerSecond2.text = DI18n.T("citywartile.detail.score_per_minute") + " : " + tileInfo.score_per_minute;

            // A full garrison is shown red through the NGUI colour tag, for example 5/5 in red and
            // 3/5 plain. GetMenuInfos applies the same equality to give the station button no
            // action.
            if (capitalInfo.reinforceCount == tileInfo.squad_count)
            {
                lblDenfenceSquadsCount.text = DI18n.T("citywartile.detail.station_squads") + " : " + "[FF0000]" + capitalInfo.reinforceCount + "/" + tileInfo.squad_count;

            }
            else
            {
                lblDenfenceSquadsCount.text = DI18n.T("citywartile.detail.station_squads") + " : " + capitalInfo.reinforceCount + "/" + tileInfo.squad_count;

            }


        }

        lblStationedTitle.text = DI18n.T("citywartile.detail.my_station_squads");


        // Counts the matching marches found so far and gives the next free slot.
        int index = 0;
        // All slots are hidden first so that slots filled for a previously shown tile do not
        // linger.
        foreach (GameObject root in mySquadsIconRoot)
        {
            root.gameObject.SetActive(false);
        }
        // Looks up the active march of every march team and keeps those whose destination matches
        // the tile record's x and y, not the x and y stored by SetPosition.
        foreach (MarchTeam marchTeam in App.ProxyMgr.MarchTeamProxy.marchTeamList.marchTeam)
        {
            MarchVO march = App.ProxyMgr.MarchProxy.GetMarchByMarchTeamId(marchTeam.marchTeamId);
            if (march != null && march.dst.x == capitalInfo.x && march.dst.y == capitalInfo.y)
            {
                mySquadsIconRoot[index].gameObject.SetActive(true);
                mySquadsInfo[index].spriteName = App.ProxyMgr.MarchTeamProxy.GetGeneralSprNameByMarchTeam(marchTeam);
                index++;
            }
        }
        // The whole section appears only when at least one march was found.
        mySquadsRoot.gameObject.SetActive(index != 0);


    }

    /// <summary>
    /// Passed to OpenDialog with the PVE squad dialog. It posts true to undo the false posted
    /// before that dialog opened, and it resumes the main chrome from the hide applied there.
    /// </summary>
    public IEnumerator ReturnToMenu()
    {
        App.EventMgr.Post(EventId.OpenNGUIEventListener, true);
        App.GUIMgr.MainChrome.ResumeFromHide();
        yield break;
    }

    /// <summary>
    /// Builds the menu for three cases. An unowned tile gets an attack button that opens the PVE
    /// dialog. A tile held by the player's alliance gets a station button. A tile held by another
    /// alliance gets an attack button that sends a march. Both held cases also get a station-info
    /// button.
    /// </summary>
    public List<CityInfoMenu.CityInfoMenuItemInfo> GetMenuInfos()
    {

        List<CityInfoMenu.CityInfoMenuItemInfo> res = new List<CityInfoMenu.CityInfoMenuItemInfo>();

        if (String.IsNullOrEmpty(capitalInfo.allianceId))
        {
            var buttonInfoArray = new CityInfoMenu.CityInfoMenuItemInfo[]
                                      {

                                          new CityInfoMenu.CityInfoMenuItemInfo(
                                              "button.attack", 
                                              "icon_btn_attack", 
                                              () => {
                                                    App.GUIMgr.MainChrome.CloseCityInfoView();
                                                    // The map tile is fetched before the dialog opens
                                                    // because it is one of the dialog parameters, along
                                                    // with the march team and the PVE team that
                                                    // CityWarProxy derives from capitalInfo.
                                                    MapTileVO tile = App.ProxyMgr.MapProxy.GetTile(new Coord((int)x, (int)y));
                                                    App.EventMgr.Post(EventId.OpenNGUIEventListener, false);
                                                    object[] dialogParams = new object[] { "citywarspot", team, App.ProxyMgr.CityWarProxy.GetCapitalTilePveTeam(capitalInfo), tile };
                                                    App.GUIMgr.MainChrome.HideInclude(new List<Type> { typeof(CityInfoMenu) });
                                                    App.GUIMgr.OpenDialog(GUIDialogId.PVESquadInfo, dialogParams, null, ReturnToMenu(), GUIMgr.GUIDialogWaitOption.Inherited);

                                              }, 
                                              null)
                                          
                                      };
            res.AddRange(buttonInfoArray);
        }
        else
        {

            // Compared against the player's own alliance id to choose between stationing and
            // attacking.
            if (capitalInfo.allianceId == App.ProxyMgr.AllianceProxy.allianceInfo.id)
            {
                GDSKit.citywar_tile tileInfo = GDSKit.citywar_tile.GetInstance(capitalInfo.tileId);
                // Full garrison: the station button is built with a null callback and a trailing
                // false, so clicking it does nothing.
                if (tileInfo.squad_count == capitalInfo.reinforceCount)
                {
                    var buttonInfoArray2 = new CityInfoMenu.CityInfoMenuItemInfo[]{
                         
                        new CityInfoMenu.CityInfoMenuItemInfo( "button.station", "icon_btn_attack", null, null, false)
                                          
                    };
                    res.AddRange(buttonInfoArray2);

                }
                else
                {

                    var buttonInfoArray = new CityInfoMenu.CityInfoMenuItemInfo[]{
                         
                         new CityInfoMenu.CityInfoMenuItemInfo(
                                            "button.station", 
                                            "icon_btn_attack", 
                                              () => {
                                                    App.GUIMgr.MainChrome.CloseCityInfoView();
                                              
                                                    if (team != null)
                                                    {
                                                        // Sends the chosen team to the tile at x, y to
                                                        // station there.
                                                        App.ProxyMgr.CityWarProxy.RequestMarch(x, y, team.marchTeamId, null);
                                                    }
                                              }, 
                                              null)
                                          
                                      };

                    res.AddRange(buttonInfoArray);
                }

            }
            else
            {
                var buttonInfoArray = new CityInfoMenu.CityInfoMenuItemInfo[]{
                         
                    new CityInfoMenu.CityInfoMenuItemInfo(
                                            "button.attack", 
                                            "icon_btn_attack", 
                                              () => {
                                                    App.GUIMgr.MainChrome.CloseCityInfoView();
                                              
                                                    if (team != null)
                                                    {
                                                        // Attacks an enemy-held tile through the same march
                                                        // request used for stationing.
                                                        App.ProxyMgr.CityWarProxy.RequestMarch(x, y, team.marchTeamId, null);
                                                    }
                                              }, 
                                              null)
                                          
                                      };


                res.AddRange(buttonInfoArray);
            }

            // Added in both alliance-held cases; it opens the defender list for the tile's
            // coordinate.
            var stationInfoButtonArray = new CityInfoMenu.CityInfoMenuItemInfo[]{
                new CityInfoMenu.CityInfoMenuItemInfo(
                                            "button.station_info", 
                                            "icon_btn_attack", 
                                              () => {
                                                    App.GUIMgr.MainChrome.CloseCityInfoView();
                                                    App.GUIMgr.OpenDialog(GUIDialogId.CityWarDefenderInfo, new Coord((int)x,(int)y), null, null, GUIMgr.GUIDialogWaitOption.Inherited);

                                              }, 
                                              null)
                                          
                                      };
            res.AddRange(stationInfoButtonArray);
        }

        return res;
    }

    public UnityEngine.Object GetMenuItemTemplate()
    {
        return menuItemTemplate;
    }

    public GameObject GetMenuGo()
    {
        return menuGo;
    }

    /// <summary>
    /// This view has no sub-building info, so the coroutine ends at once.
    /// </summary>
    public IEnumerator LoadSubBuildingInfoViewCor()
    {
        yield break;
    }

    // ICityInfoView
    public void AfterOpening(GUIAnchor cityMenuAnchor, int menuCount)
    {
    }
}
