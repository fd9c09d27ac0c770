using Skill.Framework;
using Skill.Framework.UI;
using UnityEngine;

/// <summary>
/// دیالوگ پاپ - اپ که از فرمول ضربان قلب پیروی میکند
/// </summary>
public class PopupDialog : InOutDialog
{
    /// <summary>
    /// تبدیل ضربانی
    /// </summary>
    HeartPoundingTransform _HeartPounding;
    /// <summary>
    /// زمان سنج شفافیت
    /// </summary>
    Lerp _AlphaTW;
    /// <summary>
    /// صدای اختصاصی دیالوگ
    /// </summary>
    AudioSource _Audio;

    protected override void Awake()
    {
        base.Awake();
        _HeartPounding = GetComponent<HeartPoundingTransform>();
        _Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// The fade length comes from InDelay, which Pop sets to the heartbeat Duration. The shared
    /// show sound plays only when the dialog has no AudioSource of its own.
    /// </summary>
    public override void Show(bool wasInStack)
    {
        base.Show(wasInStack);
        Pop();
        _AlphaTW.Begin(0, 1, InDelay, RealTime);
        if (_Audio == null)
            UISounds.PlayShow();
    }

    public override void Hide(bool isInStack)
    {
        base.Hide(isInStack);
        Pop();
        // The fade-out also uses InDelay, which Pop made equal to OutDelay.
        _AlphaTW.Begin(1, 0, InDelay, RealTime);
        UISounds.PlayHide();
    }

    private void Pop()
    {
        // Turning the component off and on restarts the heartbeat animation.
        _HeartPounding.enabled = false;
        _HeartPounding.enabled = true;
        InDelay = _HeartPounding.Duration;
        OutDelay = _HeartPounding.Duration;
    }

    protected override void Update()
    {
        base.Update();
        Group.alpha = _AlphaTW.Value;
    }
}
