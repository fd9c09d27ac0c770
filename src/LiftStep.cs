using Skill.Framework;
using UnityEngine;

/// <summary>
/// Ступенька лифта
/// </summary>
public class LiftStep : DynamicBehaviour
{
    /// <summary>
    /// Lift copies its own Speed here when it spawns a step.
    /// </summary>
    public float Speed;

    private Collider _Collider;

    #region PROPERTIES

    public float Thickness
    {
        get;
        private set;
    }

    /// <summary>
    /// На сколько надо переместить игрока по х
    /// </summary>
    public float SlideX
    {
        get;
        protected set;
    }

    /// <summary>
    /// На сколько надо переместить игрока по y
    /// </summary>
    public float SlideY
    {
        get;
        protected set;
    }

    #endregion

    #region INITIALIZATION

    protected override void Awake()
    {
        base.Awake();

        _Collider = GetComponent<Collider>();
        // GetComponent returns the first Collider, which must be a BoxCollider or the cast throws.
        // For example, a size.y of 0.4 gives 0.2.
        Thickness = ((BoxCollider)_Collider).size.y * 0.5f;
    }

    #endregion
}
