using UnityEngine;
using Skill.Framework;

/// <summary>
/// Flying turtle that flies back and forth along x, from its start to Width beyond it (Width may
/// be negative), turning to face where it goes. A hit drops a walking Turtle. The score, the hit
/// (FallDirection 0: the turtle drops facing away), the death and Threshold are those of
/// TurtleFly, its vertical sibling, whose height bob it skips.
/// </summary>
public class TurtleFlyHorizontal : TurtleFly
{
    /// <summary>
    /// Distance flown from the start along x.
    /// </summary>
    public float Width = 4f;
    public SmoothingParameters OutSmoothing = new SmoothingParameters();
    public SmoothingParameters BackSmoothing = new SmoothingParameters();

    private float _StartX;
    private bool _IsGoingOut;
    private Smoothing _Offset;
    private SmoothingParameters _Smoothing;

    protected override void Start()
    {
        base.Start();
        _StartX = transform.position.x;
        _Offset.Reset(0);
        GoOut();
    }

    private void GoOut()
    {
        _IsGoingOut = true;
        _Offset.Target = Width;
        _Smoothing = OutSmoothing;
        SetFaceDirection(Width < 0 ? -1 : 1, false);
    }

    private void GoBack()
    {
        _IsGoingOut = false;
        _Offset.Target = 0;
        _Smoothing = BackSmoothing;
        SetFaceDirection(Width < 0 ? 1 : -1, false);
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (!IsDead)
        {
            _Offset.Update(_Smoothing);
            // Turns near either end, as TurtleFly does with its height.
            if (_IsGoingOut)
            {
                if (Mathf.Abs(_Offset.Target - _Offset.Current) < Threshold)
                {
                    GoBack();
                }
            }
            else if (Mathf.Abs(_Offset.Current) < Threshold)
            {
                GoOut();
            }

            // Written straight to the transform; no rigidbody movement takes place.
            Vector3 position = transform.position;
            position.x = _StartX + _Offset.Current;
            transform.position = position;
        }
        base.Update();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 1f, 0.4f);
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(Width, 0, 0));
    }
}
