/// <summary>
/// Control scheme, kept as an int in the settings (0 by default); the option box lists the names
/// in this order.
/// </summary>
public enum ControllerType
{
    Classic,
    Modern1,
    GamePad,
}
