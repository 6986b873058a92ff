/*
 * Fills one side of a battle report, attacker or defender, with team power, a player or PVE point
 * identity, the alliance tag and banner, a coordinate widget and five unit-group rows. Init must
 * run before SetData, because it captures the designer-set anchor positions and content scale
 * factors that SetData mirrors for the defender side. SetData creates the coordinate widget,
 * banner and group rows on first need and reuses them on later calls, so the same item can be
 * refilled. Clicking the player sprite passes the stored player id to hdlPlayerClicked, and
 * clicking the coordinate closes the report dialog and moves the map there.
 */
using System;
using UnityEngine;
using proto_structs;
using System.Collections.Generic;

public class BattleReportSideItem : MonoBehaviour
{
	/// <summary>
	/// Coordinate widget cloned from the model passed to SetData; it stays null if no model is ever
	/// given, and then every coordinate step is skipped.
	/// </summary>
	private BattleReportCoord mCoord;
	private GameObject mCoordModel;
	private AllianceBanner mAllianceBanner;
	/// <summary>
	/// Sorting order the cloned coordinate panel had when it was created; ResetPanelSortOrder
	/// writes it back to both sortingOrder and depth.
	/// </summary>
	private int mCoordPanelSortOreder = 0;

	[Header("Power")]
	public UILabel lblFixPower;
	public UILabel lblPower;
	public GUIAnchor powerTopAnch;
	public GUIAnchor powerAnchLeft;
	public GUIAnchor powerAnchRight;

	[Header("Thane")]
	public GUIAnchor thaneAnch;
	public GUIAnchor thaneAnchLeft;
	public GUIAnchor thaneAnchRoundRight;
	public GUIAnchor thaneAnchCommonRight;
	
	[Header("PVE")] 
	public GameObject objPVE;

	[Header("Player")]
	public GameObject objPlayer;

	public Color colCoord;

	public UISprite sprPlayer;
    public GUIAnchor playerLeftAnch;
    public GUIAnchor playerRightAnch;
    public UILabel lblPlayerName;
    public UISprite sprPlayerCamp;
	public Color colAllianceTag;
	public Color colPlayerName;
	public UILabel lblPlayerLvl;
    public GameObject playerLevel;
	public UILabel lblLost;
	public UILabel lblFight;
	public GameObject objBannerTarget;
    /// <summary>
    /// Local positions of the banner target for the attacker (left) and defender (right) layouts.
    /// </summary>
    public Vector3 bannerLeftPos;
    public Vector3 bannerRightPos;

    [Header("PVE")]
    public UILabel lblPveName;
    public UILabel lblPveLevel;

	[Header("Coord")]
    public GUIAnchor coordAnchor;
    public GUIAnchor coordLeftAnch;
    public GUIAnchor coordRightAnch;

	[Header("Content")]
    public GUIAnchor anchContent;
	public GameObject items;
    public UISprite sprGeneralsBg;
    /// <summary>
    /// Vertical gap added between stacked group rows when they are first built; with rows 80 high,
    /// an interval of 15 puts them at y 0, -95, -190, -285 and -380.
    /// </summary>
    public int groupItemInterval = 15;
    public Color leftBgColor;
    public Color rightBgColor;

    [Header("Template")]
	public GameObject groupItemTemplate;
    public GameObject allianceBannerTemplate;

    //Feild
    private Vector2 posFixPower;
    /// <summary>
    /// Positions as authored, captured in Init; the defender layout reuses them with x negated so
    /// the labels mirror around their anchors.
    /// </summary>
    private Vector2 posPower;
    private Vector2 posPlayerName;
    /// <summary>
    /// The content anchor's two horizontal scale factors as authored; SetData swaps them for the
    /// defender side.
    /// </summary>
    private float contentLeftH;
    private float contentRightH;
    private string mPlayerId;

    /// <summary>
    /// Called with this side's player id when the portrait is clicked; while it is null, clicks do
    /// nothing.
    /// </summary>
    public Action<string> hdlPlayerClicked = null;

    /// <summary>
    /// Must run once, before any SetData call, since the values stored here are taken as the
    /// attacker-side originals that later layouts are derived from.
    /// </summary>
    public void Init()
    {
        UIEventListener.Get(sprPlayer.gameObject).onClick = OnPlayerClicked;

        posFixPower = lblFixPower.GetComponent<GUIAnchor>().Position;
        posPower = lblPower.GetComponent<GUIAnchor>().Position;
        posPlayerName = lblPlayerName.GetComponent<GUIAnchor>().Position;
        contentLeftH = anchContent.hScalableFactor0;
        contentRightH = anchContent.hScalableFactor1;
    }

    public void ResetPanelSortOrder()
    {
        // Does nothing until SetData has created the coordinate widget.
        if (mCoord != null)
        {
            mCoord.GetComponent<UIPanel>().sortingOrder = mCoordPanelSortOreder;
            mCoord.GetComponent<UIPanel>().depth = mCoordPanelSortOreder;
        }
    }

