using UnityEngine;

/// <summary>
/// Marks the tutorial level: while it exists, lives and mushrooms are not spent, the player starts
/// small, the timer does not run and nothing is tracked.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
