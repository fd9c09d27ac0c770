using Skill.Framework.UI;
using System;
using UnityEngine;

public class ControllerOptionBox : OptionBox
{
    protected override void OnEnable()
    {
        // Options are filled from ControllerType names only when empty, before base OnEnable uses
        // them.
        if (Options == null || Options.Length == 0)
        {
            Options = Enum.GetNames(typeof(ControllerType));
        }
        Select(GlobalSettings.MyInstance.Controller.ToString());

        base.OnEnable();
    }

    /// <summary>
    /// The chosen controller is set (the pad follows) and the settings saved.
    /// </summary>
    protected override void OnSelectedIndexChanged()
    {
        GlobalSettings.MyInstance.Controller = (ControllerType)Enum.Parse(typeof(ControllerType), SelectedOption);
        GlobalSettings.MyInstance.SaveSettings();
        base.OnSelectedIndexChanged();
    }
}
