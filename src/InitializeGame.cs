using System.Collections;
using UnityEngine;

/// <summary>
/// Initializer of the first scene: once the save and the game database are loaded, the game
/// counts as loaded (cloud save and save-on-quit may run) and Continue shows its button.
/// </summary>
public class InitializeGame : MonoBehaviour
{
    /// <summary> True once the save and the game database are loaded </summary>
    public static bool GameLoaded { get; private set; }

    public InitGameContinue Continue;

    void Start()
    {
        StartCoroutine(WaitForGame());
    }

    private IEnumerator WaitForGame()
    {
        while (SaveGame.MyInstance == null || SaveGame.MyInstance.Profile == null || GameDatabase.Instance == null)
        {
            yield return null;
        }
        GameLoaded = true;
        if (Continue != null)
        {
            Continue.Allow();
        }
    }
}
