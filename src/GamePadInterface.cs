using UnityEngine;

/// <summary>
/// One control scheme of the GamePad (on-screen pads or a physical gamepad): the values GameInput
/// reads.
/// </summary>
public abstract class GamePadInterface : MonoBehaviour
{
    /// <summary>
    /// The controller setting this scheme serves
    /// </summary>
    public abstract ControllerType Type { get; }
    public abstract float Horizontal { get; }
    public abstract float Vertical { get; }
    public abstract bool Jump { get; }
    public abstract bool HoldJump { get; }
    public abstract bool Run { get; }
    public abstract bool Fire { get; }

    protected virtual void Update()
    {
    }
}
