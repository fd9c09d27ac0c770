using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Removes its object (gives it back to the CacheManager) once it is left Distance units behind
/// the camera's left bound or falls below the level's dead height, unless Disabled.
/// </summary>
public class DeadDistance : MonoBehaviour
{
    public float Distance = 15;

    public bool Disabled { get; set; }

    void Update()
    {
        if (Disabled || Global.IsGamePaused) return;

        var pos = transform.position;
        if ((PlayerCamera.Instance != null && pos.x < PlayerCamera.Instance.CurrectPosition - Distance) ||
            (LevelSettings.Instance != null && pos.y < LevelSettings.Instance.DeadHeight))
        {
            CacheManager.DestroyCache(gameObject);
        }
    }
}
