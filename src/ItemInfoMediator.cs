
/// <summary>
/// Fills the item info dialog from an ItemInfoVM that names either an item or a general's fragment.
/// For ITEM it reads the item row for icon and quality, adds the player's owned count, and tells
/// the view whether item_source is non-zero. For FRAGMENT it takes quality from the general's
/// stats, owned fragments from the fragment proxy, and the required count from the name plus
/// _fragment record. Other types build a vo but never pass it to the view.
/// </summary>
public class ItemInfoMediator : Mediator<ItemInfoDialog>
{
    public class ItemInfoVM
    {
        public string name;
        public DropItemVO.DropType type;
    }

    public override void OnOpen(object param)
    {
        base.OnOpen(param);
        

        ItemInfoVM vm = param as ItemInfoVM;

        DropItemVO vo = new DropItemVO(vm.type);

        if (vm.type == DropItemVO.DropType.ITEM)
        {
            GDSKit.item itemJson = App.GDSMgr.Getitem(vm.name);
            int itemCnt = App.ProxyMgr.PlayerItemProxy.GetItemCount(vm.name);

            vo.mItemInfo.itemName = vm.name;
            vo.mItemInfo.iconName = itemJson.item_icon;
            vo.ownCount = itemCnt;
            vo.quality = itemJson.item_quality;
            
            View.SetData(vo, itemJson.item_source != 0);
        }
        else if (vm.type == DropItemVO.DropType.FRAGMENT)
        {
            GDSKit.general_stats genJson = App.GDSMgr.Getgeneral_stats(vm.name);
            GDSKit.general_fragment_state fragJson = App.GDSMgr.Getgeneral_fragment_state(vm.name + "_fragment");

            vo.mGeneralInfo.name = vm.name;
            vo.quality = genJson.general_quality;
            vo.ownCount = App.ProxyMgr.GeneralFragmentProxy.GetFragmentNumberByGeneralName(vm.name);
            vo.count = fragJson.generl_exchange_fragment;
            
            View.SetData(vo,true);
        }
    }
}
