/// <summary>
/// Drives the VIP detail dialog: picks an adjacent pair of tiers to compare from the player's
/// level, fills the dialog, and pages the pair one level at a time within 1 to MaxVIPLevel.
/// RefreshVIPLevel runs once on open, after Init, so the dialog's stored player level is set before
/// any paging calls SetData. The buy-more button is enabled only between OnOpened and
/// OnBeforeRemove.
/// </summary>
public class VIPDetailMediator : Mediator<VIPDetailDialog>
{

    private int _left = 1;
    private int _right = 2;

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        int lvl = App.ProxyMgr.VIPProxy.VIPLevel();
        int maxLvl = App.ProxyMgr.VIPProxy.MaxVIPLevel;
        // The initial pair at max level 12 is 11 and 12, and at level 0 it is 1 and 2. Any other
        // level, such as 5, gives 5 and 6.
        if (lvl == maxLvl)
        {
            _left = lvl - 1 <= 0 ? 1 : lvl - 1;
            _right = lvl;
            View.Init(_left, _right);
        }
        else if (lvl == 0)
        {
            _left = lvl + 1;
            _right = _left + 1;
            View.Init(_left, _right);
        }
        else
        {
            _left = lvl <= 0 ? 1 : lvl;
            _right = lvl + 1;
            View.Init(_left, _right);
        }
        View.leftClickHandler = OnLeftClick;
        View.rightClickHandler = OnRightClick;
        CheckButtonState();
        RefreshVIPLevel();
        View.btnBuyMore.isEnabled = false;
    }

    private void RefreshVIPLevel()
    {
        var lvl = App.ProxyMgr.VIPProxy.VIPLevel();
        ulong curExp = App.ProxyMgr.VIPProxy.CurrentExp(App.ProxyMgr.PlayerProxy.player.vipExperience);
        // This is the threshold of the next level, or the top threshold itself at max level, where
        // CurrentExp also clamps the experience to it.
        ulong needExp = (ulong)(lvl < App.ProxyMgr.VIPProxy.MaxVIPLevel ? GDSKit.vip.GetInstance(lvl + 1).need_recharge_gold :
    GDSKit.vip.GetInstance(App.ProxyMgr.VIPProxy.MaxVIPLevel).need_recharge_gold);
        View.SetCurrentLevel(lvl, curExp, needExp);
    }

    private void OnLeftClick()
    {
        if (_left == 1)
        {
            return;
        }
        _left--;
        _right--;
        View.SetData(_left, _right);
        CheckButtonState();
    }

    private void OnRightClick()
    {
        if (_right == App.ProxyMgr.VIPProxy.MaxVIPLevel)
        {
            return;
        }
        _left++;
        _right++;
        View.SetData(_left, _right);
        CheckButtonState();
    }

    private void CheckButtonState()
    {
        View.leftButton.SetActive(_left != 1);
        View.rightButton.SetActive(_right != App.ProxyMgr.VIPProxy.MaxVIPLevel);
    }

    public override void OnOpened()
    {
        base.OnOpened();
        View.btnBuyMore.isEnabled = true;
    }

    public override void OnBeforeRemove()
    {
        View.btnBuyMore.isEnabled = false;
        base.OnBeforeRemove();
    }
}
