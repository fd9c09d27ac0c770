/*
 * Base respawn trigger. It records where the scene-placed enemy Instance stands. On entry, or on a
 * Respawn call, it creates a new enemy from Prefab at that spot if the current one is missing or
 * destroyed. Subclasses override Initialize to copy their settings to the new enemy.
 */
using Skill.Framework;
using Skill.Framework.Triggers;
using UnityEngine;

public class RespawnTrigger : Trigger
{
    #region Variables

    public GameObject Prefab;
    public Enemy Instance;

    Vector3 _SpawnPosition;

    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Instance must be assigned before Awake; its position now becomes the spawn point for
        // every later copy.
        _SpawnPosition = Instance.transform.position;
        Unlimite = true;
    }
    protected override bool OnEnter(Collider other)
    {
        Respawn();
        return true;
    }

    public void Respawn()
    {
        if (Prefab != null)
        {
            // A living enemy is not duplicated; a new one is made only when Instance is null or
            // IsDestroyed.
            if (Instance == null || Instance.IsDestroyed)
            {
                // Uses the prefab's own rotation, not this trigger's or the old enemy's.
                Instance = Instantiate(Prefab, _SpawnPosition, Prefab.transform.rotation).GetComponent<Enemy>();
                Initialize(Instance);
            }
        }
    }

    protected virtual void Initialize(Enemy e)
    {
        
    }
}
