/*
 * Popup that adds 30 seconds to the level timer, paid for either with coins or by watching a
 * rewarded interstitial.
 */
using Skill.Framework;
using Skill.Framework.UI;
using Skill.ServerControl;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a buy time page to player.
/// </summary>
public class BuyTimePage : PopupPage
{
    /// <summary>
    /// Gets cost text label.
    /// </summary>
    public Text CoinsCost;
    public Button BuyTimeMovieButton;

    public override void Show(bool wasInStack)
    {
        base.Show(wasInStack);
        CoinsCost.text = Format.Convert(GameDatabase.Instance.CoinsFor30Secons);

        // The movie button is only re-checked while it is still interactable, so once a reward
        // disables it, it stays disabled on later Shows.
        if (InterstitialManager.Instance != null && BuyTimeMovieButton.interactable)
        {
            BuyTimeMovieButton.interactable = InterstitialUI.IsBuyTimeEnable;
            BuyTimeMovieButton.GetComponent<DisableImage>().SetEnable(BuyTimeMovieButton.interactable);
        }
    }

    public void BuyTimeByMovie()
    {
        if (InterstitialManager.Instance != null)
        {
            // Only a granted reward adds time, disables the movie button and shows the success
            // dialog.
            InterstitialManager.Instance.Show(InterstitialUI.MyInstance.BuyTimeZone, reward =>
            {
                if (reward)
                {
                    GameTimer.Instance.AddMoreTime(30);
                    BuyTimeMovieButton.interactable = false;
                    BuyTimeMovieButton.GetComponent<DisableImage>().SetEnable(BuyTimeMovieButton.interactable);
                    InfoDialog.Show(null, Localization.GetText("BuyTimeSuccess"), InfoDialog.DialogSize.Small, 0.2f);
                }
            });
        }
    }

    public void BuyTimeByCoin()
    {
        // Without enough coins the coin store opens instead; otherwise coins are deducted and the
        // game saved before the success dialog.
        if (SaveGame.Coins >= GameDatabase.Instance.CoinsFor30Secons)
        {
            SaveGame.AddCoin(-GameDatabase.Instance.CoinsFor30Secons, true);
            GameTimer.Instance.AddMoreTime(30);
            Skill.Framework.IO.SaveGame.Instance.Save();
            InfoDialog.Show(null, Localization.GetText("BuyTimeSuccess"), InfoDialog.DialogSize.Small, 0.2f);
        }
        else
        {
            SharedMenu.Instance.ActiveMenu.ShowPage(SharedMenu.Instance.BuyCoin);
        }
    }
}
