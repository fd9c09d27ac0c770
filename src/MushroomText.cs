/*
 * Keeps a Text showing the current SaveGame.Mushrooms count, refreshed on each MushroomChanged
 * event.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

/// <summary>
/// نشناگر تعداد قارچ
/// </summary>
public class MushroomText : MonoBehaviour
{
    // -------------------------------------------------------------------------

    /// <summary>
    /// جی یو آی تکست نمایشگر تعداد قارچ
    /// </summary>
    Text _Text;

    // -------------------------------------------------------------------------

    // Use this for initialization
    void Start()
    {
        _Text = GetComponent<Text>();
        SaveGame.MushroomChanged += Changed;
        // This direct call makes the text correct before any change event fires.
        Changed();
    }

    // -------------------------------------------------------------------------

    void OnDestroy()
    {
        // Removes the handler so the static event stops calling into a destroyed component.
        SaveGame.MushroomChanged -= Changed;
    }

    // -------------------------------------------------------------------------

    void Changed()
    {
        _Text.text = Format.Convert(SaveGame.Mushrooms);                
    }

    // -------------------------------------------------------------------------
}
