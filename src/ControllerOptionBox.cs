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

        base.OnEnable();
    }
}
