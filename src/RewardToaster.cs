/*
 * Reward pop-up. Init fills the title, resource rows, player icon and the experience/level readout
 * from a RewardToasterInfo, and starts an async load of the DropItem prefab. StartAnim waits for
 * that prefab, then builds one icon per drop and fades and scales them in with a stagger. For
 * quest rewards it then drives GainedExp from 1 down to 0, so the exp bar fills and levels roll
 * over, and shows what the new level unlocks. Each running animation is kept in animationList so a
 * click can jump it to its end; the method finishes by waiting in the base StartAnim until
 * dismissed.
 */
using System.Collections.Generic;
using EventKit;
using UnityEngine;
using System.Collections;

public class RewardToaster : Toaster
{
    public abstract class RewardToasterInfo : ToasterInfo
    {
        public int from = 0 ;
        
        public string title = string.Empty;
        public int goldReward = 0;
        public int silverReward = 0;
        public int foodReward = 0;
        public int woodReward = 0;
        public int expReward = 0;
        public List<DropItemVO> dropVOs = new List<DropItemVO>();

        /// <summary>
        /// Stays -1 until Init copies dropVOs.Count into it. StartAnim builds that many icons, so
        /// Init must run first.
        /// </summary>
        public int count = -1;

        public RewardToasterInfo()
        {
            this.blocked = true;
        }
    }
    public class QuestRewardToasterInfo : RewardToasterInfo
    {
        /// <summary>
        /// currentExp is treated as a running total. The code subtracts the player_level table's
        /// player_exp for currentLevel to get the progress within that level.
        /// </summary>
        public uint currentLevel = 0;
        public ulong currentExp = 0;
        public QuestRewardToasterInfo() 
        { 
            this.toasterType = ToasterType.QuestReward;
        } 
    }
    public class MailAttachmentToasterInfo : RewardToasterInfo
    {
        public MailAttachmentToasterInfo() 
        { 
            this.toasterType = ToasterType.MailAttachment; 
        } 
    }

    public GameObject items;
    public GUIAnchor rewardsArea;
    public UIGrid rewardsGrid;
    public UILabel lblTitle;
    public GameObject itemTemplate;

    /// <summary>
    /// iconInterval is the gap added after each icon's width. iconShowDelay is the stagger between
    /// icon starts, and iconShowDur is the length of each fade and scale.
    /// </summary>
    public int iconInterval = 20;
    public float iconShowDelay = 0.1f;
    public float iconShowDur = 0.2f;
    public float toasterShowDur = 0.8f;
    public float expEatenDur = 0.8f;

    public UILabel lblGold;
    public UILabel lblSilver;
    public UILabel lblFood;
    public UILabel lblWood;

    public int iconMaxCount = 5;

    public UILabel lblPlayerExp;
    public UILabel lblCurLevel;
    public UILabel lblCurExp;
    public UIProgressBar pbCurExp;
    public GameObject[] levelUpEffects;

    public LoadTexture texPlayerIcon;

    public GameObject levelUpHintGroup;
    public GameObject generalLevelGroup;
    public UILabel lblGeneralLevelLimit;
    public UILabel lblGeneralLevelUpTo;
    public GameObject functionUnlockGroup;
    public UILabel lblFunctionUnlock;

    /// <summary>
    /// Loaded asynchronously in Init and awaited in StartAnim. OnDestroy unloads it.
    /// </summary>
    private GameObject dropItemTemplate;

    /// <summary>
    /// The fraction of expReward not yet credited to the bar. It starts at 1 and the exp animation
    /// drives it to 0.
    /// </summary>
    private float _gainedExp = 1f;
    private bool _levelUpEffectPlayed = false;

    /// <summary>
    /// Written by the GainedExp setter and passed to SetLevelUpUnlock as the level finally reached.
    /// </summary>
    private int levelUpTo = 0;

    #region Init

