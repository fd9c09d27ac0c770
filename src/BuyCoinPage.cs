/*
 * Builds the coin store with one row per market package from the game database, filling in coin
 * count, icon, price and bonus. It then overlays discount or server-side package data from
 * PriceManager. Start creates the rows, and CheckOff does nothing until then because it and
 * OnEnable skip while _Packages is null. Buy checks GlobalSettings.Gen, looks the id up among the
 * configured packages and hands it to IAP. Show restarts a timer that Update uses to refresh the
 * discount countdown title and to re-run CheckOff as the discount ends.
 */
using Skill.Framework;
using Skill.Framework.UI;
using Skill.ServerControl;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyCoinPage : PopupPage
{
    public RectTransform Content;
    public GameObject PackagePrefab;
    public Text OffTitle;

    /// <summary>
    /// _Coins and _Packages are parallel arrays: index i of each describes the same package, which
    /// the fallback branch in CheckOff relies on.
    /// </summary>
    private CoinsPackageInfo[] _Coins;
    private CoinsPackage[] _Packages;
    private TimeWatch _UpdateTW;

    protected override void Start()
    {
        base.Start();

        _Coins = GameDatabase.Instance.Market.Packages;
        _Packages = new CoinsPackage[_Coins.Length];
        for (int i = 0; i < _Coins.Length; i++)
        {
            GameObject go = Instantiate<GameObject>(PackagePrefab);
            _Packages[i] = go.GetComponent<CoinsPackage>();
            _Packages[i].transform.SetParent(Content);
            _Packages[i].PackageId = _Coins[i].Id;
            _Packages[i].Owner = this;
            _Packages[i].CoinsCount.text = Format.Convert(_Coins[i].Coins);
            _Packages[i].Icon.sprite = _Coins[i].Icon;
            _Packages[i].Price.text = Format.ConvertMoney(_Coins[i].Price);
            // PrePrice and Price both start at the database price; CheckOff later replaces Price
            // with the discounted price, so PrePrice keeps the original.
            _Packages[i].PrePrice.text = Format.ConvertMoney(_Coins[i].Price);
            _Packages[i].Plus.SetActive(_Coins[i].Plus > 0);
            _Packages[i].PlusText.text = string.Format(Localization.GetText("PlusTextFormat"), Format.Convert(_Coins[i].Plus));
        }

        CheckOff();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Unity calls OnEnable before Start on the first activation, when _Packages is still null,
        // so that first refresh is left to the CheckOff call at the end of Start.
        if (_Packages != null)
            CheckOff();
    }

    private void CheckOff()
    {
        if (_Packages != null)
        {
            for (int i = 0; i < _Packages.Length; i++)
            {
                var package = _Packages[i];
                var packageId = package.PackageId;

                // PriceManager is keyed by the string form of the package enum id.
                if (PriceManager.HasOff(packageId.ToString()))
                {
                    package.Off.SetActive(true);
                    package.Price.text = Format.ConvertMoney(PriceManager.GetNewPrice(package.PackageId.ToString()));
                    package.OffPercent.text = string.Format(Localization.GetText("OffFormat"), Format.Convert(PriceManager.GetOffPercent(package.PackageId.ToString())));
                }
                else
                {
                    package.Price.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.18f);
                    package.Off.SetActive(false);
                    // Server package info, when present, overrides the count, price and bonus from
                    // the database; PrePrice is not touched in this branch.
                    var info = PriceManager.GetPackage(package.PackageId.ToString());
                    if (info != null)
                    {
                        package.CoinsCount.text = Format.Convert(info.Credits);
                        package.Price.text = Format.ConvertMoney(info.Price);
                        package.Plus.SetActive(info.Extra > 0);
                        package.PlusText.text = string.Format(Localization.GetText("PlusTextFormat"), Format.Convert(info.Extra));
                    }
                    else
                    {
                        // Without server info the row falls back to database values, which also
                        // replaces a discounted price left by an earlier call.
                        _Packages[i].CoinsCount.text = Format.Convert(_Coins[i].Coins);
                        _Packages[i].Price.text = Format.ConvertMoney(_Coins[i].Price);
                        _Packages[i].PrePrice.text = Format.ConvertMoney(_Coins[i].Price);
                        _Packages[i].Plus.SetActive(_Coins[i].Plus > 0);
                        _Packages[i].PlusText.text = string.Format(Localization.GetText("PlusTextFormat"), Format.Convert(_Coins[i].Plus));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear search over the configured packages; returns null when the id is not among them.
    /// </summary>
    private CoinsPackageInfo FindPackageInfo(MarketCoinPackage packageId)
    {
        for (int i = 0; i < _Coins.Length; i++)
        {
            if (_Coins[i].Id == packageId)
                return _Coins[i];
        }

        return null;
    }

    public void Buy(MarketCoinPackage packageId)
    {
        // When Gen is false, an error dialog is shown and no purchase starts.
        if (GlobalSettings.Gen == false)
        {
            InfoDialog.Show(Localization.GetText("Erorr"), Localization.GetText("NotGenuineMsg"), InfoDialog.DialogSize.Medium, 0.1f);
            return;
        }

        var coins = FindPackageInfo(packageId);
        if (coins != null)
        {
            // Only ids present in the database reach IAP; the purchase result is not handled here.
            IAP.MyInstance.Buy(packageId);
        }
        else
            Debug.LogError("Invalid packageId : " + packageId);
    }

    public override void Show(bool wasInStack)
    {
        base.Show(wasInStack);
        // A zero-length timer is due on the next Update, so the countdown title refreshes right
        // after the page is shown.
        _UpdateTW.Begin(0, false);
        if (Skill.Plugins.BaseIAP.Instance != null)
            Skill.Plugins.BaseIAP.Instance.Verify();
    }

    protected override void Update()
    {
        base.Update();

        // The timer is one-shot; it is ended here and each countdown branch below restarts it.
        if (_UpdateTW.IsEnabledAndOver)
        {
            _UpdateTW.End();

            if (PriceManager.HasOff())
            {
                TimeSpan ts;

                // Synced universal time is preferred, with the local clock converted to UTC as the
                // fallback.
                if (UniversalTime.Instance != null && UniversalTime.Instance.IsSynced)
                    ts = PriceManager.EndCurrentOff - UniversalTime.Instance.Now;
                else
                    ts = PriceManager.EndCurrentOff - DateTime.Now.ToUniversalTime();

                // For example, 2h 5m 30s left gives TotalHours 2.09, so the first format shows 2
                // and 5; with 45m left, the second format shows minutes only.
                if (ts.TotalMinutes >= 1)
                {
                    if (ts.TotalHours >= 1)
                        OffTitle.text = string.Format(Localization.GetText("CoinStoreOffFormat"), (int)ts.TotalHours, ts.Minutes);
                    else
                        OffTitle.text = string.Format(Localization.GetText("CoinStoreOffFormat2"), ts.Minutes);

                    // The wait is the leftover seconds, 30 in the example above, so the next
                    // refresh lands near the next minute change.
                    _UpdateTW.Begin(ts.Seconds, false);
                }
                else
                {
                    // Under one minute, seconds are shown and the timer ticks every second.
                    OffTitle.text = string.Format(Localization.GetText("CoinStoreOffFormat3"), ts.Seconds);
                    _UpdateTW.Begin(1, false);

                    // In the last seconds the rows are re-checked so they drop the discount
                    // display as it ends.
                    if (ts.Seconds < 2)
                    {
                        CheckOff();
                    }
                }
            }
            else
            {
                // Without a discount, the rows are refreshed and the title cleared; the timer is
                // not restarted, so this runs once per Show.
                CheckOff();
                OffTitle.text = string.Empty;
            }
        }
    }
}
