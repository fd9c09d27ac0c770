using Skill.Framework;
using UnityEngine;

/// <summary>
/// Throws its object along an arc under gravity: Move() starts the arc from where the object is,
/// at Speed along MoveDirection tilted up by Angle degrees. Used by hammers, brick pieces, dead
/// enemies and the flying turtle. The arc ends when the object lands on something below it.
/// </summary>
public class GravityMover : DynamicBehaviour
{
    /// <summary>
    /// Horizontal direction of the throw. It is read every frame, so it can be changed in flight
    /// (Kill sets its x right after Move, FlyTurtle when it turns at a wall).
    /// </summary>
    public Vector3 MoveDirection = Vector3.right;
    public float Speed = 10;
    /// <summary>
    /// Degrees above MoveDirection; 0 throws level, negative throws downward
    /// </summary>
    public float Angle = 45;

    private bool _IsMoving;
    private float _Time;
    private float _StartY;
    private float _V0SinAlpha;
    private float _V0CosAlpha;

    /// <summary>
    /// Start a new arc from the current position with the current Speed and Angle.
    /// </summary>
    public void Move()
    {
        float alpha = Angle * Mathf.Deg2Rad;
        _V0SinAlpha = Speed * Mathf.Sin(alpha);
        _V0CosAlpha = Speed * Mathf.Cos(alpha);
        _Time = 0;
        _StartY = transform.position.y;
        _IsMoving = true;
        enabled = true;
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;

        if (_IsMoving)
        {
            // x moves by v0·cos(a) along MoveDirection; y = y0 + v0·sin(a)·t + g·t²/2 from the
            // start of the arc, so it does not drift.
            float dt = Time.deltaTime;
            _Time += dt;
            Vector3 pos = transform.position + MoveDirection * (_V0CosAlpha * dt);
            pos.y = _StartY + (0.5f * Physics.gravity.y * _Time + _V0SinAlpha) * _Time;
            transform.position = pos;
        }

        base.Update();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Landing (a contact below while coming down) ends the arc where the object is.
        if (_IsMoving && collision.contacts.Length > 0 && CollisionDirection.IsDown(collision.contacts[0]))
        {
            if (_V0SinAlpha + Physics.gravity.y * _Time <= 0)
                _IsMoving = false;
        }
    }

    private void OnDisable()
    {
        // A pooled object starts still when it is spawned again.
        _IsMoving = false;
    }
}
