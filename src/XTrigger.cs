/*
 * Base for triggers that test the player's position every frame instead of using physics. The test
 * area runs 1 unit to the right of the trigger in x, and from 0.5 below it to Height above it in
 * y. Subclasses implement OnEnter.
 */
using Skill.Framework;
using UnityEngine;

public abstract class XTrigger : MonoBehaviour
{
    /// <summary>
    /// With Unlimit false, the first entry sets _IsTriggered and the test in Update never runs
    /// again, so OnEnter fires once in the object's life.
    /// </summary>
    public bool Unlimit = true;
    public float Height = 3;

    bool _IsTriggered;

    void Update()
    {
        if ((!_IsTriggered || Unlimit) && Player.Instance != null)
        {
            Vector3 playerPos = Player.Instance.transform.position;
            Vector3 triggerPos = transform.position;

            // The bounds are strict, so a player exactly at triggerPos.x is outside.
            if (playerPos.x > triggerPos.x && playerPos.x < triggerPos.x + 1f &&
                playerPos.y > triggerPos.y - 0.5f && playerPos.y < triggerPos.y + Height)
            {
                // Once per entry: while the player stays inside, it does not enter again.
                if (_IsTriggered) return;
                _IsTriggered = true;
                OnEnter();
            }
            else
                _IsTriggered = false;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Vector3 pos = transform.position;
        // The cube is raised by half its height so its base sits at the trigger position.
        pos.y += Height * 0.5f;

        Gizmos.DrawCube(pos, new Vector3(1, Height, 1));
    }

    protected abstract void OnEnter();
}
