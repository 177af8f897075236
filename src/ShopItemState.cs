/// <summary>
/// Saved as an int; an unsaved key reads 0, which is None (locked).
/// </summary>
public enum ShopItemState
{
    None = 0,
    Avaliable
}
