/*
 * Runs the item operation dialog. On open it stores the request, hooks the view's operation
 * callback to ItemOperationHandler, makes long presses on the add and subtract buttons call the
 * same actions as clicks, and fills the view. The handler carries out the chosen buy or use
 * through the player item proxy or the item-use helpers, then closes the dialog.
 */
using proto_structs;

public class ItemOperationMediator : Mediator<ItemOperationDialog> 
{
    private ItemOperationRequest _opRequest;


    public override void OnOpen(object param)
    {
        base.OnOpen(param);

        _opRequest = param as ItemOperationRequest;

        View.operationHandler = ItemOperationHandler;

        // Acts only on the pressed signal; a false value is ignored.
        View.btnAdd.GetComponent<UILongPressButton>().OnLongPress =(pressed)=>
            {
                if (pressed)
                {
                    View.OnAddClick();
                }
            };

        View.btnSubstract.GetComponent<UILongPressButton>().OnLongPress = (pressed) =>
            {
                if (pressed)
                {
                    View.OnSubstractClick();
                }
            };

        View.SetData(_opRequest);
    }

    /// <summary>
    /// Called by the view with the chosen operation and a count. allianceItem is read only for
    /// AllianceBuy and mystery_id only for MysteryBuy, while item must be non-null for Buy and Use.
    /// </summary>
    private void ItemOperationHandler(ItemOperationType opType, GDSKit.item item, uint itemCount,GDSKit.alliance_shop allianceItem = null,int mystery_id = 0)
    {
        switch (opType)
        {
            case ItemOperationType.AllianceBuy:
                {
                    App.ProxyMgr.PlayerItemProxy.BuyAllianceShopItem(allianceItem.ware_id, (int)itemCount);
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                }
                break;
            case ItemOperationType.MysteryBuy:
                {
                    App.ProxyMgr.PlayerItemProxy.BuyMysteryShopItem(mystery_id, (int)itemCount);
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                }
                break;
            case ItemOperationType.Buy:
                {
                    App.ProxyMgr.PlayerItemProxy.BuyItem(item.item_name,(int)itemCount);
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                }
                break;
            case ItemOperationType.Use:
                {
                    // Only resource, general-experience and growth-point items have a use routine
                    // here; any other item type is not used, but the dialog still closes.
                    switch (item.item_type)
                    {
                        case (int)ItemType.Resource:
                        {
                            // 资源类
                            ItemUseFunc.UseResourceItem(item,(int)itemCount);
                            break;
                        }
                        case (int)ItemType.GENERAL_EXP:
                        {
                            ItemUseFunc.UseGeneralExpItem(item,(int)itemCount);
                            break;
                        }
                        case (int)ItemType.GENERAL_GROWTH_POINT:
                        {
                            ItemUseFunc.UseGeneralGrowthPointItem(item,(int)itemCount);
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                }
                break;
            case ItemOperationType.VisitShop:
                {
                    // The dialog closes first, then the payment dialog opens, waiting only for the
                    // animation lock.
                    View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);
                    App.GUIMgr.OpenDialog(GUIDialogId.Payment, null, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
                }
                break;
        }

    }

}
