/*
 * Sets the Text on each enable to one of two localized UI strings, chosen by whether the profile's
 * selected character is Princess.
 */
using Skill.Framework;
using UnityEngine;
using UnityEngine.UI;

public class PrIsNotHearText : MonoBehaviour
{
    private Text _Text;

    private void Awake()
    {
        _Text = GetComponent<Text>();
    }

    private void OnEnable()
    {
        if (SaveGame.MyInstance.Profile.SelectedCharacter == Characters.Princess)
            _Text.text = Localization.GetText("MarioIsNotHear", LocalizationGroups.UI);
        else
            _Text.text = Localization.GetText("PrIsNotHear", LocalizationGroups.UI);
    }
}
