/*
 * Forwards this object's collisions to the assigned Player's handler.
 */
using UnityEngine;

public class PlayerCollider : MonoBehaviour
{
    public Player Player;

    private void OnCollisionEnter(Collision collision)
    {
        Player.OnColliderCollide(collision);
    }
}
