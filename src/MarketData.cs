/*
 * Lists coin packages as Inspector-editable data: name, MarketCoinPackage id, coins, price, Plus
 * value and icon.
 */
using UnityEngine;

public class MarketData : MonoBehaviour
{
    public CoinsPackageInfo[] Packages;
}

[System.Serializable()]
public class CoinsPackageInfo
{
    public string Name;
    public MarketCoinPackage Id;
    public int Coins;
    public int Price;
    public int Plus;
    public Sprite Icon;
}
