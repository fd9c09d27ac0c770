/*
 * Daily gift dialog. Show picks the gift at the profile's GiftIndex and displays its coin count,
 * and Get plays a rewarded video whose success calls AddGift. AddGift credits the coins, advances
 * the index, stamps the claim time, schedules a reminder notification and saves.
 */
using UnityEngine;
using Skill.Framework.UI;
using UnityEngine.UI;
using Assets.SimpleAndroidNotifications;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.ServerControl;

public class GetGiftDialog : PopupDialog
{
    public GameObject Coins;
    public GameObject Lifes;
    public GameObject Mushrooms;
    public Text CoinsCount;
    public Text LifesCount;
    public Text MushroomsCount;

    private int _GiftIndex;

    public override void Show(bool wasInStack)
    {
        base.Show(wasInStack);
        _GiftIndex = SaveGame.MyInstance.Profile.GiftIndex;
        // An index outside the Gifts table restarts at 0, so once the last gift is claimed the
        // cycle begins again.
        if (_GiftIndex < 0)
            _GiftIndex = 0;
        if (_GiftIndex >= GameDatabase.Instance.Gifts.Length)
            _GiftIndex = 0;
        var gift = GameDatabase.Instance.Gifts[_GiftIndex];
        CoinsCount.text = Format.Convert(gift.Coins);
        Coins.SetActive(gift.Coins > 0);
        Lifes.SetActive(false);
        Mushrooms.SetActive(false);
    }

    private void AddGift()
    {
        var gift = GameDatabase.Instance.Gifts[_GiftIndex];
        SaveGame.AddCoin(gift.Coins);
        SaveGame.MyInstance.Profile.GiftIndex = _GiftIndex + 1;
        Skill.Framework.IO.DateTime time = new Skill.Framework.IO.DateTime();
        // The claim time comes from UniversalTime when it is present, otherwise from the device
        // clock.
        if (UniversalTime.Instance != null)
            time.FromSystem(UniversalTime.Instance.Now);
        else
            time.FromSystem(System.DateTime.Now);
        SaveGame.MyInstance.Profile.LastGiftTime = time;
        // The reminder fires 86,410 seconds later, which is one day plus ten seconds after the
        // claim.
        if (_GiftIndex < GameDatabase.Instance.Gifts.Length)
            Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(60 * 60 * 24 + 10), Localization.GetText("DailyGiftNoteTitle"), Localization.GetText("DailyGiftNote"), new Color(1, 1, 1), NotificationIcon.Message);
        SaveGame.Instance.Save();
        // The dialog is closed before the transaction confirmation is shown.
        Back();
        SharedMenu.Instance.TransactionDialog.ShowDialog(Localization.GetText("TransactionSuccess"), Format.Convert(gift.Coins), SharedMenu.Instance.CoinIcon);
    }

    public void Get()
    {
        if (InterstitialManager.Instance != null)
        {
            InterstitialManager.Instance.Show(InterstitialUI.MyInstance.DailyGiftZone, (result) =>
            {
                if (result)
                {
                    AddGift();
                }
            });
        }
    }
}
