/// <summary>
/// Item categories; the value is the item_sort column of item.csv and the name builds the label
/// key and the sprite name.
/// </summary>
public enum ItemSort
{
    general = 1,
    speedup = 2,
    resource = 3,
    war = 4,
}
