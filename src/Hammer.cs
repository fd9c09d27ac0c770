/*
 * Keeps the object kinematic and destroys it once it falls below the level's dead height while the
 * game is unpaused.
 */
using UnityEngine;
using Skill.Framework;

public class Hammer : DynamicBehaviour
{
    protected override void Start()
    {
        base.Start();
        _Rigidbody.isKinematic = true;
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;
        if (transform.position.y < LevelSettings.Instance.DeadHeight) DestroySelf();
        base.Update();
    }
}
