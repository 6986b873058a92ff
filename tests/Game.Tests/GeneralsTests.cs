/*
 * Drives the general screens through their real prefabs and mediators against EcoWorld, whose Lord
 * state each test seeds before Connect and inspects afterwards. UI actions that reach the server
 * are wrapped in w.Send with its result asserted true, and waits for the UI to catch up use
 * w.Until. Direct edits to server state after connecting are made under w.State.Lock and followed
 * by w.Pushed. Open and Close build and remove a view with its mediator outside the GUI manager,
 * while Dialog waits for dialogs the GUI manager opens. Each test closes what it opened, often
 * through TestEnv.CloseDialogsLeftOpen.
 */
using System;
using System.Collections.Generic;
using GameServerStandIn;
using proto_structs;
using UnityEngine;
using Xunit;

/// <summary>
/// The general screens (generals and their skills, fragments, decompose, illustrations) from their prefab files with
/// the mediators the GUI manager gives them, against the server stand-in (EcoWorld).
/// </summary>
public class GeneralsTests
{
	// A view from its prefab with its mediator, opened as the GUI manager opens it.
	static M Open<M>(string prefab, object param = null) where M : Module
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab));
		var med = go.AddComponent<M>();
		// OnRegister runs before OnOpen, and the two frames let the view finish its first-frame
		// setup before a test reads its labels.
		med.OnRegister();
		((IMediator)med).OnOpen(param);
		TestEnv.Frames(2);
		return med;
	}

	static void Close(Module med)
	{
		// OnRemove runs while the object still exists, and DestroyImmediate removes the view at
		// once rather than at the end of the frame.
		med.OnRemove();
		UnityEngine.Object.DestroyImmediate(med.gameObject);
	}

	// The dialog's view once the GUI manager has opened it (its mediator has run OnOpen).
	static T Dialog<T>(GUIDialogId id) where T : Component
	{
		// Waits up to 60 frames for the dialog and its mediator, then two more frames, so its
		// labels have been filled.
		Assert.True(TestEnv.FramesUntil(() => App.GUIMgr.GetDialog(id) != null && App.GUIMgr.GetDialog(id).mediator != null, 60), id + " did not open");
		TestEnv.Frames(2);
		return App.GUIMgr.GetDialog(id).dialog.GetComponent<T>();
	}

	static string Confirmation()
	{
		// Returns the confirmation dialog's message, which the tests compare with the expected
		// popup text.
		return Dialog<ConfirmationDialog>(GUIDialogId.Confirmation).lblMessage.text;
	}

	[Fact]
	public void GeneralScreenShowsTheLordsGeneralAndLevelsItUpFromTheExpPool()
	{
		using (var w = new EcoWorld())
		{
			// The lord's level, item and connection are seeded before opening the screen; the
			// item's use is sent first so the pool holds its exp.
			w.Lord.Level = 3;
			w.Lord.Items["general_exp_1k"] = 1;
			w.Connect();
			// The exp item goes to the pool.
			Assert.True(w.Send(() => ItemUseFunc.UseGeneralExpItem(GDSKit.item.GetInstance("general_exp_1k"), 1)));
			var med = Open<GeneralManageMediator>("GeneralManageView");
			GeneralManageView v = med.View;
			Assert.Equal(new[] { w.Lord.Generals[0].id }, v.generalGrid.activeItems.Keys);
			Assert.Equal(DI18n.T("general.Adeline.name"), v.lblGeneralName.text);
			Assert.True(w.Until(() => v.generalInfo.levelUpItem.lblExp.text == "0 / 100"));

			// Levelling up draws on the pool: the general's level reads 3 and the pool 600
			// afterwards.
			Assert.True(w.Send(() => v.generalInfo.levelUpItem.OnLevelUpClick()));
			Assert.True(w.Until(() => v.lblGeneralLevel.text == "3"));
			Assert.True(w.Until(() => v.generalInfo.levelUpItem.lblExpInPoolNumber.text == "600"));
			Close(med);
		}
	}

	[Fact]
	public void SkillPageIsLockedBelowItsLordLevelAndASkillStopsAtItsGeneralsLevel()
	{
		using (var w = new EcoWorld())
		{
			w.Connect();
			var med = Open<GeneralManageMediator>("GeneralManageView");
			// function_unlock general_skill: lord level 4.
			Assert.False(med.View.tglSkill.enabled);
			// With the skill toggle disabled at the default lord level, the lock button's popup
			// names level 4, passed as a long.
			med.View.OnBtnSkillLockClicked();
			Assert.Equal(DI18n.T("popup.general_skill.unlock_level", new Dictionary<string, object> { { "player_level", 4L } }), Confirmation());
			TestEnv.CloseDialogsLeftOpen();
			Close(med);

			// The level is raised under the state lock and pushed, and the view is reopened to
			// show the skill page.
			lock (w.State.Lock) w.Lord.Level = 4;
			w.Pushed();
			med = Open<GeneralManageMediator>("GeneralManageView");
			med.View.tglSkill.value = true;
			GeneralSkillItem skill = null;
			Assert.True(w.Until(() => (skill = med.View.generalSkills.generalSkillList.GetItem(0)) != null));
			Assert.Equal("Lv 1", skill.lblSkillLevel.text);
			// The general is at level 1: the skill can't rise above it, and nothing is sent.
			int errors = w.ErrorCount;
			skill.OnLevelUpClick();
			Assert.Equal(DI18n.T("popup.generalskill.level.toohigh"), Confirmation());
			Assert.Equal(1u, w.Lord.Generals[0].skillInfos.Find(s => s.pos == 0).level);
			Assert.Equal(errors, w.ErrorCount);
			TestEnv.CloseDialogsLeftOpen();
			Close(med);
		}
	}

	[Fact]
	public void SkillRowRaisesItsSkillWithTheSkillPointsOfThePool()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Level = 4;
			w.Built("officerquarter", 3);
			w.Lord.Generals[0].level = 3;
			// Setting the timer two cooldowns and 30 seconds back gives the pool the 2 points the
			// label shows.
			w.Lord.SkillPointAt = GameState.Now - 2 * w.State.SkillPointCooldown - 30;
			w.Connect();
			var med = Open<GeneralManageMediator>("GeneralManageView");
			med.View.tglSkill.value = true;
			GeneralSkillItem skill = null;
			Assert.True(w.Until(() => (skill = med.View.generalSkills.generalSkillList.GetItem(0)) != null));
			Assert.Equal("2", med.View.generalSkills.generalSkillPoints.lblSkillPoint.text);
			ulong silver = w.Lord.City.Silver;

			Assert.True(w.Send(() => skill.OnLevelUpClick()));
			Assert.True(w.Until(() => med.View.generalSkills.generalSkillList.GetItem(0).lblSkillLevel.text == "Lv 2"));
			Assert.True(w.Until(() => med.View.generalSkills.generalSkillPoints.lblSkillPoint.text == "0"));
			// One level-up empties the pool and costs 1000 silver.
			Assert.Equal(silver - 1000, w.Lord.City.Silver);
			Close(med);
		}
	}

	[Fact]
	public void SkillPointsShortOpenTheirPurchaseAsManyTimesADayAsTheVipLevelAllows()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Level = 4;
			w.Built("officerquarter", 3);
			w.Lord.Generals[0].level = 3;
			// With the timer at now the pool is empty, so the level-up click opens the purchase
			// dialog instead.
			w.Lord.SkillPointAt = GameState.Now;
			w.Connect();
			var med = Open<GeneralManageMediator>("GeneralManageView");
			med.View.tglSkill.value = true;
			GeneralSkillItem skill = null;
			Assert.True(w.Until(() => (skill = med.View.generalSkills.generalSkillList.GetItem(0)) != null));
			// VIP level 0 buys once a day, for general_skill_buy's first price; the pool fills up.
			Assert.True(w.Send(() => skill.OnLevelUpClick()));
			var d = Dialog<SkillPointDialog>(GUIDialogId.SkillPoint);
			Assert.Equal("1/1", d.lblBuyTimes.text);
			Assert.Equal("10", d.lblGold.text);
			ulong gold = w.Lord.Gold;
			// Invokes the button's onClick delegate directly instead of clicking through the
			// camera.
			Assert.True(w.Send(() => UIEventListener.Get(d.btnBuy.gameObject).onClick(d.btnBuy.gameObject)));
			Assert.Equal(gold - 10, w.Lord.Gold);
			Assert.True(w.Until(() => med.View.generalSkills.generalSkillPoints.lblSkillPoint.text == "3"));
			TestEnv.CloseDialogsLeftOpen();

			// Spent again, the pool is short and no purchase is left today.
			lock (w.State.Lock) { w.Lord.SkillPoints = 0; w.Lord.SkillPointAt = GameState.Now; }
			w.Pushed();
			Assert.True(w.Send(() => skill.OnLevelUpClick()));
			d = Dialog<SkillPointDialog>(GUIDialogId.SkillPoint);
			Assert.Equal("0/1", d.lblBuyTimes.text);
			Assert.False(d.btnBuy.isEnabled);
			TestEnv.CloseDialogsLeftOpen();
			Close(med);
		}
	}

	[Fact]
	public void EnhancePageSpendsGrowthPointsThenAsksForTheEvolvesFragments()
	{
		using (var w = new EcoWorld())
		{
			// function_unlock general_enhance: lord level 6.
			w.Lord.Level = 6;
			// 14 fragments is one short of the 15 the evolve needs, so evolve starts disabled.
			w.Lord.GrowthPoint = 1000;
			w.Lord.Fragments["Adeline_fragment"] = 14;
			w.Lord.Items["growth_point_10"] = 1;
			w.Connect();
			var med = Open<GeneralManageMediator>("GeneralManageView");
			med.View.tglEnhance.value = true;
			GeneralEnhancement e = med.View.generalEnhancement;
			Assert.True(w.Until(() => e.enhanceArea.activeSelf));
			Assert.True(e.btnEnhance.isEnabled);
			Assert.True(w.Send(() => UIEventListener.Get(e.btnEnhance.gameObject).onClick(e.btnEnhance.gameObject)));
			Assert.Equal(1, w.Lord.Generals[0].enhanseTimes);
			// The growth points spent must equal the cost the view shows.
			Assert.Equal(1000 - long.Parse(e.needEnhanceValue.text), w.Lord.GrowthPoint);

			// general_evolve: the first evolve of a quality 3 general takes one enhance and 15 of its fragments.
			Assert.True(w.Until(() => e.evolveArea.activeSelf));
			Assert.False(e.btnEvolve.isEnabled);
			lock (w.State.Lock) w.Lord.Fragments["Adeline_fragment"] = 15;
			w.Pushed();
			Assert.True(w.Until(() => e.btnEvolve.isEnabled));
			Assert.True(w.Send(() => UIEventListener.Get(e.btnEvolve.gameObject).onClick(e.btnEvolve.gameObject)));
			Assert.Equal(1, w.Lord.Generals[0].evolveTimes);
			Close(med);
		}
	}

	[Fact]
	public void FragmentScreenCombinesAGeneralOnlyWithTheFragmentsItNeeds()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Fragments["Borin_fragment"] = 19;
			w.Connect();
			var med = Open<FragmentManageMediator>("FragmentManageView");
			FragmentComposite c = med.View.fragmentComposite;
			// general_fragment_state: Borin takes 20.
			Assert.False(c.btnComposite.isEnabled);
			Assert.Equal("[c4b596]19[-][f0c067]/20[-]", c.lblFragmentNumber.text);

			lock (w.State.Lock) w.Lord.Fragments["Borin_fragment"] = 20;
			w.Pushed();
			// Checked right after Pushed without Until: the composite button and the plain count
			// label follow the new count at once.
			Assert.True(c.btnComposite.isEnabled);
			Assert.Equal("20/20", c.lblFragmentNumber.text);
			Assert.True(w.Send(() => c.OnCompositeClick()));
			// The new general is present both on the client's proxy and in the server's state, and
			// its fragments are used up.
			Assert.NotNull(App.ProxyMgr.GeneralProxy.GetGeneralByName("Borin"));
			Assert.True(w.Lord.Generals.Exists(g => g.name == "Borin"));
			Assert.False(w.Lord.Fragments.ContainsKey("Borin_fragment") && w.Lord.Fragments["Borin_fragment"] > 0);
			Close(med);
		}
	}

	[Fact]
	public void AGeneralRewardOfAGeneralAlreadyOwnedComesAsItsFragments()
	{
		using (var w = new EcoWorld())
		{
			// Quest 5 (20 infantry trained) gives Borin; the lord has him already.
			w.State.Give(w.Lord, new List<string[]> { new[] { "2", "Borin", "1" } });
			// Quests 1 to 4 claimed and 20 infantry trained make quest 5 claimable.
			foreach (uint q in new uint[] { 1, 2, 3, 4 }) w.Lord.ClaimedQuests.Add(q);
			w.Lord.Trained["infantry|1"] = 20;
			w.Connect();
			Assert.True(w.Send(() => App.ProxyMgr.QuestProxy.ClaimReward(5)));
			// The general count stays at 2, with the duplicate arriving as 20 of Borin's
			// fragments.
			Assert.Equal(2, App.ProxyMgr.GeneralProxy.GetGeneralCount());
			// general_fragment_state: Borin's exchange count.
			Assert.Equal(20, App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumber("Borin_fragment"));
		}
	}

	[Fact]
	public void DecomposeDialogTurnsTheChosenUnitsIntoTheGrowthPointsItShows()
	{
		using (var w = new EcoWorld())
		{
			w.Lord.Fragments["Borin_fragment"] = 7;
			w.Connect();
			// Opened opens the dialog and hands back its id, so Dialog can wait for it in one
			// expression.
			var d = Dialog<FragmentDecomposeDialog>(Opened(GUIDialogId.FragmentDecompose));
			// Adeline (quality 3) and Borin's fragments (quality 2): auto select takes only those below quality 3.
			Assert.Equal(2, d.unitGrid.unitsList.Count);
			// Auto select takes only Borin's 7 fragments, shown as 70 points (10 each).
			d.OnAutoSelectClicked();
			Assert.Equal("70", d.lblResultPoint.text);
			// Adeline too (30 fragments worth 15 each): above quality 2 asks for a second confirmation.
			var adeline = Array.Find(d.unitGrid.GetComponentsInChildren<DecomposableUnitItem>(), i => !i.lblCount.gameObject.activeSelf);
			Assert.True(TestEnv.FramesUntil(() => UICamera.Click(adeline.gameObject), 60, 5));
			Assert.Equal("520", d.lblResultPoint.text);
			d.OnDecomposeClicked();
			// The double confirmation's handler is passed as a method group, so Send runs the
			// click itself.
			Assert.True(w.Send(Dialog<DoubleConfirmDialogTemp>(GUIDialogId.DoubleConfirm).OnBtnConfirmClicked));
			Assert.Equal(520, w.Lord.GrowthPoint);
			Assert.Equal(520, App.ProxyMgr.PlayerProxy.player.growthPoint);
			// With everything decomposed, the dialog falls back to its no-fragments label.
			Assert.True(d.lblNoFragments.gameObject.activeSelf);
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	[Fact]
	public void DecomposeDialogWithNothingToDecomposeSaysSoAndTurnsItsButtonsOff()
	{
		using (var w = new EcoWorld())
		{
			// A general above level 1 is not offered.
			w.Lord.Generals[0].level = 2;
			w.Connect();
			var d = Dialog<FragmentDecomposeDialog>(Opened(GUIDialogId.FragmentDecompose));
			Assert.True(d.lblNoFragments.gameObject.activeSelf);
			Assert.False(d.decomposableUnits.activeSelf);
			// Every button in the group must be disabled, not just the decompose button.
			Assert.All(d.buttonGroup.GetComponentsInChildren<UIButton>(), b => Assert.False(b.isEnabled));
			TestEnv.CloseDialogsLeftOpen();
		}
	}

	/// <summary>
	/// Opens the dialog through the GUI manager and returns the same id.
	/// </summary>
	static GUIDialogId Opened(GUIDialogId id)
	{
		App.GUIMgr.OpenDialog(id);
		return id;
	}

	[Fact]
	public void IllustrationsCountTheCollectedGeneralsAndShowAGeneralsDetails()
	{
		using (var w = new EcoWorld())
		{
			w.Connect();
			var med = Open<IllustrationMediator>("IllustrationView");
			// general_stats: four generals of type 1, the lord has one.
			Assert.Equal("[c4b596]1[-][f0c067]/4[-]", med.View.lblBonusTip.text);
			var items = new List<IllustrationGeneralItem>(med.View.griGeneral.GetComponentsInChildren<IllustrationGeneralItem>());
			IllustrationGeneralItem borin = items.Find(i => i.lblGeneralName.text == DI18n.T("general.Borin.name"));
			Assert.Equal(4, items.Count);
			// Borin is not collected, so his picture is tinted grey.
			Assert.Equal(new Color(0.5f, 0.5f, 0.5f), borin.generalTexture.color);

			borin.OnBtnDetailClicked();
			var detail = Dialog<GeneralDetailDialog>(GUIDialogId.GeneralDetail);
			Assert.Equal(DI18n.T("general.borin.name"), detail.generalName.text);
			Assert.Equal("140", detail.attr.lbvalue3.text);
			TestEnv.CloseDialogsLeftOpen();
			Close(med);
		}
	}

	[Fact]
	public void AGeneralsDetailsHintIsTheOneOfTheStatRowHeld()
	{
		using (var w = new EcoWorld())
		{
			w.Connect();
			var med = Open<IllustrationMediator>("IllustrationView");
			med.View.griGeneral.GetComponentInChildren<IllustrationGeneralItem>().OnBtnDetailClicked();
			var detail = Dialog<GeneralDetailDialog>(GUIDialogId.GeneralDetail);
			GeneralDetailAttribute attr = detail.attr;
			// The rows' colliders, as the rows stand: attack, life, defense, leadership, growth.
			foreach (UILabel row in new[] { attr.lbprop0, attr.lbprop1, attr.lbprop2, attr.lbprop3, attr.lbprop4 })
				attr.propColliders.Add(row.gameObject);
			detail.listview.ReloadData();

			string[] hints = { "hints.general.attack", "hints.general.hp", "hints.general.defense", "hints.general.leadership", "hints.general.growrate" };
			for (int i = 0; i < hints.Length; i++)
			{
				GameObject row = attr.propColliders[i];
				// A press shows the row's hint, and the release afterwards clears the way for the
				// next row.
				UIEventListener.Get(row).onPress(row, true);
				Assert.Equal(DI18n.T(hints[i]), attr.tipLb.text);
				UIEventListener.Get(row).onPress(row, false);
			}
			TestEnv.CloseDialogsLeftOpen();
			Close(med);
		}
	}
}
