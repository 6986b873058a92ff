/// <summary>
/// Opens the alliance banner editor. Save and cancel post confirm and cancel events, while
/// randomize builds a new flag string locally and redraws the view with it. The layout is then set
/// for the "create" or "info" context. param must be an object array: element 0 is an optional flag
/// string and element 1 is the context tag. Any other tag leaves the positions as they were.
/// </summary>
public class AllianceBannerMediator : ShowHideMediator<AllianceBannerView>
{
    public override void OnOpen(object param)
    {
        View.Init();
        View.hdlBtnSave = SaveBanner;
        View.hdlBtnCancel = CancelBanner;
        View.hdlBtnRandomize = RandomizeBanner;

        var arr = param as object[];
        var flagStr = arr[0] as string;
        if (flagStr != null)
        {
            View.SetData(flagStr);
        }

        var forwardTag = arr[1] as string;
        if (forwardTag == "create")
        {
            View.anchorBannerArea.Position = new UnityEngine.Vector2(100, 0);
            Utils.SetActive(View.bannerAreaLine, true);
            View.anchorPickerArea.Position = new UnityEngine.Vector2(0, 0);
            View.anchorButtonArea.Position = new UnityEngine.Vector2(-163, 0);
        }
        else if (forwardTag == "info")
        {
            View.anchorBannerArea.Position = new UnityEngine.Vector2(40, 0);
            Utils.SetActive(View.bannerAreaLine, false);
            View.anchorPickerArea.Position = new UnityEngine.Vector2(-230, 0);
            View.anchorButtonArea.Position = new UnityEngine.Vector2(-263, 0);
        }
    }

    void SaveBanner()
    {
        App.EventMgr.Post(EventId.AllianceChangeFlagConfirm);
    }

    void CancelBanner()
    {
        App.EventMgr.Post(EventId.AllianceChangeFlagCancel);
    }

    void RandomizeBanner()
    {
        // Randomizing only redraws the view; nothing is posted until the player saves.
        var str = View.banner.GetRandomizedFlagStr();
        View.SetData(str);
    }
}
