using UnityEngine;

/// <summary>
/// Holds the control schemes of a level (Pads, one object each) and keeps active the one whose
/// Type is GlobalSettings.Controller (the first pad when none matches).
/// </summary>
public class GamePad : MonoBehaviour
{
    public static GamePad Instance { get; private set; }

    public GamePadInterface[] Pads;

    /// <summary>
    /// The active control scheme
    /// </summary>
    public GamePadInterface Interface { get; private set; }

    void Awake()
    {
        Instance = this;
        UpdatePad();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Select the pad of the current controller setting
    /// </summary>
    public void UpdatePad()
    {
        var controller = GlobalSettings.MyInstance.Controller;
        Interface = Pads[0];
        foreach (var pad in Pads)
        {
            if (pad.Type == controller)
            {
                Interface = pad;
                break;
            }
        }
        foreach (var pad in Pads)
            pad.gameObject.SetActive(pad == Interface);
    }
}