    public override void Init(ToasterInfo toasterInfo)
    {
        // The load callback assigns the template later, so it may still be null when Init returns.
        // StartAnim handles that by waiting.
        if (dropItemTemplate == null)
        {
            App.ResMgr.LoadAsync<GameObject>(this, "DropItem", (obj) =>
            {
                dropItemTemplate = obj;
            });
        }
        
        base.Init(toasterInfo);

        var info = _toasterInfo as RewardToasterInfo;

        this.lblTitle.text = info.title;

        this.lblPlayerExp.text = string.Empty;

		// Gold is shown as the raw number. The other resources use the short number format.
		SetRewardLabel(lblGold, info.goldReward, false);
		SetRewardLabel(lblSilver, info.silverReward);
		SetRewardLabel(lblFood, info.foodReward);
        SetRewardLabel(lblWood, info.woodReward);

        // Rows are hidden or shown above, so the grid must relayout.
        this.rewardsGrid.repositionNow = true;
        
        //玩家头像
        if (texPlayerIcon != null)
        {
            texPlayerIcon.spriteName = App.ProxyMgr.PlayerInfoProxy.GetPlayerIconSpriteName(PlayerIconType.Middle,App.ProxyMgr.PlayerProxy.player.icon);
        }

        if (info is QuestRewardToasterInfo)
        {
            var questRewardInfo = info as QuestRewardToasterInfo;
            // Example: table player_exp 100 for the current level and 250 for the next, with
            // currentExp 130. Then nextLevelExp = 150 and attachCurExp = 30, so the label reads
            // "30 / 150" and the bar value is 1 - 0.2 = 0.8.
            ulong curLevelExp = (ulong)GDSKit.player_level.GetInstance((int)questRewardInfo.currentLevel).player_exp;
            ulong nextLevelExp = (ulong)GDSKit.player_level.GetInstance((int)questRewardInfo.currentLevel + 1).player_exp - curLevelExp;
            ulong attachCurExp = questRewardInfo.currentExp - curLevelExp;

            lblCurExp.text = attachCurExp + " / " + nextLevelExp;
            lblCurLevel.text = questRewardInfo.currentLevel.ToString();
            pbCurExp.value = 1f - (float)attachCurExp / (float)nextLevelExp;
        }
        else
        {
            // Other reward types show exp as a plain row. Quest rewards leave lblPlayerExp empty
            // until the exp animation writes it.
            SetRewardLabel(lblPlayerExp, info.expReward);
        }
        
        // The drop row and a taller DisplayRegion appear only when there is at least one drop.
        if (info.dropVOs.Count > 0)
        {
            items.SetActive(true);

            transform.FindChild("DisplayRegion").GetComponent<GUIAnchor>().Height = 885;

        }

        info.count = info.dropVOs.Count;

        // Kept hidden until SetLevelUpUnlock runs after the exp animation.
        if (levelUpHintGroup != null)
        {
            levelUpHintGroup.SetActive(false);
           
        }

    }

	/// <summary>
	/// A zero reward hides the label's parent row. Any other value shows it with a "+" prefix,
	/// using the short number format unless formate is false.
	/// </summary>
	void SetRewardLabel(UILabel lbl, int reward, bool formate = true)
	{
		if (reward == 0)
		{
			lbl.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			lbl.transform.parent.gameObject.SetActive(true);
			if(formate)
				lbl.text = "+" + UILabel.FormateNumberText(reward.ToString(), UILabel.NumShowType.Short);
			else
				lbl.text = "+" + reward.ToString();
		}
	}

    #endregion

    #region StartAnim

