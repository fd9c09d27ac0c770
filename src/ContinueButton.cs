using UnityEngine;

public class ContinueButton : MonoBehaviour
{
    /// <summary>
    /// Jumps to the result hud.
    /// </summary>
    public void Click()
    {
        // Only activates the result panel; no other hud state changes.
        Hud.Instance.ResultPanel.SetActive(true);
    }
}
