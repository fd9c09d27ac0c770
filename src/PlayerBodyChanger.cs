/*
 * Plays a flicker when the player switches bodies. Change saves and zeroes the time scale, enables
 * the component and shows the destination mesh. Update then toggles the two bodies every StepTime
 * until StepCount on/off pairs have run. At that point it disables itself and restores the saved
 * time scale.
 */
using UnityEngine;
using Skill.Framework;

public class PlayerBodyChanger : DynamicBehaviour
{
	///////////////////////////////////////////////////////////
	#region Members

    private PlayerBody _SourceBody;
    private PlayerBody _DestBody;
    private int _ChangeDelay;

    private float _SavedTimeScale;

    private int _StepCounter;
    private TimeWatch _StepTW;
    public float StepTime = 0.08f;
    public int StepCount = 5;

	#endregion
	///////////////////////////////////////////////////////////
	#region Event

    protected override void Awake()
    {
        base.Awake();
        enabled = false;
    }
    public void Change(PlayerBody sourceBody, PlayerBody destBody)
    {
        _SavedTimeScale = Time.timeScale;
        Time.timeScale = 0;

        enabled = true;
        _SourceBody = sourceBody;
        _DestBody = destBody;
        _StepCounter = 0;
        // One timer step passes before the first toggle.
        _ChangeDelay = 1;

        destBody.SkinnedMesh.enabled = true;
        sourceBody.SkinnedMesh.enabled = false;

        _StepTW.End();
    }
    protected override void Update()
    {
        if (Global.IsGamePaused) return;

        if (_StepTW.IsOver)
        {
            if (_ChangeDelay > 0)
            {
                _ChangeDelay--;
            }
            else
            {
                _StepCounter ++;
                // Odd counts show the source body and even counts show the destination. With
                // StepCount 5 the run stops at count 10, which is even, so the destination body is
                // left enabled.
                _SourceBody.SetEnable(_StepCounter % 2 == 1);
                _DestBody.SetEnable(_StepCounter % 2 == 0);
            }

            if (_StepCounter / 2 == StepCount)
            {
                _StepTW.End();
                enabled = false;

                Time.timeScale = _SavedTimeScale;
            }
            else
            {
                _StepTW.Begin(StepTime, true);
            }
        }

        base.Update();
    }
	#endregion
	///////////////////////////////////////////////////////////
}
