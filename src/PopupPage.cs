/*
 * Plays a heart-pounding effect and fades the canvas group when the page is freshly shown or
 * finally hidden. When it was already in the stack, or stays in it, the page just sets full alpha
 * and stops the effect.
 */
using Skill.Framework;
using Skill.Framework.UI;

/// <summary>
/// منشور مدیریت که از فرمول تپش قلب پیروی می کند
/// </summary>
public class PopupPage : InOutPage
{
    /// <summary>
    /// تبدیل ضربانی
    /// </summary>
    HeartPoundingTransform _HeartPounding;

    /// <summary>
    /// به میان آیی
    /// </summary>
    Lerp _AlphaTW;

    protected override void Awake()
    {
        base.Awake();
        _HeartPounding = GetComponent<HeartPoundingTransform>();
    }

    public override void Show(bool wasInStack)
    {
        base.Show(wasInStack);

        if (wasInStack == false)
        {
            Pop();
            _AlphaTW.Begin(0, 1, InDelay, RealTime);
            UISounds.PlayShow();
        }
        else
        {
            Group.alpha = 1;
            _HeartPounding.enabled = false;
        }
    }

    public override void Hide(bool isInStack)
    {
        base.Hide(isInStack);

        if (isInStack == false)
        {
            Pop();
            _AlphaTW.Begin(1, 0, InDelay, RealTime);
            UISounds.PlayHide();
        }
        else
        {
            Group.alpha = 1;
            _HeartPounding.enabled = false;
        }
    }

    private void Pop()
    {
        // Disabling and then re-enabling restarts the effect. Both delays are set to its Duration
        // so the page's in and out timing matches the effect length.
        _HeartPounding.enabled = false;
        _HeartPounding.enabled = true;
        InDelay = _HeartPounding.Duration;
        OutDelay = _HeartPounding.Duration;
    }


    protected override void Update()
    {
        base.Update();
        // Alpha follows the lerp only while it runs. Ending the lerp once it is over keeps later
        // frames from overwriting the alpha set in the stacked case.
        if (_AlphaTW.IsEnabled)
        {
            Group.alpha = _AlphaTW.Value;
            if (_AlphaTW.IsOver)
                _AlphaTW.End();
        }
    }
}
