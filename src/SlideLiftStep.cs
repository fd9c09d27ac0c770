/*
 * Moves a platform back and forth along y or x around its start. Its speed eases toward plus or
 * minus Speed, and the target flips once the platform is DeltaMove past the start. Each step's
 * offset is exposed in SlideX and SlideY.
 */
using Skill.Framework;
using UnityEngine;

/// <summary>
/// Площадка, плавно туда-сюда с плавным замедлением.
/// </summary>
public class SlideLiftStep : LiftStep
{
    public bool Vertical = true;
    public float Smoothing = 10f;
    public float DeltaMove = 3f;

    private Vector3 _StartPosition;
    private float _TargetSpeed;
    private float _Speed;

    #region INITIALIZATION

    protected override void Awake()
    {
        base.Awake();

        _StartPosition = transform.position;
    }

    protected override void Start()
    {
        base.Start();

        // Starting at -Speed makes the first sweep go toward the negative axis.
        _TargetSpeed = -Speed;
        _Speed = -Speed;
    }

    #endregion

    #region PROCESSING

    protected virtual void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        Vector3 pos = transform.position;

        float dMove;
        if (Vertical)
        {
            dMove = _StartPosition.y - pos.y;
        }
        else
        {
            dMove = _StartPosition.x - pos.x;
        }

        // dMove is the start minus the current position, so it is positive below or left of the
        // start. Because the speed only eases toward the new target, the platform overshoots
        // DeltaMove before turning.
        if (_TargetSpeed < 0f && dMove >= DeltaMove || _TargetSpeed > 0f && dMove <= -DeltaMove)
        {
            _TargetSpeed = Mathf.Sign(_TargetSpeed) * -1f * Speed;
        }

        // With a 0.02 step and Smoothing 10, each step closes a fifth of the gap to the target
        // speed.
        _Speed = Mathf.Lerp(_Speed, _TargetSpeed, Time.deltaTime * Smoothing);

        if (Vertical)
        {
            SlideY = _Speed * Time.deltaTime;
            SlideX = 0f;
            pos.y += SlideY;
        }
        else
        {
            SlideY = 0f;
            SlideX = _Speed * Time.deltaTime;
            pos.x += SlideX;
        }

        transform.position = pos;

        base.Update();
    }

    #endregion

    private void OnDrawGizmos()
    {
        Vector3 a = transform.position;
        Vector3 b = transform.position;

        // In play mode, the stored start keeps the drawn path fixed while the platform moves.
        if (Application.isPlaying)
        {
            a = _StartPosition;
            b = _StartPosition;
        }

        if (Vertical)
        {
            a.y -= DeltaMove;
            b.y += DeltaMove;
        }
        else
        {
            a.x -= DeltaMove;
            b.x += DeltaMove;
        }


        Gizmos.color = Color.blue;
        Gizmos.DrawLine(a, b);
        Gizmos.DrawSphere(a, 0.1f);
        Gizmos.DrawSphere(b, 0.1f);
    }
}
