using UnityEngine;

/// <summary>
/// Hides the cloud save button once a Google account is linked.
/// </summary>
public class CloudSaveButton : MonoBehaviour
{
    void OnEnable()
    {
        // Any non-empty GoogleId hides the button each time it is enabled.
        if (!string.IsNullOrEmpty(SaveGame.MyInstance.Profile.GoogleId))
        {
            gameObject.SetActive(false);
        }
    }
}
