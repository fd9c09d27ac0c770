using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Changes control type button.
/// </summary>
public class ControlTypeButton : MonoBehaviour
{
    /// <summary>
    /// Gets control type.
    /// </summary>
    public ControllerType Type;
    /// <summary>
    /// Gets selected border.
    /// </summary>
    public Image SelectedBorder;

    public Color Color;
    public Color SelectedColor;

    /// <summary>
    /// Gets selected control type.
    /// </summary>
    private ControllerType _SelectedType;
    /// <summary>
    /// Changes control type.
    /// </summary>
    public void Click()
    {
        // Saved at once. Every ControlTypeButton then notices the change in Update and recolors.
        GlobalSettings.MyInstance.Controller = Type;
        GlobalSettings.MyInstance.SaveSettings();
    }


    private void Start()
    {
        UpdateColor();
    }

    private void Update()
    {
        // Polls the global setting and recolors only when it differs from the last value seen.
        if (_SelectedType != GlobalSettings.MyInstance.Controller)
        {
            UpdateColor();
        }
    }

    private void UpdateColor()
    {
        _SelectedType = GlobalSettings.MyInstance.Controller;

        if (_SelectedType != Type)
        {
            SelectedBorder.color = Color;
        }
        else
        {
            SelectedBorder.color = SelectedColor;
        }
    }
}
