/*
 * Spectator dialog for one border fortress. It shows two camp player lists, an occupation progress
 * bar, status and countdown labels, and a battle log. Init decides which of the fortress's two
 * owner camps goes on the left. RefreshDetailData derives a FortressState from the details and
 * applies one of four layouts. OnUpdate recomputes the time-dependent parts for WAITING and
 * FIGHTING. The bar value is always the left camp's share. Countdowns subtract the current server
 * time from takenAt or lastMatchAt plus the proxy's durations, floored at zero.
 */
using System;
using System.Collections.Generic;
using GDSKit;
using UnityEngine;
using proto_structs;

public class FortressBattleDialog : GUIDialog
{
  public Color colorLeft;

  public Color colorRight;

  public Color colorCommonText;

  public Color colorPlayerPower;

  public Color colorSelf;

  public Color colorGolden;

  public Color colorLogTextBase;

  public FortressBattleInfoList goMyCampList;

  public FortressBattleInfoList goEnemyCampList;

  public FortressBattleLogBlackboard goLogBlackboard;

  public Transform trBattleSummary;

  public Transform trNeutral;

  public UIProgressBar pbOccupy;

  public UILabel lblTitle;

  public UIButton btnInfo;

  public UISprite sprMyCamp;

  public UISprite sprEnemyCamp;

  public UISprite sprProgressMyCamp;

  public UISprite sprProgressEnemyCamp;

  public UISprite sprVersus;

  public UILabel lblMyCampStatus;

  public UILabel lblEnemyCampStatus;

  public UILabel lblNextMatchTimePrefix;

  public UILabel lblNextMatch;

  public UILabel lblFortressState;

  public UILabel lblMyCaptureTimeLeft;

  public UILabel lblEnemyCaptureTimeLeft;

  private string fortressId;

  private CampType leftCamp;

  private CampType rightCamp;

  private RpFrontierFortressDetails vo;

  /// <summary>
  /// The state is cached so that OnUpdate and the time helpers branch on it without recomputing it
  /// from vo.
  /// </summary>
  private FortressState voState;

  public CampType LeftCamp
  {
    get
    {
      return leftCamp;
    }
  }

  public CampType RightCamp
  {
    get
    {
      return rightCamp;
    }
  }

  public void Init(string fortressId, CampType myCamp)
  {
    this.fortressId = fortressId;
    goMyCampList.Init(colorLeft);
    goEnemyCampList.Init(colorRight);

    // Determine campType on left (same as player camp)
    border_fortress_rule rule = border_fortress_rule.GetInstance(fortressId);
    // Requires the rule's belongs_to to hold at least two camp strings; only entries 0 and 1 are
    // read.
    CampType ele = MapTileVO.String2Camp(rule.belongs_to[0]);
    CampType ele2 = MapTileVO.String2Camp(rule.belongs_to[1]);
    // The player's camp goes on the left when it is the second entry. Otherwise, including when it
    // matches neither entry, belongs_to[0] goes on the left.
    if (myCamp == ele2)
    {
      leftCamp = ele2;
      rightCamp = ele;
    }
    else
    {
      leftCamp = ele;
      rightCamp = ele2;
    }

    sprMyCamp.spriteName = CampSpriteName(leftCamp);
    sprEnemyCamp.spriteName = CampSpriteName(rightCamp);

    lblTitle.text = DI18n.T("border_fortress.spectator.title");
  }

  private string CampSpriteName(CampType camp)
  {
    // The sprite name comes from the camp's integer value; for example, camp 2 gives
    // "login_camp2".
    return "login_camp" + ((int)camp).ToString();
  }

  public void RefreshDetailData(RpFrontierFortressDetails detail)
  {
    this.vo = detail;

    if (this.vo == null) {
      // Null details use the same layout as CLOSED but record UNKNOWN, so OnUpdate leaves
      // everything alone.
      voState = FortressState.UNKNOWN;
      SetNullData();
    } else {
      voState = vo.GetFortressState();
      switch (voState) {
        case FortressState.CLOSED:      SetNullData();      break;
        case FortressState.NEUTRAL:     SetNeutralData();   break;
        case FortressState.WAITING:     SetWaitingData();   break;
        case FortressState.FIGHTING:    SetFightingData();  break;
        // Any other state, including UNKNOWN returned by GetFortressState, throws
        // NotSupportedException.
        default: throw new System.NotSupportedException();
      }
    }
  }

