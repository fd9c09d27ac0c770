using Skill.Framework.GUI;
using Skill.ServerControl;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a coins package.
/// </summary>
public class CoinsPackage : MonoBehaviour
{
    /// <summary>
    /// Gets package icon image.
    /// </summary>
    public Image Icon;
    /// <summary>
    /// Gets coins count text label.
    /// </summary>
    public Text CoinsCount;
    /// <summary>
    /// Gets coins price text label.
    /// </summary>
    public Text Price;
    /// <summary>
    /// Gets coins price text label.
    /// </summary>
    public Text PrePrice;
    /// <summary>
    /// Gets off percent text label.
    /// </summary>
    public Text OffPercent;
    /// <summary>
    /// Gets plus text label.
    /// </summary>
    public Text PlusText;
    /// <summary>
    /// Gets off object.
    /// </summary>
    public GameObject Off;
    /// <summary>
    /// Gets plus object.
    /// </summary>
    public GameObject Plus;

    /// <summary>
    /// Gets or sets coins package id.
    /// </summary>
    public MarketCoinPackage PackageId
    {
        // BuyCoinPage sets this at creation. CheckOff uses its string form as the PriceManager
        // key.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets own coin page.
    /// </summary>
    public BuyCoinPage Owner
    {
        get;
        set;
    }

    /// <summary>
    /// Forwards the click to the owning page, which validates the id. Without an Owner the click
    /// does nothing.
    /// </summary>
    public void Buy()
    {
        if (Owner != null)
        {
            Owner.Buy(PackageId);
        }
    }
}
