using System.Collections;
using Skill.Plugins;

/// <summary>
/// Initializer of the first scene and the game's cloud account. Once the save and the game
/// database are loaded it gets a user id (if it has none) and the cloud profile; the game counts
/// as loaded (cloud save and save-on-quit may run) only when the cloud profile was fetched and
/// compared with the local one. Continue shows its button after the attempt in every case.
/// </summary>
public class InitializeGame : CloudInterface
{
    /// <summary>
    /// True once the cloud profile was fetched and applied
    /// </summary>
    public static new bool GameLoaded { get; private set; }

    public InitGameContinue Continue;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(WaitForGame());
    }

    private IEnumerator WaitForGame()
    {
        while (SaveGame.MyInstance == null || SaveGame.MyInstance.Profile == null || GameDatabase.Instance == null)
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(SaveGame.MyInstance.Profile.UserId))
        {
            RequestId();
            while (IsLoading) yield return null;
        }
        if (!string.IsNullOrEmpty(SaveGame.MyInstance.Profile.UserId))
        {
            string content = null;
            LoadFromCloudByIdResult += c => content = c;
            LoadFromCloudById();
            while (IsLoading) yield return null;
            GameLoaded = LoadGame(content);
        }
        if (Continue != null)
        {
            Continue.Allow();
        }
    }
}
