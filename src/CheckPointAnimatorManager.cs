/*
 * Exposes a Water boolean and a Swing trigger for checkpoint animation, both built in the
 * CreateParameters override.
 */
using Skill.Framework;

public class CheckPointAnimatorManager : Skill.Framework.AnimatorManager
{
    public AnimatorManager.BooleanParameter Water { get; private set; }
    public AnimatorManager.TriggerParameter Swing { get; private set; }

    protected override void CreateParameters()
    {
        Water = CreateBooleanParameter("Water");
        Swing = CreateTriggerParameter("Swing");
    }
}
