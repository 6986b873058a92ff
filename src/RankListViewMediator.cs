/*
 * Drives RankListView. On registration it subscribes to RankListReceived, runs View.Init, and
 * hooks the title and camp toggles. It then opens the Player tab, which sends the first request,
 * and each later reply triggers UpdateList.
 */
using UnityEngine;
using proto_structs;

public class RankListViewMediator : Mediator<RankListView> {
	public override void OnRegister()
	{
		base.OnRegister();
		AddListener(EventId.RankListReceived, OnRankListReceived);

        View.Init();
        EventDelegate.Add(View.tglPlayer.onChange, OnToggleChange);
        EventDelegate.Add(View.tglAlliance.onChange, OnToggleChange);

        int i = 0;
        foreach (var item in View.tglCampFilter) {
            EventDelegate.Add(item.onChange, OnCampToggleChange);
            i++;
        }
        View.OnSelectTitle(RankListView.FilterTitleType.Player);
    }

    public override void OnOpen(object param)
    {
	}

    /// <summary>
    /// Reacts to either title toggle turning on or off; the alliance toggle is checked first, and
    /// if neither is on nothing changes.
    /// </summary>
    public void OnToggleChange() {
        if (View.tglAlliance.value)
        {
            View.OnSelectTitle(RankListView.FilterTitleType.Alliance);
        }
        else if ((View.tglPlayer.value))
        {
            View.OnSelectTitle(RankListView.FilterTitleType.Player);
        }
    }

    /// <summary>
    /// The first checked toggle at position i selects camp i-1, so the first toggle gives -1 (all
    /// camps); with none checked nothing is sent.
    /// </summary>
    public void OnCampToggleChange() {
        int index = 0;
        foreach (var item in View.tglCampFilter)
        {
            if (item.value) {
                View.OnSelectCampFilter(index-1);
                break;
            }
            index++;
        }
    }

	private void OnRankListReceived(object param)
	{
		View.UpdateList();
	}
}
