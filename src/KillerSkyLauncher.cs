/*
 * Configures sky launcher spawns: a spawned Killer gets a 0.2 Z delay offset, and each spawn
 * height is drawn near the player's height, clamped by Buttom and Top.
 */
using System;
using UnityEngine;

public class KillerSkyLauncher : BaseSkyLauncher
{
    protected override void Initialize(GameObject spawnObject)
    {
        var killer = spawnObject.GetComponent<Killer>();
        if (killer != null)
        {
            killer.DelayOffsetZ(0.2f);
        }
    }
    
    protected override float GetNextHeight()
    {
        var startpos = transform.position;
        var playerpos = Player.Instance.transform.position;
        var offsetHeightf = playerpos.y - startpos.y;
        var offsetHeight = Mathf.FloorToInt(offsetHeightf);
        // Example: a player 3.6 above the launcher floors to 3, so the offset is drawn between
        // max(Buttom, 2) and min(Top + 1, 4).
        return startpos.y + UnityEngine.Random.Range(Mathf.Max(Buttom, offsetHeight -1), Mathf.Min(Top + 1, offsetHeight + 1));
    }
}
