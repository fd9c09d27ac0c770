/*
 * Keeps this object's collider from colliding with the player's CharacterController and
 * CapsuleCollider, each only if present and enabled, applying the rule at start and on every
 * enable.
 */
using UnityEngine;

/// <summary>
/// Игнорировать коллизии с игроком
/// </summary>
public class IgnoreCollisionPlayer : MonoBehaviour
{
    private Collider _Collider;

    #region INITIALIZATION

    void Awake()
    {
        _Collider = GetComponent<Collider>();
    }

    void Start()
    {
        Ignore();
    }

    /// <summary>
    /// OnEnable can run before other objects have finished Awake, so the repeat in Start may still
    /// find a player instance that was missing here.
    /// </summary>
    void OnEnable()
    {
        Ignore();
    }

    #endregion

    private void Ignore()
    {
        if (Player.Instance != null)
        {
            CharacterController collider = Player.Instance.GetComponent<CharacterController>();
            if (collider != null && collider.enabled)
            {
                Physics.IgnoreCollision(_Collider, collider);
            }

            CapsuleCollider capsuleCollider = Player.Instance.GetComponent<CapsuleCollider>();
            if (capsuleCollider != null && capsuleCollider.enabled)
            {
                Physics.IgnoreCollision(_Collider, capsuleCollider);
            }
        }
    }
}
