using Skill.Framework;
using UnityEngine;

/// <summary>
/// A piece of the castle bridge. It stays in place until it is enabled (BowserBridge does that
/// piece by piece), then drops: it starts at Speed and speeds up under gravity, and is removed
/// once it has fallen FallDistance.
/// </summary>
public class FallDown : DynamicBehaviour
{
    public float Speed = 2;
    public float FallDistance = 20;

    private float _Velocity;
    private float _StartY;
    private bool _Falling;

    protected override void Awake()
    {
        base.Awake();
        // Idle until BowserBridge enables it.
        enabled = false;
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;

        if (!_Falling)
        {
            _Falling = true;
            _Velocity = -Mathf.Abs(Speed);
            _StartY = transform.position.y;
        }

        _Velocity += Physics.gravity.y * Time.deltaTime;
        Vector3 pos = transform.position;
        pos.y += _Velocity * Time.deltaTime;
        transform.position = pos;

        if (pos.y < _StartY - FallDistance)
            DestroySelf();

        base.Update();
    }
}
