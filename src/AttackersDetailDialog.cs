/*
 * Fills the incoming-attack detail dialog. SetData stores the march and alarm-level info, writes
 * the time label, and hands everything to a single SpyMarchTeam child. RefreshTime can then redraw
 * only the countdown from that stored state, so SetData must run before it. A click on a player
 * icon in the team view reaches OnPlayerIconClicked here and opens the player dialog.
 */
using proto_structs;
using UnityEngine;


public class AttackersDetailDialog : GUIDialog
{
	public GameObject teamAnchor;
	public SpyMarchTeam spyMarchTeamTemplate;

	private SpyMarchTeam spyMarchTeam;

	public UILabel lblTime;
	public UILabel lblTitle;

	private proto_structs.MarchInfo _marchInfo;
	private MarchProxy.AttackersAlarmLevelInfo _levelInfo;


	void Start()
	{
		InitString();
	}

	public void InitString()
	{
		lblTitle.text = DI18n.T("warning.detail.title");
	}

	public void RefreshTime()
	{
		// When showTime is false this method leaves the label alone, so the "?H ?M ?S" placeholder
		// written by SetData stays.
		if (_levelInfo.showTime)
		{
			switch (_marchInfo.marchStatus)
			{
				case proto_structs.MarchStatus.MARCH_STATUS_BATTLE:
					lblTime.text = DI18n.T("dialog.march.battling");
					break;
				case proto_structs.MarchStatus.MARCH_STATUS_WAITING:
					lblTime.text = DI18n.T("dialog.march.waiting");
					break;
				case proto_structs.MarchStatus.MARCH_STATUS_MARCHING:
					// Seconds left are endAt minus the current server time, cast to int; e.g.
					// endAt 1000 at server time 940 gives 60, which is formatted; 0 or less shows
					// "-".
					int leftTime = (int)(_marchInfo.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
					if (leftTime > 0)
					{
						lblTime.text = TimeFormatter.FormatH2M2S2Trim(leftTime);
					}
					else
					{
						lblTime.text = "-";
					}
					// Any other status leaves the label as it was.
					break;
			}
		}
	}

	public void SetData(proto_structs.MarchDetailInfo detailInfo, proto_structs.MarchInfo marchInfo, MarchProxy.AttackersAlarmLevelInfo levelInfo)
	{
		// Kept so RefreshTime can recompute the countdown without new data.
		_marchInfo = marchInfo;
		_levelInfo = levelInfo;

		// time
		if (levelInfo.showTime)
		{
			switch (marchInfo.marchStatus)
			{
				case proto_structs.MarchStatus.MARCH_STATUS_BATTLE:
					lblTime.text = DI18n.T("dialog.march.battling");
					break;
				case proto_structs.MarchStatus.MARCH_STATUS_WAITING:
					lblTime.text = DI18n.T("dialog.march.waiting");
					break;
				case proto_structs.MarchStatus.MARCH_STATUS_MARCHING:
					int leftTime = (int)(marchInfo.jobParams.endAt - App.ProxyMgr.ApplicationProxy.CurrentServerTime);
					if (leftTime > 0)
					{
						lblTime.text = TimeFormatter.FormatH2M2S2Trim(leftTime);
					}
					else
					{
						lblTime.text = "-";
					}
					break;
			}
		}
		else
		{
			lblTime.text = "?H ?M ?S";
		}

		// The team view is created from the template only on the first call and reused afterwards,
		// so the click handler is hooked up only once.
		if (spyMarchTeam == null)
		{
			var spyObject = Utils.AddPrefab(spyMarchTeamTemplate.gameObject, teamAnchor);
			spyMarchTeam = spyObject.GetComponent<SpyMarchTeam>();
			spyMarchTeam.hdlOnPlayerIconClicked = OnPlayerIconClicked;
		}

		spyMarchTeam.SetData(marchInfo, detailInfo, levelInfo);
	}

	private void OnPlayerIconClicked(string playerId)
	{
		App.GUIMgr.OpenDialog(GUIDialogId.PlayerOperate, playerId);
	}
}
