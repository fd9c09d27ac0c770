using UnityEngine;
using Skill.Framework.Managers;

/// <summary>
/// Data of a level. At level start it clears the level's coins, score and kills, frees the input
/// and brings in the selected character from Resources "Characters/&lt;character&gt;" at its own
/// position.
/// </summary>
public class LevelSettings : MonoBehaviour
{
    public static LevelSettings Instance { get; private set; }

    /// <summary>
    /// Below this height the player dies and objects are removed
    /// </summary>
    public float DeadHeight = -5;
    /// <summary>
    /// The level starts under water
    /// </summary>
    public bool Swim;
    /// <summary>
    /// Particle spawned where a kicked shell hits an enemy
    /// </summary>
    public GameObject HitParticle;

    void Awake()
    {
        Instance = this;
        SaveGame.ResetLevelCoins();
        GameInput.ForceRight = false;
        GameInput.DisableMove = false;
        GameInput.DisableJump = false;

        if (Player.Instance == null)
        {
            string path = string.Format("Characters/{0}", SaveGame.MyInstance.Profile.SelectedCharacter);
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab != null)
                Instantiate(prefab, transform.position, prefab.transform.rotation);
            else
                Debug.LogError("Invalid player resource path");
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void SpawnHitParticle(Vector3 position)
    {
        if (HitParticle != null)
            CacheManager.Spawn(HitParticle, position, HitParticle.transform.rotation);
    }
}
