/*
 * Moves one collider of the Enemy on the same object to a left or right center whenever the
 * enemy's facing changes, so an asymmetric hit shape follows the turn. Start takes the collider at
 * ColliderIndex from Enemy.Colliders, which Enemy fills in GetReferences, and keeps whichever
 * typed reference matches. SetCenter then writes only to that non-null reference.
 */
using UnityEngine;

public class EnemyColliderCenter : MonoBehaviour
{
    public int ColliderIndex;

    public Vector3 CenterLeft;
    public Vector3 CenterRight;

    private Enemy _Enemy;
    private CapsuleCollider _CapsuleCollider;
    private BoxCollider _BoxCollider;
    private SphereCollider _SphereCollider;

    private void Start()
    {
        _Enemy = GetComponent<Enemy>();
        if (_Enemy != null)
        {
            var c = _Enemy.Colliders[ColliderIndex];
            if (c is CapsuleCollider)
                _CapsuleCollider = (CapsuleCollider)c;
            if (c is BoxCollider)
                _BoxCollider = (BoxCollider)c;
            if (c is SphereCollider)
                _SphereCollider = (SphereCollider)c;
            _Enemy.FaceDirectionChanged += new System.Action(Enemy_FaceDirectionChanged);
        }
    }

    private void Enemy_FaceDirectionChanged()
    {
        // A facing of exactly 0 counts as right.
        if (_Enemy.FaceDirectionX < 0)
            SetCenter(this.CenterLeft);
        else
            SetCenter(this.CenterRight);
    }

    private void SetCenter(Vector3 center)
    {
        if (_CapsuleCollider != null)
            _CapsuleCollider.center = center;
        if (_BoxCollider != null)
            _BoxCollider.center = center;
        if (_SphereCollider != null)
            _SphereCollider.center = center;
    }
}
