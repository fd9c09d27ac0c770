/*
 * Handles the pause page buttons: opening the shared settings or store page, resuming, or asking
 * before quitting to the main menu.
 */
using Skill.Framework;
using Skill.Framework.GUI;
using Skill.Framework.IO;
using Skill.Framework.UI;

/// <summary>
/// صفحه مکث
/// </summary>
public class PausePage : MenuPage
{
    /// <summary>
    /// نمایش تنظیمات
    /// </summary>
    public void ShowSettings()
    {
        Menu.ShowPage(SharedMenu.Instance.Settings);
    }

    /// <summary>
    /// نمایش فروشگاه
    /// </summary>
    public void ShowStore()
    {
        Menu.ShowPage(SharedMenu.Instance.Store);
    }

    /// <summary>
    /// ادامه کارتون
    /// </summary>
    public void Continue()
    {
        GamePauseMenu.MyInstance.Unpause();
    }

    /// <summary>
    /// خروج
    /// </summary>
    public void Quit()
    {
        // The callback runs when the dialog is answered. Any answer other than Yes leaves the game
        // paused on this page.
        SharedMenu.Instance.AskDialog.ShowDialog(Localization.GetText("Quit", LocalizationGroups.UI), Localization.GetText("QuitMsg", LocalizationGroups.UI), (result) =>
        {
            if (result == DialogResult.Yes)
            {
                // Pops the page and unpauses before loading mainmenu. Input and the HUD pause
                // button are turned off afterwards, and the HUD call is skipped when no Hud
                // exists.
                Menu.Back();
                GamePauseMenu.MyInstance.Unpause();
                LevelLoader.MyInstance.Load2("mainmenu");
                InputManager.Instance.enabled = false;

                if (Hud.Instance != null)
                    Hud.Instance.DisablePause();
            }
        });
    }
}
