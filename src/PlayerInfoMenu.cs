/*
 * Player header on the chrome that slides in from the left by its own width. It shows name, level,
 * experience progress, avatar, camp, VIP level, strongest team power, glory rank icon and energy.
 * Its clicks open the player info, VIP detail and energy purchase dialogs.
 */
using UnityEngine;
using proto_structs;

public class PlayerInfoMenu : ChromeIconsMenu
{

    public UILabel lblPower;
    public UILabel lblFixPower;
    public UILabel lblTitle;
    public UILabel lblLevel;
    public UISprite sprCamp;
    public UISprite sprIcon;

    public UILabel lblEnergy;
    public Color colEnergyFront;
    public Color colEnergyEnd;

    public UIProgressBar pgbExp;
    public UILabel lblVIPLevel;
    public UISprite sprGloryIcon;

    public GameObject GloryCanUnlockEff = null;

    public GameObject playerHead;


    public void Init()
    {
        lblFixPower.text = DI18n.T("common.power");
        lblFixPower.GetComponent<GUIAnchor>().ForceUpdateLayouts();
    }

    public void SetData(RpPlayer playerInfo, int curLvExp, int nextLvExp, int vipLevel)
    {
        lblTitle.text = playerInfo.name;
        lblLevel.text = playerInfo.level.ToString();

        // Progress within the current level: for example, exp 150 with thresholds 100 and 300
        // gives (150 - 100) / (300 - 100) = 0.25.
        pgbExp.value = (1F * ((int)playerInfo.exp - curLvExp)) / (nextLvExp - curLvExp);

        sprIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Head, playerInfo.icon);
        sprCamp.spriteName = RankListProxy.CampIcon[(int)playerInfo.campType];
        lblVIPLevel.text = vipLevel.ToString();

        MarchTeam team = App.ProxyMgr.MarchTeamProxy.GetMostPowerTeam();

        // The power shown is that of the strongest march team, or 0 when the player has none.
        lblPower.text = UILabel.FormateNumberText("" + (team != null ? team.power : 0), UILabel.NumShowType.Full);

        int rankNumber = (int)App.ProxyMgr.PlayerProxy.GetGloryDat("MyRank");
        // A negative rank means the player is off the glory list, so the icon sprite name is left
        // empty.
        sprGloryIcon.spriteName = rankNumber >= 0 ? (string)App.ProxyMgr.PlayerProxy.GetGloryDat("MyRankIconS") : ""; //not on list
        

        UpdateCanUnlockGloryUI();
    }

    public void UpdateCanUnlockGloryUI()
    {
        // Shows the unlock effect whenever the proxy's NeedNotify glory value is true; that value
        // must be a bool.
        bool  isCanUnlock = (bool)App.ProxyMgr.PlayerProxy.GetGloryDat("NeedNotify");
        GloryCanUnlockEff.SetActive(isCanUnlock);
    }

    public void SetEnergy(uint curEnergy, uint limitEnergy)
    {
        // Wraps the stamina caption in colour markup, then appends current and limit, as in
        // 45/100.
        lblEnergy.text = Utils.ToHtmlColor(colEnergyFront) + DI18n.T("dialog.stamina.stamina") + Utils.ToHtmlColor(colEnergyEnd) + curEnergy + "/" + limitEnergy;
    }

    public override void InitMenu(Chrome chrome)
    {
        base.InitMenu(chrome);
        GUIAnchor anchor = GetComponent<GUIAnchor>();
        float width = anchor.Width;
        openingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(-width, 0), new Vector2(0, 0), openDuration);
        closingAnim = new GUIAnchorSlideAnimation(Utils.GetLayoutFromGUIView(this), new Vector2(0, 0), new Vector2(-width, 0), closeDuration);
    }

    public void OnPlayerIconClicked()
    {
        App.GUIMgr.OpenDialog(GUIDialogId.PlayerInfo, App.ProxyMgr.PlayerProxy.player.id);
    }

    public void OnVIPClick()
    {
        App.GUIMgr.OpenDialog (GUIDialogId.VIPDetail);
    }

    public void OnEnergyAddClicked()
    {
        App.GUIMgr.OpenDialog(GUIDialogId.EnergyBuy, App.ProxyMgr.PlayerProxy.player.id);
    }
}
