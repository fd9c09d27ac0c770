using Skill.Framework;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's scene loader. Load fades the FadeScreen; Load2 and Loading2 close the hole of the
/// HoleFadeScreen first (the FadeScreen when there is none), Loading2 then goes through the
/// loading scene.
/// </summary>
public class LevelLoader : SceneLoadManager
{
    public static LevelLoader MyInstance { get { return (LevelLoader)Instance; } }

    /// <summary>
    /// Close the hole, then load the scene directly
    /// </summary>
    public void Load2(string sceneName)
    {
        if (IsLoading) return;
        StartLoad(sceneName, false, HoleFadeOut());
    }

    /// <summary>
    /// Close the hole, then load the level through the loading scene
    /// </summary>
    public void Loading2(string levelName)
    {
        if (IsLoading) return;
        StartLoad(levelName, true, HoleFadeOut());
    }

    /// <summary>
    /// Continue with the level after the one being played (after a scene that is no level, the
    /// continue level) and load it.
    /// </summary>
    public void LoadNextLevel()
    {
        int world, part;
        string level = SceneManager.GetActiveScene().name;
        if (SaveGame.GetLevelInfo(level, out world, out part))
        {
            SaveGame.ContinueLevel = SaveGame.GetNextLevel(level);
        }
        Loading2(SaveGame.ContinueLevel);
    }

    private float HoleFadeOut()
    {
        if (HoleFadeScreen.Instance == null) return FadeOut();
        HoleFadeScreen.Instance.FadeOut();
        return HoleFadeScreen.Instance.Fading.FadeOutTime;
    }
}
