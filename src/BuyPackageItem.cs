using Skill.Framework;
using Skill.Framework.GUI;
using Skill.Framework.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents an item in buy packages page.
/// </summary>
public class BuyPackageItem : BuyItem
{
    /// <summary>
    /// Gets buy index in packages database.
    /// </summary>
    public int Index;
    /// <summary>
    /// Gets buy package state.
    /// </summary>
    public bool Mushroom;
    /// <summary>
    /// Gets package price label.
    /// </summary>
    public Text Price;
    /// <summary>
    /// Gets package count label.
    /// </summary>
    public Text Count;
    /// <summary>
    /// Gets actual price of item.
    /// </summary>
    private int _Price;
    /// <summary>
    /// Gets actual count of item.
    /// </summary>
    private int _Count;

    /// <summary>
    /// Index selects from Mushrooms when Mushroom is set, else from Lifes. It must be in range of
    /// that array.
    /// </summary>
    private void Start()
    {
        if (Mushroom)
        {
            _Price = GameDatabase.Instance.Mushrooms[Index].Coins;
            _Count = GameDatabase.Instance.Mushrooms[Index].Count;
        }
        else
        {
            _Price = GameDatabase.Instance.Lifes[Index].Coins;
            _Count = GameDatabase.Instance.Lifes[Index].Count;
        }

        Price.text = Format.Convert(_Price);
        Count.text = Format.Convert(_Count);

        UpdateState();
    }

    /// <summary>
    /// Updates buy item states.
    /// </summary>
    protected override void UpdateState()
    {
        base.UpdateState();

        if (SaveGame.MyInstance.Profile.ActiveAccount != null)
        {
            // Buying is disabled while the account has an infinite supply of the item this entry
            // sells.
            if ((SaveGame.MyInstance.Profile.ActiveAccount.InfiniteLife && !Mushroom) || (SaveGame.MyInstance.Profile.ActiveAccount.InfiniteMushroom && Mushroom))
            {
                UpdateBuyButton(false);
                return;
            }
        }

        UpdateBuyButton(true);
    }

    public void Buy()
    {
        // The balance is checked only after the player confirms, against the same _Price shown in
        // the message.
        SharedMenu.Instance.CostDialog.ShowDialog(Localization.GetText("Buy"), string.Format(Localization.GetText("CostMsgFormat"), _Price), result =>
           {
               if (result == DialogResult.Yes)
               {
                   // If coins fall short, nothing is deducted and the coin store opens instead.
                   if (SaveGame.Coins >= _Price)
                   {
                       // Coins are deducted before the items are granted. The single save
                       // afterwards stores both.
                       SaveGame.AddCoin(-_Price, true);

                       if (Mushroom)
                       {
                           SaveGame.AddMushroom(_Count);
                           UISounds.PlayMushroom();
                       }
                       else
                       {
                           SaveGame.AddLife(_Count);
                           UISounds.PlayLife();
                       }

                       Skill.Framework.IO.SaveGame.Instance.Save();
                   }
                   else
                   {
                       SharedMenu.Instance.ActiveMenu.ShowPage(SharedMenu.Instance.BuyCoin);
                   }
               }
           });
    }
}
