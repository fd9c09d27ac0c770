/*
 * Keeps a box collider's center at CenterSmall or CenterBig to match the parent player's size,
 * with every non-small size using CenterBig; it writes only when the size changes.
 */
using UnityEngine;

public class PlayerColliderCenter : MonoBehaviour
{
    public Vector3 CenterSmall;
    public Vector3 CenterBig;

    BoxCollider _BoxCollider;
    Player _Player;
    PlayerSize _Size;

    void Start()
    {
        _Player = GetComponentInParent<Player>();
        _BoxCollider = GetComponent<BoxCollider>();
        _BoxCollider.center = CenterSmall;
        _Size = PlayerSize.Small;
    }
    void Update()
    {
        if (_Size != _Player.Size)
        {
            _Size = _Player.Size;
            _BoxCollider.center = _Size != PlayerSize.Small ? CenterBig : CenterSmall;
        }
    }
}
