/*
 * Act bumps the box when the player is small and otherwise breaks it. Breaking spawns the break
 * prefab, starts each of its gravity movers, adds the brick score and removes the box. It returns
 * false for a small player and true for any other size, even when no prefab is set.
 */
using UnityEngine;
using Skill.Framework.Managers;

public class BrickBox : QBox
{
    public GameObject BreakPrefab;

    public override bool Act()
    {
        if (Player.Instance.Size == PlayerSize.Small)
        {
            if (Mover != null)
            {
                Mover.Go();
                CheckAbove();
            }
            return false;
        }
        else
        {
            if (BreakPrefab != null)
            {
                CheckAbove();
                var go = CacheManager.Spawn(BreakPrefab, SpawnPosition.position, BreakPrefab.transform.rotation);
                var movers = go.GetComponentsInChildren<GravityMover>();
                foreach (var mover in movers)
                {
                    mover.Move();
                }
                SaveGame.AddScore(ScoreValues.BrickBox);
                DestroySelf();
            }

            return true;
        }
    }
}
