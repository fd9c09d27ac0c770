using Skill.Framework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Delays button click.
/// </summary>
[RequireComponent(typeof(HeartPoundingTransform))]
[RequireComponent(typeof(Button))]
public class DelayButton : MonoBehaviour
{
    /// <summary>
    /// Gets heart pounding.
    /// </summary>
    private HeartPoundingTransform _HeartPounding;
    /// <summary>
    /// Gets delay time watch.
    /// </summary>
    private TimeWatch _DelayTW;
    /// <summary>
    /// Gets button component.
    /// </summary>
    private Button _Button;

    public bool RealTime = true;

    private void Awake()
    {
        _Button = GetComponent<Button>();
        // The Button's own onClick fires immediately. Click fires only after the pulse.
        _Button.onClick.AddListener(GetClicked);

        _HeartPounding = GetComponent<HeartPoundingTransform>();
        _HeartPounding.enabled = false;
    }

    private void GetClicked()
    {
        // Taps during a pending delay are ignored.
        if (_DelayTW.IsEnabled)
            return;

        _HeartPounding.enabled = true;
        enabled = true;
        // Click fires after one HeartPounding Duration.
        _DelayTW.Begin(_HeartPounding.Duration, RealTime);
    }

    /// <summary>
    /// Prepares and triggers click.
    /// </summary>
    void Update()
    {
        if (_DelayTW.IsEnabledAndOver)
        {
            _DelayTW.End();

            // The pulse stops only after Click has been invoked.
            if (Click != null)
                Click.Invoke();

            _HeartPounding.enabled = false;
        }
    }

    /// <summary>
    /// Gets delayed button click.
    /// </summary>
    public Button.ButtonClickedEvent Click;
}
