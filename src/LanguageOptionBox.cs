/*
 * Fills the option list from the localization's supported languages and selects the current
 * language when enabled.
 */
using Skill.Framework;
using Skill.Framework.UI;
using UnityEngine;

public class LanguageOptionBox : OptionBox
{
    protected override void OnEnable()
    {
        // Options are built only when none are set and a localization instance exists. Each entry
        // is an enum name, which OnSelectedIndexChanged parses back.
        if ((Options == null || Options.Length == 0) && Localization.HasInstance)
        {
            var languages = Localization.GetSupportedLanguages();
            Options = new string[languages.Length];
            for (int i = 0; i < languages.Length; i++)
                Options[i] = languages[i].ToString();
        }
        // The current language is selected before base.OnEnable runs.
        if (Localization.HasInstance)
            Select(Localization.SelectedLanguage.ToString());

        base.OnEnable();
    }

    /// <summary>
    /// The chosen language is kept in the settings (saved) and selected, which refreshes the
    /// localized components.
    /// </summary>
    protected override void OnSelectedIndexChanged()
    {
        // Enum.Parse throws ArgumentException for an option that is not a Localization.Language
        // name, so options set by hand must match those names.
        var language = (Localization.Language)System.Enum.Parse(typeof(Localization.Language), SelectedOption);
        Global.Instance.Settings.Language = language;
        GlobalSettings.MyInstance.SaveSettings();
        Localization.SelectedLanguage = language;
        base.OnSelectedIndexChanged();
    }
}
