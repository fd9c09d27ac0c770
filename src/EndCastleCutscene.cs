using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The end of a castle, played when the player reaches the bridge key: the player stops, the
/// bridge falls piece by piece, the boss drops into the lava, the rescued character is shown, and
/// the player walks on to the result panel, as at a flag. Only the last castle (world 8-4, or 12-4
/// in SuperMario2) marks the game finished and saves it.
/// </summary>
public class EndCastleCutscene : MonoBehaviour
{
    /// <summary>
    /// Shown at the end (the rescued character, chosen by its SelectEndCharacter); hidden until then.
    /// </summary>
    public GameObject Ending;
    /// <summary>
    /// Seconds given to the boss to fall into the lava before the ending is shown.
    /// </summary>
    public float FallTime = 2f;
    /// <summary>
    /// Seconds the player walks on before the result panel shows.
    /// </summary>
    public float WalkTime = 2f;

    private bool _Played;

    public static EndCastleCutscene Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        if (Ending != null)
            Ending.SetActive(false);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Play the cutscene; later calls do nothing.
    /// </summary>
    public void Play()
    {
        if (_Played) return;
        _Played = true;
        StartCoroutine(PlayCutscene());
    }

    private IEnumerator PlayCutscene()
    {
        GameInput.ForceRight = false;
        GameInput.DisableMove = true;
        GameInput.DisableJump = true;

        // The boss stops fighting where it stands.
        Bowser bowser = Bowser.Instance;
        if (bowser != null && !bowser.IsDead)
        {
            bowser.AllowFight = false;
            bowser.DeadReady();
        }

        BowserBridge bridge = BowserBridge.Instance;
        if (bridge != null)
        {
            // The BridgeTrigger at the key may have started the collapse already.
            if (!bridge.IsBroken && !IsFalling(bridge))
                bridge.Fall();
            while (bridge != null && !bridge.IsBroken)
                yield return null;
        }

        // With the bridge gone the boss falls (its Kill throws it down; it splashes in the lava).
        if (bowser != null && !bowser.IsDead)
            bowser.OnDie(1);

        yield return new WaitForSeconds(FallTime);

        if (Ending != null)
            Ending.SetActive(true);

        // The last castle is the one whose next level is world1-1 again.
        if (SaveGame.GetNextLevel(SceneManager.GetActiveScene().name) == SaveGame.GetLevelName(1, 1))
        {
            SaveGame.SetGameFinished();
            SaveGame.MyInstance.Save();
        }

        // The player walks on to the rescued character (a StopPlayerTrigger stops the walk).
        GameInput.DisableMove = false;
        GameInput.DisableJump = false;
        yield return Flagpole.WalkToResult(WalkTime);
    }

    private static bool IsFalling(BowserBridge bridge)
    {
        foreach (FallDown piece in bridge.GetComponentsInChildren<FallDown>())
        {
            if (piece.enabled)
                return true;
        }
        return false;
    }
}
