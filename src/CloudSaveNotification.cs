/*
 * Single-instance toast for cloud-save results. ShowSucceed and ShowFailed activate it, slide the
 * popup in, set text and colour, and start two timers. After Duration the popup slides out, and
 * after Duration + 3 the object deactivates itself. Instance is cleared on destroy only if it
 * still points here.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.UI;

public class CloudSaveNotification : MonoBehaviour
{
    public InOutTransform Popup;
    public Image Back;
    public Text Text;
    public Color SuccessPopupColor;
    public Color FailedPopupColor;
    public float Duration = 3;

    private TimeWatch _OutTW;
    private TimeWatch _DeactiveTW;

    public static CloudSaveNotification Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    [ContextMenu("Show Succeed")]
    public void ShowSucceed()
    {
        gameObject.SetActive(true);
        Popup.In();
        Text.text = Localization.GetText("CSSucceed");
        Back.color = SuccessPopupColor;
        _OutTW.Begin(Duration, false);
        _DeactiveTW.Begin(Duration + 3, false);
    }

    [ContextMenu("Show Failed")]
    public void ShowFailed()
    {
        gameObject.SetActive(true);
        Popup.In();
        Text.text = Localization.GetText("CSFailed");
        Back.color = FailedPopupColor;
        _OutTW.Begin(Duration, false);
        _DeactiveTW.Begin(Duration + 3, false);
    }

    void Update()
    {
        // Once _DeactiveTW has ended, the next Update deactivates the object; with the default
        // Duration of 3, the popup slides out at 3 s and the object turns off at about 6 s.
        if (_DeactiveTW.IsEnabled)
        {
            if (_DeactiveTW.IsOver)
                _DeactiveTW.End();

            if (_OutTW.IsEnabledAndOver)
            {
                _OutTW.End();
                Popup.Out();
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
