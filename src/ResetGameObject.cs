using UnityEngine;

/// <summary>
/// Объект, отключающийся при запуске игры без сброса
/// </summary>
public class ResetGameObject : MonoBehaviour
{

    #region INITIALIZATION

    void Awake()
    {
        // Deactivated in Awake unless the game started with a reset.
        if (!GlobalSettings.ResetGame)
        {
            gameObject.SetActive(false);
        }
    }

    #endregion
}