  private void SetNullData()
  {
    // Hide progress blackboard and battle summary blackboard
    Utils.SetActive(goLogBlackboard.gameObject, false);
    Utils.SetActive(trBattleSummary.gameObject, false);
    Utils.SetActive(trNeutral.gameObject, false);

    goMyCampList.SetData(leftCamp, null);
    goEnemyCampList.SetData(rightCamp, null);
  }

  private void SetNeutralData()
  {
    // Hide progress blackboard and battle summary blackboard
    Utils.SetActive(goLogBlackboard.gameObject, false);
    Utils.SetActive(trBattleSummary.gameObject, false);
    Utils.SetActive(trNeutral.gameObject, true);

    goMyCampList.SetData(leftCamp, null);
    goEnemyCampList.SetData(rightCamp, null);

    // Progress bar is not affected by the patch update. So, reset it to a neutral state
    pbOccupy.value = 0.5f;

    lblMyCampStatus.text = string.Empty;
    lblEnemyCampStatus.text = string.Empty;

    lblMyCaptureTimeLeft.text = string.Empty;
    lblEnemyCaptureTimeLeft.text = string.Empty;

    lblNextMatchTimePrefix.text = string.Empty;
    lblNextMatch.text = string.Empty;
  }

  private void SetWaitingData()
  {
    // Show progress blackboard and battle summary blackboard
    Utils.SetActive(goLogBlackboard.gameObject, true);
    Utils.SetActive(trBattleSummary.gameObject, true);
    Utils.SetActive(trNeutral.gameObject, false);

    // While waiting, only the defender's list is filled. The bar is pinned fully to the defender's
    // side: 1.0 when the defender is on the left, 0.0 when on the right.
    if (vo.defender.campType == leftCamp) {
      goMyCampList.SetData(leftCamp, vo.defender);
      goEnemyCampList.SetData(rightCamp, null);
      lblMyCampStatus.text = DI18n.T("border_fortress.spectator.defenders");
      lblEnemyCampStatus.text = DI18n.T("border_fortress.spectator.attackers");
      pbOccupy.value = 1.0f;
      // Only the defending side shows a capture countdown; the other label is blanked.
      lblMyCaptureTimeLeft.text = CaptureLeftTime();
      lblEnemyCaptureTimeLeft.text = string.Empty;
    } else {
      goMyCampList.SetData(leftCamp, null);
      goEnemyCampList.SetData(rightCamp, vo.defender);
      lblMyCampStatus.text = DI18n.T("border_fortress.spectator.attackers");
      lblEnemyCampStatus.text = DI18n.T("border_fortress.spectator.defenders");
      pbOccupy.value = 0.0f;
      lblMyCaptureTimeLeft.text = string.Empty;
      lblEnemyCaptureTimeLeft.text = CaptureLeftTime();
    }

    lblFortressState.text = DI18n.T("border_fortress.spectator.inbattle");
    lblNextMatch.text = string.Empty;
    lblNextMatchTimePrefix.text = string.Empty;
  }

  private void SetFightingData()
  {
    // Show progress blackboard and battle summary blackboard
    Utils.SetActive(goLogBlackboard.gameObject, true);
    Utils.SetActive(trBattleSummary.gameObject, true);
    Utils.SetActive(trNeutral.gameObject, false);

    // While fighting, both lists are filled, and each side's label says whether it is attacking or
    // defending.
    if (vo.defender.campType == leftCamp) {
      goMyCampList.SetData(leftCamp, vo.defender);
      goEnemyCampList.SetData(rightCamp, vo.attacker);
      lblMyCampStatus.text = DI18n.T("border_fortress.spectator.defenders");
      lblEnemyCampStatus.text = DI18n.T("border_fortress.spectator.attackers");
      lblMyCaptureTimeLeft.text = CaptureLeftTime();
      lblEnemyCaptureTimeLeft.text = string.Empty;
    } else {
      goMyCampList.SetData(leftCamp, vo.attacker);
      goEnemyCampList.SetData(rightCamp, vo.defender);
      lblMyCampStatus.text = DI18n.T("border_fortress.spectator.attackers");
      lblEnemyCampStatus.text = DI18n.T("border_fortress.spectator.defenders");
      lblMyCaptureTimeLeft.text = string.Empty;
      lblEnemyCaptureTimeLeft.text = CaptureLeftTime();
    }

    // Counts the defender units whose isWait is false and passes that count as "matching_num" to
    // the localized state text.
    int waitCount = 0;
    foreach (var unit in vo.defender.units) {
      if (!unit.isWait) {
        ++waitCount;
      }
    }

    Dictionary<string, object> param = new Dictionary<string, object>();
    param.Add("matching_num", waitCount.ToString());
    lblFortressState.text = DI18n.T("border_fortress.spectator.inbattle", param);
    lblNextMatch.text = string.Empty;
    lblNextMatchTimePrefix.text = string.Empty;

    // BattleProgress gives the left camp's share of the combined strength. Below it, the
    // next-round countdown fills the labels that were blanked above.
    pbOccupy.value = (float)BattleProgress();
    lblNextMatchTimePrefix.text = DI18n.T("border_fortress.spectator.nextroundcd");
    lblNextMatch.text = NextMatchLeftTime();
  }

