/*
 * Daily gift button that hides itself once every gift in the database has been given. Otherwise it
 * compares universal time with LastGiftTime and either enables the button or waits out the rest of
 * the 24 hours. Update re-runs setup whenever GiftIndex changes, shows the remaining time once per
 * second, and enables the button when the wait ends. No timing happens while
 * UniversalTime.Instance is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Assets.SimpleAndroidNotifications;
using Skill.Framework.IO;

public class DailyGift : MonoBehaviour
{
    public Text Timer;
    public Button Button;
    public GetGiftDialog GetGiftDialog;
    private HeartPoundingTransform _HeartPounding;
    private TimeWatch _DelayTW;
    private TimeWatch _UpdateTW;
    /// <summary>
    /// One day in seconds: 86400.
    /// </summary>
    private float _Interval = 1 * 24 * 60 * 60;
    private int _PreCheckIndex;

    void Awake()
    {
        _HeartPounding = Button.GetComponent<HeartPoundingTransform>();
    }

    void OnEnable()
    {
        if (SaveGame.MyInstance.Profile.GiftIndex >= GameDatabase.Instance.Gifts.Length)
        {
            gameObject.SetActive(false);
        }
        else
        {
            _PreCheckIndex = SaveGame.MyInstance.Profile.GiftIndex;

            if (UniversalTime.Instance != null)
            {
                // When this check passes, LastGiftTime is set to the UTC time now, so the first
                // gift waits a full day. A reminder is scheduled 10 seconds after it falls due.
                if (SaveGame.MyInstance.Profile.LastGiftTime.Year < System.DateTime.MinValue.Year)
                {
                    var dateTime = new Skill.Framework.IO.DateTime();
                    dateTime.FromSystem(UniversalTime.Instance.Now, false, false);
                    SaveGame.MyInstance.Profile.LastGiftTime = dateTime;

                    NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(_Interval + 10), Localization.GetText("DailyGiftNoteTitle"), Localization.GetText("DailyGiftNote"), new Color(1, 1, 1), NotificationIcon.Message);
                }

                // Example: 20 hours since the last gift is 72000 s, which is under 86400, so the
                // delay is set to 14400 s, or 4 hours.
                var timeSpan = UniversalTime.Instance.Now - SaveGame.MyInstance.Profile.LastGiftTime.ToSystem();

                if (timeSpan.TotalSeconds > _Interval)
                {
                    EnableButton();
                }
                else
                {
                    _DelayTW.Begin((float)(_Interval - timeSpan.TotalSeconds));
                }
            }
        }
    }

    private void EnableButton()
    {
        _HeartPounding.enabled = true;
        Timer.text = string.Empty;
        Button.interactable = true;
        _DelayTW.End();
        _UpdateTW.End();
    }

    void Update()
    {
        // Any change to GiftIndex re-runs the whole setup, including the hide check once the last
        // gift is reached.
        if (_PreCheckIndex != SaveGame.MyInstance.Profile.GiftIndex)
        {
            OnEnable();
        }
        else
        {
            if (_DelayTW.IsEnabled)
            {
                if (_DelayTW.IsOver)
                {
                    _DelayTW.End();
                    EnableButton();
                }
                else
                {
                    DisableButton(_DelayTW.TimeLeft);
                }
            }
        }
    }

    private void DisableButton(float time)
    {
        _HeartPounding.enabled = false;
        Button.interactable = false;

        // _UpdateTW limits the label text to one refresh per second while the button stays
        // disabled.
        if (_UpdateTW.IsOver)
        {
            _UpdateTW.Begin(1);
            Timer.text = Format.Time(time);
        }
    }

    public void GetGift()
    {
        GetGiftDialog.Get();
    }
}
