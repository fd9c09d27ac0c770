/*
 * Bumps the object up by Up and then down by Down at Speed units per second, starting on enable or
 * on each Go call. Without DestroyEnd, every bump starts from the height at Awake. With
 * DestroyEnd, a bump starts from the current height and the object is removed when the down leg
 * ends.
 */
using UnityEngine;
using Skill.Framework;

public class UpDownMover : DynamicBehaviour
{
	///////////////////////////////////////////////////////////
	#region Members

    public float Speed;
    public float Up = 0.05f;
    public float Down = 0.05f;
    public bool DestroyEnd;

    float _FirstY;
    float _StartY;
    bool _GoUp;
    bool _GoDown;

    #endregion
	///////////////////////////////////////////////////////////
	#region Event

    protected override void Awake()
    {
        base.Awake();
        _FirstY = transform.position.y;
    }

    protected override void OnEnable()
    {
        Go();
        base.OnEnable();
    }

    public void Go()
    {
        _GoUp = true;
        _GoDown = false;

        if (DestroyEnd)
        {
            _StartY = transform.position.y;
        }
        else
        {
            _StartY = _FirstY;
        }

        enabled = true;
    }
    protected override void Update()
    {
        if (Global.IsGamePaused) return;
        var pos = transform.position;

        if (_GoUp)
        {
            pos.y += Speed *  Time.deltaTime;
            if (pos.y > _StartY + Up)
            {
                pos.y = _StartY + Up;
                // The down leg is measured from the top, so with Up and Down both 0.05 the object
                // returns to where it began.
                _StartY = pos.y;
                _GoUp = false;
                _GoDown = true;
            }
        }
        else if (_GoDown)
        {
            pos.y -= Speed * Time.deltaTime;
            if (pos.y < _StartY - Down)
            {
                pos.y = _StartY - Down;
                // After the down leg the component stays enabled but no longer moves.
                _GoDown = false;
                if (DestroyEnd)
                    DestroySelf();
            }
        }

        transform.position = pos;

        base.Update();
    }
    #endregion
	///////////////////////////////////////////////////////////
}
