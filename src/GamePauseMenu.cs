/*
 * Pause menu used during gameplay. Pausing disables HUD input, shows a blocking overlay and offers
 * a level reset only when a checkpoint exists; exiting reverses those steps and re-enables
 * InputManager. With a gamepad, the configured pause key also counts as a menu press. ResetLevel
 * asks for confirmation before clearing the checkpoint and reloading the scene.
 */
using UnityEngine;
using Skill.Framework.UI;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.ServerControl;
using Skill.Framework.GUI;
using UnityEngine.SceneManagement;

public class GamePauseMenu : PauseMenu
{
    /// <summary>
    /// Hides the base MyInstance with a cast of the shared PauseMenu.Instance. The cast throws if
    /// that instance is a different PauseMenu type.
    /// </summary>
    public static new GamePauseMenu MyInstance { get { return (GamePauseMenu)PauseMenu.Instance; } }

    public GameObject BackBlock;
    public GameObject ResetLevelButton;

    private int _PauseKey;

	protected override void Start()
	{
		base.Start ();
        _PauseKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Pause).Index;
        ResetLevelButton.SetActive(false);
    }

    public void Unpause()
    {
        // Back is called repeatedly until the page stack is empty, which closes every open page.
        while (PageStackCount > 0)
            Back();
    }

    public override void PauseGame()
    {
        base.PauseGame();
        // Reset is offered while the level holds a checkpoint to clear.
        ResetLevelButton.SetActive(Activation.HasCheckPoint);
        PlayerSounds.PlayPause();
        if (Hud.Instance != null)
            Hud.Instance.SetInteractive(false);
        BackBlock.SetActive(true);
    }

    protected override void OnExit()
    {
        base.OnExit();
        InputManager.Instance.enabled = true;
        if (Hud.Instance != null)
            Hud.Instance.SetInteractive(true);
        BackBlock.SetActive(false);
    }

    protected override bool UserPressedMenuButton()
    {
        if (InterstitialManager.IsOnTop)
            return false;
        if (base.UserPressedMenuButton())
            return true;
        if (GlobalSettings.MyInstance.Controller == ControllerType.GamePad && Global.Instance.Settings.IsKeyDown(_PauseKey))
            return true;
        return false;
    }

    public void ResetLevel()
    {
        SharedMenu.Instance.AskDialog.ShowDialog(Localization.GetText("ResetLevel"), Localization.GetText("ResetLevelMsg"), (result) =>
            {
                if (result == DialogResult.Yes)
                {
                    // The menu is closed before the checkpoint is cleared and the current scene is
                    // reloaded.
                    Unpause();
                    SaveGame.ResetCheckPoint();
                    LevelLoader.MyInstance.Loading2(SceneManager.GetActiveScene().name);
                }
            });
    }
}
