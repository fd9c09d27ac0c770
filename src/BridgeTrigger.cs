using Skill.Framework.Triggers;
using UnityEngine;

/// <summary>
/// Trigger of the castle bridge (a child of BowserBridge, which sets MaxX from the bridge length).
/// When the player enters, the camera stops scrolling at MaxX and the bridge falls.
/// </summary>
public class BridgeTrigger : Trigger
{
    /// <summary>
    /// Rightmost x of the camera once the player has entered.
    /// </summary>
    public float MaxX { get; set; }

    protected override bool OnEnter(Collider other)
    {
        if (PlayerCamera.Instance != null)
            PlayerCamera.Instance.MaxX = MaxX;

        if (BowserBridge.Instance != null && !BowserBridge.Instance.IsBroken)
            BowserBridge.Instance.Fall();

        return true;
    }
}
