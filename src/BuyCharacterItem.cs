/*
 * Shows one character's shop entry and sells that character for coins. An unlocked character shows
 * only the check mark. A locked one shows the lock and an info text, and shows the buy button only
 * when the character before it in the Characters order is unlocked. The state refreshes on enable
 * and on every SaveGame coin change; the handler is added in Start and removed in OnDestroy. Buy
 * looks up the price and confirms in the cost dialog; if there are enough coins it unlocks,
 * selects, charges and saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.GUI;
using Skill.Framework.IO;

public class BuyCharacterItem : MonoBehaviour
{
    #region Variables

    public Characters Character;
    public GameObject CheckMark;
    public GameObject Lock;
    public GameObject BuyButton;
    public GameObject Info;

    Text _InfoText;

    #endregion


    void Awake()
    {
        _InfoText = Info.GetComponent<Text>();
    }

    void Start()
    {
        SaveGame.CoinsChanged += new System.Action(SaveGame_CoinsChanged);
    }
    void OnDestroy()
    {
        // A new delegate for the same method on the same object counts as equal, so this removes
        // the handler added in Start.
        SaveGame.CoinsChanged -= new System.Action(SaveGame_CoinsChanged);
    }

    void SaveGame_CoinsChanged()
    {
        UpdateState();
    }

    void OnEnable()
    {
        UpdateState();
    }

    void UpdateState()
    {
        if (SaveGame.IsCharacterUnlocked(Character))
        {
            CheckMark.SetActive(true);
            Lock.SetActive(false);
            Info.SetActive(false);
            BuyButton.SetActive(false);
        }
        else
        {
            Info.SetActive(true);
            CheckMark.SetActive(false);
            Lock.SetActive(true);

            // The first character (value 0) never gets a buy button; its text says it comes after
            // one round.
            if (Character > 0)
            {
                if (SaveGame.IsCharacterUnlocked(Character - 1))
                {
                    BuyButton.SetActive(true);
                    _InfoText.text = Localization.GetText("AfterOneRound");
                }
                else
                {
                    BuyButton.SetActive(false);
                    // The hint names the previous character through a localization key made of its
                    // enum name plus "Name".
                    _InfoText.text = string.Format(Localization.GetText("AfterUnlockFormat"), Localization.GetText((Character - 1).ToString() + "Name"));
                }
            }
            else
            {
                _InfoText.text = Localization.GetText("AfterOneRound");
                BuyButton.SetActive(false);
            }
        }
    }

    public void Buy()
    {
        // Prices start at the second character, so character 1 uses CharacterPrices[0]. The buy
        // button is only shown when Character is above 0.
        int price = GameDatabase.Instance.CharacterPrices[(int)Character - 1];

        SharedMenu.Instance.CostDialog.ShowDialog(
            Localization.GetText("Buy"),
            string.Format(Localization.GetText("CostMsgFormat"), price),

            new System.Action<DialogResult>(result =>
             {
                 if (result == DialogResult.Yes)
                 {
                     if (SaveGame.Coins >= price)
                     {
                         // Unlocking, selecting and charging all happen before the single Save,
                         // and the widgets refresh afterwards.
                         SaveGame.UnlockCharacter(Character);
                         SaveGame.MyInstance.Profile.SelectedCharacter = Character;
                         SaveGame.AddCoin(price * -1, true);
                         SaveGame.Instance.Save();
                         UpdateState();

                         UISounds.PlayBuyCharacter();

                     }
                     else
                     {
                         SharedMenu.Instance.ActiveMenu.ShowPage(SharedMenu.Instance.BuyCoin);
                     }
                 }
             }));
    }
}
