using Skill.Framework;
using UnityEngine;

/// <summary>
/// Вращаться
/// </summary>
public class Rotator : DynamicBehaviour
{
    /// <summary>
    /// По какой оси вращать
    /// </summary>
    public Vector3 Axis = Vector3.up;
    public float Speed = 2f;
    /// <summary>
    /// Относительно своего объекта или мира
    /// </summary>
    public Space RelativeTo;

    #region PROCESSING

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        // Transform.Rotate takes degrees, so Speed is degrees per second.
        transform.Rotate(Axis, Speed * Time.deltaTime, RelativeTo);

        base.Update();
    }

    #endregion
}
