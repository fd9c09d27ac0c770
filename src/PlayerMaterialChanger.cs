/*
 * Swings a float on the material between 0 and 1 for a timed period, then settles it at a chosen
 * end value. ChangeMaterial sets the start, direction, tint and timer, can freeze time, and
 * enables the component. Update steps the value using real time, so it keeps going while the time
 * scale is zero. Finish writes the end value, sets the time scale to 1 if this run froze it, and
 * disables the component.
 */
using UnityEngine;
using Skill.Framework;

public class PlayerMaterialChanger : DynamicBehaviour
{
	///////////////////////////////////////////////////////////
	#region Members

	public Material Material;

    public Color StarColor = new Color(1f, 0.2f, 0.2f, 1f);
    public float LerpSpeed = 1f;
    public string LerpParamter = "_Lerp";
    public string ColorParamter = "_Color";

    private float _MatDestinationLerp;
    private float _MatLerpValue;
    private int _SpeedDir;
    private bool _FreezTime;

    private TimeWatch _TimerTW;
    private int _LerpID;
    private int _ColorID;
    #endregion
	///////////////////////////////////////////////////////////
	#region Event

    protected override void Awake()
    {
        base.Awake();

        enabled = false;
        // Property IDs are resolved once, so renaming the parameters after Awake has no effect.
        _LerpID = Shader.PropertyToID(LerpParamter);
        _ColorID = Shader.PropertyToID(ColorParamter);
    }
    public void ChangeMaterial(float destinationLerp, float time, bool freezTime, float speed = 1)
    {
        _FreezTime = freezTime;
        if (_FreezTime)
            Time.timeScale = 0;

        enabled = true;

        _Speed = 1;
        _Speed = speed;

        _MatDestinationLerp = Mathf.Clamp01(destinationLerp);
        // The value starts at the mirror of the destination. A destination of 0.8 starts at 0.2
        // and heads up first, since 0.8 > 0.2.
        _MatLerpValue = Mathf.Abs(1 - _MatDestinationLerp);
        _SpeedDir = _MatDestinationLerp > _MatLerpValue ? 1 : -1;

        _TimerTW.Begin(time, true);
        // Resetting the real-time stamp keeps the first delta from spanning the idle period.
        _LastRealTime = Time.realtimeSinceStartup;

        // Timers longer than three seconds tint with StarColor; shorter ones use white.
        if (time > 3)
        {
            SetColor(StarColor);
        }
        else
        {
            SetColor(Color.white);
        }
    }

    private float _LastRealTime;
    private float _Speed;

    protected override void Update()
    {
        if (Global.IsGamePaused) return;

        if (_TimerTW.IsEnabled)
        {
            var delta = Time.realtimeSinceStartup - _LastRealTime;
            _LastRealTime = Time.realtimeSinceStartup ;

            if (_SpeedDir > 0)
            {
                // Each real second moves the value by LerpSpeed * speed, bouncing off 0 and 1.
                _MatLerpValue += (delta * LerpSpeed * _Speed);
                if (_MatLerpValue > 1f)
                {
                    _MatLerpValue = 1f;
                    _SpeedDir = -1;
                }
            }
            else
            {
                _MatLerpValue -= (delta * LerpSpeed * _Speed);
                if (_MatLerpValue < 0f)
                {
                    _MatLerpValue = 0;
                    _SpeedDir = 1;
                }
            }

            // It finishes within one frame's step of the destination (0 and 1 are hit exactly by the
            // clamps above). A zero-length timer finishes on the first frame it is over.
            if (_TimerTW.IsOver && 
                (Mathf.Abs(_MatDestinationLerp - _MatLerpValue) <= delta * LerpSpeed * _Speed || Mathf.Approximately(_TimerTW.Length, 0)))
                Finish();
            else
                SetLerpValue(_MatLerpValue);
        }

        base.Update();
    }
    void Finish()
    {
        _TimerTW.End();
        SetLerpValue(_MatDestinationLerp);

        if (_FreezTime)
            Time.timeScale = 1;

        enabled = false;
    }
    void SetLerpValue(float value)
    {
        Material.SetFloat(_LerpID, value);
    }
    void SetColor(Color color)
    {
        Material.SetColor(_ColorID, color);
    }
    #endregion
	///////////////////////////////////////////////////////////
}
