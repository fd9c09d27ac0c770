/// <summary>
/// A ModernPad2 variant that only overrides Type, reporting ControllerType.Modern1.
/// </summary>
public class ModernPad3 : ModernPad2
{
    public override ControllerType Type { get { return ControllerType.Modern1; } }
}
