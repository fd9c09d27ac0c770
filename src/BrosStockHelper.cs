using Skill.Framework;
using UnityEngine;

/// <summary>
/// When the grounded Bros stays at exactly the same position for 9 consecutive running frames, its
/// floor is re-detected (not while it jumps: it stands still before rising, on the floor it left).
/// </summary>
[RequireComponent(typeof(Bros))]
public class BrosStockHelper : DynamicBehaviour
{
    private const int Count = 8;

    private Bros _Bros;

    private Vector3 _PrePosition;

    private int _FixedPositionCounter;

    protected override void Awake()
    {
        base.Awake();
        _Bros = GetComponent<Bros>();
        if (_Bros == null)
        {
            enabled = false;
        }
        _FixedPositionCounter = Count;
        _PrePosition = Vector3.zero;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _FixedPositionCounter = Count;
    }

    protected override void Update()
    {
        base.Update();

        // Pause control
        if (Time.timeScale > 0.9f)
        {
            // Only frames with timeScale near 1 are counted, so pause or slow motion neither
            // advances nor resets the counter.
            if (_Bros.IsGrounded && transform.position == _PrePosition)
            {
                _FixedPositionCounter--;

                // The counter runs from 8 down to -1, so the ninth unchanged frame triggers
                // DetectLevel and the count restarts.
                if (_FixedPositionCounter < 0)
                {
                    _Bros.DetectLevel();
                    _FixedPositionCounter = Count;
                }
            }
            else
            {
                _FixedPositionCounter = Count;
            }
            _PrePosition = transform.position;
        }
    }
}
