/*
 * Shows one time-limited account package from GameDatabase.Accounts, picked by Index, and lets the
 * player buy it with coins. Start caches the package and its coin price, builds a localized title
 * from its infinite-life and infinite-mushroom flags, and then calls UpdateState. UpdateState
 * reads the saved profile's ActiveAccount. While any account is active, buying is off on this
 * item, and only the item whose Id matches shows the days remaining instead of the price. Buy asks
 * for confirmation in the shared cost dialog. It then takes the coins, stores a new
 * Profile.Account that starts at the current universal time, saves, and refreshes the states.
 */
using Skill.Framework;
using Skill.Framework.GUI;
using Skill.Framework.IO;
using Skill.Piwik;
using Skill.Framework.Numerical;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BuyAccountItem : BuyItem
{
    #region Variables

    /// <summary>
    /// Index into GameDatabase.Instance.Accounts, read once in Start.
    /// </summary>
    public int Index;
    public Text Title;
    public Text Price;
    public Text Remain;

    public GameObject CoinIcon;

    DisableImage _ActiveIndicator;
    GameDatabase.AccountPackage _Account;
    /// <summary>
    /// The package's coin cost, used for the price label and by Buy.
    /// </summary>
    int _Price;

    #endregion

    void Start()
    {
        _ActiveIndicator = GetComponent<DisableImage>();

        _Account = GameDatabase.Instance.Accounts[Index];
        _Price = _Account.Coins;
        Price.text = _Price.Convert();

        // Only these three flag combinations set a title; with neither flag set, Title keeps the
        // text it already has.
        if (_Account.InfiniteLife && _Account.InfiniteMushroom)
        {
            Title.text = string.Format(Localization.GetText("AccountLifeMushFormat"), _Account.Days.Convert());
        }
        else if (_Account.InfiniteLife)
        {
            Title.text = string.Format(Localization.GetText("AccountLifeFormat"), _Account.Days.Convert());
        }
        else if (_Account.InfiniteMushroom)
        {
            Title.text = string.Format(Localization.GetText("AccountMushFormat"), _Account.Days.Convert());
        }
        // Reads _Account, so it must run after _Account is cached above.
        UpdateState();
    }

    protected override void UpdateState()
    {
        base.UpdateState();
        // Any active account turns off this item's buy button, not only an account matching this
        // package.
        if (SaveGame.MyInstance.Profile.ActiveAccount != null)
        {
            UpdateBuyButton(false);

            if (_Account.Id == SaveGame.MyInstance.Profile.ActiveAccount.Id)
            {
                CoinIcon.SetActive(false);
                // The int cast drops the fraction of TotalDays. With Days 30 and a start 2.7 days
                // ago, passedDays is 2 and the label shows 28.
                int passedDays = (int)(UniversalTime.Instance.Now - SaveGame.MyInstance.Profile.ActiveAccount.StartDate.ToSystem()).TotalDays;
                // Mathf.Max keeps the shown count at 1 or more, even once passedDays reaches or
                // passes Days.
                Remain.text = string.Format(Localization.GetText("DayRemain"), Mathf.Max(1, _Account.Days - passedDays).Convert());
                Remain.enabled = true;
                Price.enabled = false;
                _ActiveIndicator.SetEnable(true);
            }
            else
            {
                CoinIcon.SetActive(true);
                Remain.enabled = false;
                Price.enabled = true; 
                _ActiveIndicator.SetEnable(false);
            }
        }
        else
        {
            _ActiveIndicator.SetEnable(false);
            UpdateBuyButton(true);

            CoinIcon.SetActive(true);
            CoinIcon.SetActive(true);
            Remain.enabled = false;
            Price.enabled = true;
        }
    }

    public void Buy()
    {
        // A purchase is refused while ActiveAccount is set, so at most one account is active.
        if (SaveGame.MyInstance.Profile.ActiveAccount != null)
            return;

        SharedMenu.Instance.CostDialog.ShowDialog(
            Localization.GetText("Buy"),
            string.Format(Localization.GetText("CostMsgFormat"), _Price),

        new System.Action<DialogResult>(result =>
        {
            if (result == DialogResult.Yes)
            {
                // The balance is checked when the player answers Yes, not when the dialog opens.
                if (SaveGame.Coins >= _Price)
                {
                    SaveGame.AddCoin(_Price * -1, true);
                    var profile = SaveGame.MyInstance.Profile;
                    // The package fields are copied into the profile, and UpdateState later
                    // matches the saved copy's Id and counts from its StartDate.
                    profile.ActiveAccount = new Profile.Account 
                    { 
                        Id = _Account.Id, 
                        Days = _Account.Days,
                        InfiniteLife = _Account.InfiniteLife,
                        InfiniteMushroom = _Account.InfiniteMushroom,
                        StartDate = new Skill.Framework.IO.DateTime(UniversalTime.Instance.Now)
                    };

                    SaveGame.Instance.Save();

                    // Runs after ActiveAccount is set and saved, so the refresh sees the new
                    // account.
                    UpdateAllStates();

                    PiwikTracker.TrackEvent("Buy", "Account", string.Format("AccoutId {0}", _Account.Id), _Account.Id.ToString());
                }
                else
                {
                    // Without enough coins, the coin shop page opens and nothing is deducted.
                    SharedMenu.Instance.ActiveMenu.ShowPage(SharedMenu.Instance.BuyCoin);
                }
            }
        }));
    }
}
