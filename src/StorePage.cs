/// <summary>
/// The store popup (lives and mushrooms). Its highlights point at the item the page was opened for.
/// </summary>
public class StorePage : PopupPage
{
    public HighLight LifeHighLight;
    public HighLight MushroomHighLight;
}