    public override IEnumerator StartAnim()
    {
        // Waits for the async DropItem load started in Init.
        while (dropItemTemplate == null)
        {
            yield return null;
        }

        if (this._toasterInfo is QuestRewardToasterInfo)
        {
            var questRewardInfo = this._toasterInfo as QuestRewardToasterInfo;
            var curLevel = questRewardInfo.currentLevel;
            // The exp left to reach the next level. Example: next level at 250 total and
            // currentExp 130 gives 120. A reward of 150 covers that, so _isAnimating is set and a
            // click then skips animations instead of closing the toaster.
            var levelupExp = ((ulong)GDSKit.player_level.GetInstance((int)curLevel + 1).player_exp) - (ulong)questRewardInfo.currentExp;
            
            if (questRewardInfo.expReward >= (int)levelupExp)
            {
                _isAnimating = true;
            }
        }
        

        var info = this._toasterInfo as RewardToasterInfo;

        var xOffset = 0;

        var itemDisplayTask = new MultiTask();

        float delay = 0;

        Vector3 smallScale = Vector3.one * 0.9f;
        Vector3 bigScale = Vector3.one;

        // Each drop is a DropItem wrapped in an itemTemplate anchor and placed left to right.
        // Example: widths of 100 and an interval of 20 put the anchors at x = 0, 120 and 240. The
        // DropItem is centred in its anchor.
        for (int i = 0; i < info.count; i++)
        {
            var dropItemAnchor = Object.Instantiate(itemTemplate) as GameObject;
            var dropItemGo = Object.Instantiate(dropItemTemplate) as GameObject;

            var dropItem = dropItemGo.GetComponent<DropItem>();
            
            dropItem.showItemToaster = false;
            dropItem.SetData(info.dropVOs[i]);

            Utils.AddChildAndReset(dropItemAnchor, dropItemGo);
            Utils.AddChildAndReset(items, dropItemAnchor);

            var dropItemLayout = dropItemAnchor.GetComponent<GUIAnchor>();
            dropItemLayout.Position = new Vector2(xOffset,0);

            xOffset += (int) dropItemLayout.Width + iconInterval;

            dropItemGo.transform.localPosition = new Vector3(dropItemLayout.Width / 2, -dropItemLayout.Height / 2, dropItemGo.transform.localPosition.z);

            // The panel starts invisible and fades in after delay. Every sprite and texture in the
            // item scales 0.9 to 1 with the same delay, and all of these are registered so a click
            // can interrupt them.
            var dropItemPnl = dropItemAnchor.GetComponent<UIPanel>();
            dropItemPnl.alpha = 0;
            var animation = new UIPanelAlphaAnimation(dropItemPnl, 0, 1, iconShowDur);
            animationList.Add(animation);
            itemDisplayTask.AddSubTask(animation.DoAnimation(), delay);

            var sprites = dropItemGo.GetComponentsInChildren<UISprite>();
            var textures = dropItemGo.GetComponentsInChildren<LoadTexture>();

            foreach (var sprite in sprites)
            {
                var scaleAnima = new GoScaleAnimation(sprite.gameObject, smallScale, bigScale, iconShowDur);
                animationList.Add(scaleAnima);
                itemDisplayTask.AddSubTask(scaleAnima.DoAnimation(), delay);
            }

            for (int j = 0; j < textures.Length; j++)
            {
                var scaleAnima = new GoScaleAnimation(textures[j].gameObject, smallScale, bigScale, iconShowDur);
                animationList.Add(scaleAnima);
                itemDisplayTask.AddSubTask(scaleAnima.DoAnimation(), delay);
            }

            
            // With iconShowDelay 0.1, icons start at 0, 0.1, 0.2 seconds and so on.
            delay += iconShowDelay;
        }
        xOffset -= iconInterval;
        items.GetComponent<GUIAnchor>().SetDirty();

        yield return itemDisplayTask.Exec();
        // Cleared once the icons are done, so a later click does not interrupt finished
        // animations.
        animationList.Clear();

        if (this._toasterInfo is QuestRewardToasterInfo)
        {
            this.lblPlayerExp.gameObject.SetActive(true);

            // Linear ease makes the exp drain at a steady rate. Each tween step sets GainedExp
            // through reflection, and its setter redraws the level, exp label and bar.
            var gainedExpAnim =
                new FloatPropertyUpdateAnimation(this, 1, 0, "GainedExp", this.expEatenDur) { easeType = GoEaseType.Linear };

            App.SoundMgr.Play("se_other_gainedexpanim");
            animationList.Add(gainedExpAnim);
            yield return gainedExpAnim.DoAnimation();
            App.SoundMgr.FadeOut("se_other_gainedexpanim");

            this.lblPlayerExp.gameObject.SetActive(false);

            if (this._toasterInfo is QuestRewardToasterInfo)
            {
                // Shows the features and cap changes between the starting level and levelUpTo.
                SetLevelUpUnlock((int)(_toasterInfo as QuestRewardToasterInfo).currentLevel, levelUpTo);
            }
        }
        animationList.Clear();
        // From here on a click ends the toaster instead of interrupting.
        _isAnimating = false;

        yield return base.StartAnim();
    }

