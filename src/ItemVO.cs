/*
 * Pairs a shop row and an item row with an owned count; name and desc return the localised texts
 * keyed by item plus item_name plus name or desc, and the static forms do the same for any item
 * row.
 */
using GDSKit;

public class ItemVO
{
    public GDSKit.shop shop;
    public GDSKit.item item;
    public int ownCnt;

    public ItemVO()
    {
    }

    public string name
    {
        get{
            return getName(item);
        }
    }

    public string desc
    {
        get
        {
            return getDesc(item);
        }
    }

    public static string getName(GDSKit.item _item) {
        return DI18n.T("item."+_item.item_name+".name");
    }

    public static string getDesc(GDSKit.item _item) {
        return DI18n.T("item."+_item.item_name+".desc");
    }
}
