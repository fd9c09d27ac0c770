using Skill.Framework;
using Skill.ServerControl;

/// <summary>
/// Buys coin packages of GameDatabase.Market with money. The product id and item id of a package
/// are its MarketCoinPackage name; a verified purchase adds the package's coins.
/// </summary>
public class IAP : Skill.Plugins.BaseIAP
{
    public static IAP MyInstance { get { return Instance as IAP; } }

    public void Buy(MarketCoinPackage id)
    {
        Purchase(id.ToString(), id.ToString());
    }

    /// <summary>
    /// The coins that the coin store's row shows: the database package's during a sale of it, else
    /// the server's package (PriceManager) where there is one.
    /// </summary>
    protected override void OnPurchased(string itemId, string productId)
    {
        foreach (var package in GameDatabase.Instance.Market.Packages)
        {
            if (package.Id.ToString() != itemId)
                continue;

            int coins = package.Coins + package.Plus;
            var info = PriceManager.GetPackage(itemId);
            if (info != null && !PriceManager.HasOff(itemId))
                coins = info.Credits + info.Extra;

            SaveGame.AddCoin(coins);
            SaveGame.Instance.Save();
            if (SharedMenu.Instance != null)
                SharedMenu.Instance.TransactionDialog.ShowDialog(Localization.GetText("TransactionSuccess"), Format.Convert(coins), SharedMenu.Instance.CoinIcon);
            return;
        }
        UnityEngine.Debug.LogError("Invalid packageId : " + itemId);
    }
}
