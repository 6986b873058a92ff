/// <summary>
/// Describes one tab of an item list: a filter type plus an item sort, with isHot overriding the
/// label. GetDispName returns the common.item_special text when isHot is set, otherwise the text
/// keyed by common.item_ plus the sort's enum name. GetSpriteName builds icon_shop_ plus that same
/// enum name. The static GetFilterTypeName maps Inventory, Store, AllianceShop and MysteryShop to
/// their titles and returns an empty string for any other type.
/// </summary>
public class ItemFilterVO
{
    public ItemFilterType filterType;
    public bool isHot;
    public ItemSort item_sort;

    public ItemFilterVO(ItemFilterType filterType, ItemSort itemSort)
    {
        this.filterType = filterType;
        item_sort = itemSort;
    }

    public string GetDispName()
    {
        if (isHot)
        {
            return DI18n.T("common.item_special");
        }
        else
        {
            return DI18n.T("common.item_" + item_sort.ToString());
        }
    }

    public static string GetFilterTypeName(ItemFilterType inFilterType)
    {
        string inName = string.Empty;
        switch (inFilterType)
        {
            case ItemFilterType.Inventory:
                {
                    inName = DI18n.T("common.item");
                    break;
                }
            case ItemFilterType.Store:
                {
                    inName = DI18n.T("common.store");
                    break;
                }
            case ItemFilterType.AllianceShop:
                {
                    inName = DI18n.T("dialog.alliance_shop.title");
                    break;
                }
            case ItemFilterType.MysteryShop:
                {
                    inName = DI18n.T("dialog.blackmarket.title");
                    break;
                }
            default:
                break;
        }

        return inName;
    }

    // 名字首字母必须大写
    public string GetSpriteName()
    {
        return "icon_shop_" + item_sort.ToString();
    }
}
