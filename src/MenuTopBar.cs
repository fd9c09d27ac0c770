using Skill.Framework.UI;
using UnityEngine;

/// <summary>
/// نوار بالای منو که برای رفتن به صفحات منو دکمه هایی دارد
/// </summary>
public class MenuTopBar : MonoBehaviour
{
    /// <summary>
    /// منو
    /// </summary>
    public MenuManager Menu;

    /// <summary>
    /// نمایش صفحه فروشگاه قارچ
    /// </summary>
    public void ShowStoreMushroom()
    {
        // Store shortcuts work only from StartPage with no dialog open, so the store is never
        // opened over another page.
        if (Menu.TopDialog == null && Menu.TopPage != null && Menu.TopPage.name == "StartPage")
        {
            Menu.ShowPage(SharedMenu.Instance.Store);
            SharedMenu.Instance.Store.MushroomHighLight.Show();
            // Logged only when the page actually opens.
            Skill.Piwik.PiwikTracker.TrackEvent("Screen", "Store", string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// نمایش صفحه فروشگاه جان
    /// </summary>
    public void ShowStoreLife()
    {
        if (Menu.TopDialog == null && Menu.TopPage != null && Menu.TopPage.name == "StartPage")
        {
            Menu.ShowPage(SharedMenu.Instance.Store);
            SharedMenu.Instance.Store.LifeHighLight.Show();
            Skill.Piwik.PiwikTracker.TrackEvent("Screen", "Store", string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// نمایش صفحه خرید سکه
    /// </summary>
    public void ShowBuyCoin()
    {
        // BuyCoin opens from any page, but never while it is already in the menu stack.
        if (Menu.TopDialog == null && Menu.IsInStack(SharedMenu.Instance.BuyCoin) == false)
        {
            Menu.ShowPage(SharedMenu.Instance.BuyCoin);
            Skill.Piwik.PiwikTracker.TrackEvent("Screen", "BuyCoin", string.Empty, string.Empty);
        }
    }
}