    /// <summary>
    /// isAttack chooses the left-hand layout and isCommonReport only chooses the defender's thane
    /// anchor; coordModel is used only on the first call that supplies one.
    /// </summary>
    public void SetData(BattleReportSideInfo sideInfo, GameObject coordModel, bool isAttack, bool isCommonReport)
    {
        mPlayerId = sideInfo.playerId;

        // init coord model
        if (coordModel != null && mCoord == null)
        {
            GameObject obj = UnityEngine.GameObject.Instantiate(coordModel) as GameObject;
            mCoord = obj.GetComponent<BattleReportCoord>();
            mCoordPanelSortOreder = mCoord.GetComponent<UIPanel>().sortingOrder;
            obj.SetActive(true);
            Utils.AddChildAndReset(coordAnchor.gameObject, obj.gameObject, true, true);
            mCoord.GetComponent<GUIAnchor>().SetDirty();
            // Clicking the coordinate expands the console menu, closes the Report dialog while
            // skipping its close callback, resumes the main chrome and then moves the map to the
            // clicked coordinate.
            mCoord.onClickHandler = (c) =>
            {
                App.GUIMgr.MainChrome.consoleMenu.OnExpandClick();
                GUIMgr.GUIDialogCloseRequest info = new GUIMgr.GUIDialogCloseRequest();
                info.dialogId = GUIDialogId.Report;
                info.ignoreCloseCallback = true;
                App.GUIMgr.CloseDialog(info);
                App.GUIMgr.MainChrome.ResumeFromHide();
                App.ProxyMgr.MapProxy.MoveTo(c, null);
            };
        }

        // step 2:player info
        GUIAnchor r = null;
        // The attacker always uses the left thane anchor; the defender uses the common-right
        // anchor for common reports and the round-right anchor otherwise.
        if (isAttack) r = thaneAnchLeft;
        else if (isCommonReport) r = thaneAnchCommonRight;
        else r = thaneAnchRoundRight;
        thaneAnch.AlignTo(r);
        powerTopAnch.AlignTo(isAttack ? powerAnchLeft : powerAnchRight);
        sprPlayer.GetComponent<GUIAnchor>().AlignTo(isAttack ? playerLeftAnch : playerRightAnch);
        coordAnchor.AlignTo(isAttack ? coordLeftAnch : coordRightAnch);
        lblFixPower.text = DI18n.T("common.power");
        lblPower.text = sideInfo.teamPower.ToString();
        GUIAnchor powerFixAnch = lblFixPower.GetComponent<GUIAnchor>();
        GUIAnchor powerBConuter = lblPower.GetComponent<GUIAnchor>();
        // The defender side swaps the anchor sides and negates x, so a label authored at (30, 5)
        // from the left ends up at (-30, 5) from the right.
        if (!isAttack)
        {
            powerFixAnch.anchorType = GUIAnchor.AnchorType.Left;
            powerFixAnch.attachmentAnchorType = GUIAnchor.AnchorType.Right;
            powerFixAnch.Position = new Vector2(-posFixPower.x, posFixPower.y);
            powerBConuter.anchorType = GUIAnchor.AnchorType.Left;
            powerBConuter.attachmentAnchorType = GUIAnchor.AnchorType.Right;
            powerBConuter.Position = new Vector2(-posPower.x, posPower.y);
        }
        else
        {
            powerFixAnch.anchorType = GUIAnchor.AnchorType.Right;
            powerFixAnch.attachmentAnchorType = GUIAnchor.AnchorType.Left;
            powerFixAnch.Position = posFixPower;
            powerBConuter.anchorType = GUIAnchor.AnchorType.Right;
            powerBConuter.attachmentAnchorType = GUIAnchor.AnchorType.Left;
            powerBConuter.Position = posPower;
        }
        // Both anchors had their type and position changed, so both are marked dirty for the new
        // layout.
        powerFixAnch.SetDirty();
        powerBConuter.SetDirty();

        lblFight.text = DI18n.T("report.fight");
        lblLost.text = DI18n.T("report.loss");

        if (mCoord != null)
        {
            mCoord.SetData(sideInfo.coord, colCoord);
            mCoord.SetFontSize(false);
        }
        
        // The PVE block and the player block are mutually exclusive, chosen by pvePoint.
        Utils.SetActive(this.objPVE, sideInfo.pvePoint);
        Utils.SetActive(this.objPlayer, !sideInfo.pvePoint);

        if (sideInfo.pvePoint == false)
        {
            string allTag = string.Empty;
            // Only players in an alliance get a tag and banner; without one the tag stays empty
            // and an earlier banner is hidden.
            if (!string.IsNullOrEmpty(sideInfo.allianceId)){
                // The tag is preceded by colour markup from Utils.ToHtmlColor, so a tag "ABC"
                // becomes that colour string followed by "[ABC]".
                allTag = Utils.ToHtmlColor(colAllianceTag) + '[' + sideInfo.allianceTag + ']';

                if (mAllianceBanner == null)
                {
                    GameObject banner = UnityEngine.GameObject.Instantiate(allianceBannerTemplate) as GameObject;
                    mAllianceBanner = banner.GetComponent<AllianceBanner>();
                    Utils.AddChildAndReset(objBannerTarget, mAllianceBanner.gameObject, true, true);
                }
                mAllianceBanner.gameObject.SetActive(true);
                mAllianceBanner.SetFlagStr(sideInfo.allianceFlag);
                // The banner moves to the side matching the layout on every call, since the item
                // may have shown the other side before.
                objBannerTarget.transform.localPosition = isAttack?bannerLeftPos:bannerRightPos;
            }
            else if (mAllianceBanner != null)
            {
                mAllianceBanner.gameObject.SetActive(false);
            }

            // The attacker's name reads tag then name and the defender's reads name then tag, so
            // the tag always sits on the outer edge of the report.
            if (isAttack)
            {
                lblPlayerName.text = allTag + Utils.ToHtmlColor(colPlayerName) + sideInfo.playerName;
            }
            else
            {
                lblPlayerName.text = Utils.ToHtmlColor(colPlayerName) + sideInfo.playerName + allTag;
            }

            // playerCamp indexes CampIcon directly; a camp outside the array's range throws.
            sprPlayerCamp.spriteName = RankListProxy.CampIcon[sideInfo.playerCamp];
            GUIAnchor p = lblPlayerName.GetComponent<GUIAnchor>();
            if (isAttack)
            {
                p.attachmentAnchorType = GUIAnchor.AnchorType.Left;
                p.anchorType = GUIAnchor.AnchorType.Left;
                p.Position = posPlayerName;
                lblPlayerName.alignment = NGUIText.Alignment.Left;
            }
            else
            {
                p.attachmentAnchorType = GUIAnchor.AnchorType.Right;
                p.anchorType = GUIAnchor.AnchorType.Right;
                // Mirrored like the power labels: anchors flip to the right and x is negated.
                p.Position = new Vector2(-posPlayerName.x, posPlayerName.y);
                lblPlayerName.alignment = NGUIText.Alignment.Right;
            }
            p.SetDirty();

            sprPlayer.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(
                PlayerIconType.Head, sideInfo.playerIcon);

            lblPlayerLvl.text = sideInfo.playerLvl.ToString();
        }
        else
        {
            lblPveName.text = sideInfo.pveName;
            lblPveName.GetComponent<GUIAnchor>().SetDirty();

            lblPveLevel.text = sideInfo.pveLeve.ToString();
            lblPveLevel.GetComponent<GUIAnchor>().SetDirty();
        }
		
        // step 3:content
        anchContent.hScalableFactor0 = isAttack ? contentLeftH : contentRightH ;
        anchContent.hScalableFactor1 = isAttack ? contentRightH : contentLeftH;
        anchContent.SetDirty();
        sprGeneralsBg.color = isAttack?leftBgColor:rightBgColor;

		// Always five group slots, matching unit positions 0 to 4.
		int count = 5;
		// The rows are built only while items has no children; later calls reuse the existing
		// children by index, so items must hold at least these five rows.
		if (items.transform.childCount == 0) 
		{
			int curPos = 0;
			for (int i=0; i<count; i++)
			{
				GameObject groupItem = UnityEngine.GameObject.Instantiate(groupItemTemplate)as GameObject;
				groupItem.SetActive(true);
				Utils.AddChildAndReset(items, groupItem.gameObject, true, true);
				GUIAnchor anchor = groupItem.GetComponent<GUIAnchor>();
				anchor.Position = new Vector2(anchor.Position.x, curPos);
				// Each next row is placed lower by its height plus the interval; the cast
				// truncates any fractional height.
				curPos -= (int)(anchor.Height + groupItemInterval);
				anchor.SetDirty();
			}
		}

		for (int i=0; i<count; i++)
		{
            List<proto_structs.UnitGroupInfo> orgInfos = sideInfo.orgInfos;
            List<proto_structs.UnitGroupInfo> hurtInfos = sideInfo.hurtInfos;
            // Find yields null when neither list has a group at this position, so the row receives
            // null for an empty slot.
            proto_structs.UnitGroupInfo orgInfo = orgInfos.Find(ugi => ugi.pos == i)
                                                  as proto_structs.UnitGroupInfo;
            proto_structs.UnitGroupInfo hurtInfo = hurtInfos.Find(ugi => ugi.pos == i)
                                                  as proto_structs.UnitGroupInfo;
            UnitGroupItem unitToShow = 
                items.transform.GetChild(i).GetComponent<UnitGroupItem>();
            // The last argument is true for positions 1 and 3 and false for 0, 2 and 4, which
            // alternates the rows.
            unitToShow.SetData(orgInfo, hurtInfo, isAttack, (i % 2 == 0)?false:true);
		}
    }

    /// <summary>
    /// Hooked to the player sprite in Init; it sends the id stored by the latest SetData call.
    /// </summary>
    private void OnPlayerClicked(GameObject obj)
    {
        if (hdlPlayerClicked != null)
        {
          hdlPlayerClicked(mPlayerId);
        }
    }
}