    /// <summary>
    /// Matches function_unlock rows whose player_level lies in (preLevel, curLevel]. Example: with
    /// preLevel 5 and curLevel 7, rows at 6 or 7 match but 5 does not. Only the first match's
    /// description is shown.
    /// </summary>
    private void SetLevelUpUnlock(int preLevel, int curLevel)
    {
        if (levelUpHintGroup != null)
        {
            levelUpHintGroup.SetActive(true);
        }

        // 功能解锁
        var functionUnlockList = GDSKit.function_unlock.Find(obj =>
        {
            return (((int)preLevel < obj.player_level) && ((int)curLevel >= obj.player_level));
        });
        if (functionUnlockList.Count > 0)
        {
            functionUnlockGroup.SetActive(true);
            lblFunctionUnlock.text = DI18n.T("unlock_function." + functionUnlockList[0].unlock_function + ".desc");
        }
        else
        {
            functionUnlockGroup.SetActive(false);
        }


        // The general-level row appears only when the new level raises generallevel_limit.
        var preVal = App.GDSMgr.Getplayer_level(preLevel).generallevel_limit;
        var curVal = App.GDSMgr.Getplayer_level(curLevel).generallevel_limit;
        if (curVal > preVal)
        {
            generalLevelGroup.SetActive(true);
            lblGeneralLevelLimit.text = DI18n.T("unlock_function.general_level_limit.desc") + " " + preVal;
            lblGeneralLevelUpTo.text = curVal.ToString();
        }
        else
        {
            generalLevelGroup.SetActive(false);
        }
    }

    #endregion

    /// <summary>
    /// Setting the value credits expReward × (1 - value) on top of currentExp and recomputes the
    /// displayed level, exp and bar.
    /// </summary>
    public float GainedExp
    {
        get
        {
            return _gainedExp;
        }
        set
        {
            _gainedExp = value;
            var info = this._toasterInfo as QuestRewardToasterInfo;
            var gainedExp = info.expReward * value;

            // The label counts down the exp still to be absorbed.
            this.lblPlayerExp.text = DI18n.T("common.exp") + ": " + (int)gainedExp;

            var lastExp = info.expReward - (int)gainedExp;
            ulong curLevelExp = (ulong)GDSKit.player_level.GetInstance((int)info.currentLevel).player_exp;
            ulong attachCurExp = info.currentExp + (ulong)lastExp - curLevelExp;

            uint curLevel = info.currentLevel;
            ulong nextLevelExp = (ulong)GDSKit.player_level.GetInstance((int)curLevel + 1).player_exp - curLevelExp;

            // Carries overflow across level boundaries by turning progress back into a total,
            // moving up one level and subtracting that level's start. Example with table 100, 250,
            // 450 for levels 5 to 7: currentExp 130, reward 200 and value 0 give 230 ≥ 150. That
            // becomes a total of 330, level 6, and 80 / 200.
            while (attachCurExp >= nextLevelExp)
            {
                attachCurExp += curLevelExp;
                curLevel++;
                curLevelExp = (ulong)GDSKit.player_level.GetInstance((int)curLevel).player_exp;
                nextLevelExp = (ulong)GDSKit.player_level.GetInstance((int)curLevel + 1).player_exp - curLevelExp;
                attachCurExp -= curLevelExp;
            }
            levelUpTo = (int)curLevel;

            lblCurLevel.text = curLevel.ToString();
            lblCurExp.text = attachCurExp + " / " + nextLevelExp;

            float curExpPecent= (float)attachCurExp / (float)nextLevelExp;

            pbCurExp.value = 1f - curExpPecent;

            // Effects, sound and flags fire once per toaster, on the first step that crosses a
            // level.
            if (curLevel > info.currentLevel && !_levelUpEffectPlayed)
            {
                _levelUpEffectPlayed = true;
                foreach (var effect in levelUpEffects)
                {
                    effect.SetActive(true);
                }
                App.SoundMgr.Play("se_other_playerlevelup");

                // Set true only when the level reached is exactly 3.
                App.ProxyMgr.AllianceProxy.isShouldLevelupCheck = curLevel == 3;

                FTETriggerCondition.isLevelUp = true;
            }

        }
    }

    private void OnDestroy()
    {
        // Unloads only if the async load actually delivered the prefab.
        if (dropItemTemplate != null)
        {
            App.ResMgr.Unload("DropItem", typeof(GameObject));
        }
    }
}
