/*
 * Sets up each object spawned by the sky launcher as a non-exploding fire bullet that moves along
 * the launcher's bullet direction.
 */
using UnityEngine;

public class FireBulletLauncher : BaseSkyLauncher
{
    public float BulletSpeed = 2f;
    public float BulletLifeTime = 5f;

    protected override void Initialize(GameObject spawnObject)
    {
        FireBullet fireBullet = spawnObject.GetComponent<FireBullet>();
        // Spawned objects with no FireBullet component are left as they are.
        if (fireBullet != null)
        {
            fireBullet.LifeTime = BulletLifeTime;
            fireBullet.ExplodeOnExpire = false;
            fireBullet.ExplodeOnCollision = false;
            fireBullet.Move(_BulletDirection, fireBullet.transform.position, BulletSpeed, 1f);
        }
    }
}
