using UnityEngine;

/// <summary>
/// Тестовый объект, отключающийся при запуске игры
/// </summary>
public class TestObject : MonoBehaviour
{

    #region INITIALIZATION

    void Awake()
    {
        // Deactivated on every run, so it only shows in the editor outside play mode.
        gameObject.SetActive(false);
    }

    #endregion
}
