/*
 * Puts Text, passed through PersianText.Convert, into this object's GUIText at Start, and again
 * whenever the field changes, in the editor as well.
 */
using Skill.Framework;
using System;
using System.Text;
using UnityEngine;

[ExecuteInEditMode]
public class PersianGUIText : MonoBehaviour
{
    #region Variables

    public string Text;

    GUIText _GUIText;
    string _PreText;

    #endregion

    void Start()
    {
        _GUIText = GetComponent<GUIText>();
        UpdateText();
    }

    void UpdateText()
    {
        _GUIText.text = PersianText.Convert(Text);
    }

    void Update()
    {
        // Comparing with the last applied string limits the conversion to frames where Text was
        // edited.
        if(_PreText != Text)
        {
            _PreText = Text;
            UpdateText();
        }
    }
}
