/*
 * Shows a once-per-second countdown to the next free life and grants the free lives when the
 * countdown reaches zero. A NextFreeLifeTime whose year is below 1000 counts as no timer running;
 * in that case the text is cleared and the component is disabled.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.Framework.UI;
using UnityEngine.UI;

public class FreeLifeText : MonoBehaviour
{
    private Text _Text;
    private TimeWatch _UpdateTW;

    private void Awake()
    {
        _Text = GetComponent<Text>();
        _Text.text = string.Empty;
        if (!GlobalSettings.ResetGame && SaveGame.Instance != null)
        {
            Check();
        }
    }

    private void Start()
    {
        if (!GlobalSettings.ResetGame)
        {
            if (SaveGame.Lifes < 1 && SaveGame.Coins < GameDatabase.Instance.Lifes[GameDatabase.Instance.Lifes.Length - 1].Coins)
            {
                // The free-life timer starts only when the player has no lives, has fewer coins
                // than the last Lifes entry costs, and no timer is set yet.
                if (SaveGame.MyInstance.Profile.NextFreeLifeTime.Year < System.DateTime.MinValue.Year + 100)
                    SaveGame.MyInstance.StarFreeLife();
            }
        }
    }

    private void Update()
    {
        if (_UpdateTW.IsOver)
        {
            if (SaveGame.MyInstance.Profile.NextFreeLifeTime.Year < 1000)
            {
                Empty();
            }
            else
            {
                Check();
            }
        }
    }

    private void Check()
    {
        Skill.Framework.IO.DateTime nextTime = SaveGame.MyInstance.Profile.NextFreeLifeTime;
        _UpdateTW.Begin(1f);
        if (nextTime.Year > 1000)
        {
            System.TimeSpan span = nextTime.ToSystem() - System.DateTime.Now;
            _Text.text = string.Format(Localization.GetText("FreeLifeDesc"), Format.Time(span.TotalSeconds), SaveGame.FreeLifeCount);
            // With under one second left, the text is cleared and the component disabled before
            // the lives are added, so Update stops and the grant happens once. A time 90 seconds
            // ahead instead shows 90 seconds and keeps ticking.
            if (span.TotalSeconds < 1)
            {
                Empty();
                SaveGame.MyInstance.AddFreeLifes();
                UISounds.PlayLife();
            }
        }
    }

    private void Empty()
    {
        enabled = false;
        _Text.text = string.Empty;
        _UpdateTW.End();
    }
}
