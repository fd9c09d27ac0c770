/// <summary>
/// Coin packages sold for money; the name is the market's product id and the price key.
/// </summary>
public enum MarketCoinPackage
{
    Coins1,
    Coins2,
    Coins3,
}