  private string CaptureLeftTime()
  {
    Utils.AssertNotNull(voState == FortressState.WAITING || voState == FortressState.FIGHTING);

    // Capture time left = takenAt + OccupyTime − now, clamped at 0. Example: taken at 1000 with an
    // occupy time of 3600 gives 600 s left at server time 4000.
    long serverTime = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
    long durationSec = vo.takenAt + App.ProxyMgr.BorderFortressProxy.OccupyTime - serverTime;
    if (durationSec < 0) {
      durationSec = 0;
    }

    return TimeFormatter.FormatH2M2S2Trim((int)durationSec, 2);
  }

  private string NextMatchLeftTime()
  {
    Utils.AssertNotNull(voState == FortressState.FIGHTING);

    long serverTime = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTime;
    // Same scheme for the next matchup: lastMatchAt + MatchInterval − now, clamped at 0.
    long durationSec = vo.lastMatchAt + App.ProxyMgr.BorderFortressProxy.MatchInterval - serverTime;
    if (durationSec < 0) {
      durationSec = 0;
    }

    return TimeFormatter.FormatH2M2S2Trim((int)durationSec, 2);
  }

  private double BattleProgress()
  {
    Utils.AssertNotNull(voState == FortressState.FIGHTING);

    long serverTimeMS = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
    // The proxy simulates both strengths at the current server time in milliseconds. Item1 is used
    // as the attacker's strength and Item2 as the defender's.
    Tupple<long, long> strengthPair = App.ProxyMgr.BorderFortressProxy.SimulateFortressWarProgress(vo.tileId, serverTimeMS);
    // When both strengths are zero, the bar returns to the midpoint instead of dividing zero by
    // zero.
    if (strengthPair.Item1 == 0 && strengthPair.Item2 == 0) {
      return 0.5;
    }

    // Example: strengths of 300 for Item1 and 100 for Item2 give 0.75 when the attacker is on the
    // left, and 0.25 when the attacker is on the right.
    if (vo.attacker.campType == leftCamp) {
      return (double)strengthPair.Item1 / ((double)strengthPair.Item1 + (double)strengthPair.Item2);
    } else {
      return (double)strengthPair.Item2 / ((double)strengthPair.Item1 + (double)strengthPair.Item2);
    }
  }

  public void OnUpdate()
  {
    // While fighting, the bar, the next-match countdown, the defender's capture countdown and
    // every visible row's power are all recomputed.
    if (voState == FortressState.FIGHTING) {
      pbOccupy.value = (float)BattleProgress();
      lblNextMatch.text = NextMatchLeftTime();
      if (vo.defender.campType == leftCamp) {
        lblMyCaptureTimeLeft.text = CaptureLeftTime();
      } else {
        lblEnemyCaptureTimeLeft.text = CaptureLeftTime();
      }
      goMyCampList.DoUpdate();
      goEnemyCampList.DoUpdate();
    } else if (voState == FortressState.WAITING) {
      if (vo.defender.campType == leftCamp) {
        lblMyCaptureTimeLeft.text = CaptureLeftTime();
      } else {
        lblEnemyCaptureTimeLeft.text = CaptureLeftTime();
      }
    }
  }

  public void RefreshLogData(List<FFortressLog> logs)
  {
    goLogBlackboard.SetData(logs);
  }

}
