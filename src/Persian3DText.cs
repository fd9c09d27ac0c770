/*
 * Puts Text, passed through PersianText.Convert, into this object's TextMesh, and does it again
 * whenever the Text field changes, in the editor as well.
 */
using Skill.Framework;
using System;
using System.Text;
using UnityEngine;

[ExecuteInEditMode]
public class Persian3DText : MonoBehaviour
{
    #region Variables

    public string Text;

    TextMesh _Mesh;
    string _PreText;

    #endregion

    void Start()
    {
        _Mesh = GetComponent<TextMesh>();
        UpdateText();
    }

    void UpdateText()
    {
        _Mesh.text = PersianText.Convert(Text);
    }

    void Update()
    {
        // _PreText starts as null, so the first Update converts once more after Start; later
        // frames convert only when Text has changed.
        if(_PreText != Text)
        {
            UpdateText();
            _PreText = Text;
        }
    }
}
