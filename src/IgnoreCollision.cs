/*
 * Makes this object's collider skip physics contacts with each collider in Ignores, applying the
 * pairs whenever the component is enabled.
 */
using Skill.Framework;
using UnityEngine;

/// <summary>
/// Игнорировать коллизии с коллайдерами
/// </summary>
public class IgnoreCollision : StaticBehaviour
{
    public Collider[] Ignores;

    private Collider _Collider;

    #region INITIALIZATION

    protected override void GetReferences()
    {
        base.GetReferences();
        _Collider = GetComponent<Collider>();
    }

    protected override void OnEnable()
    {
        // Pairs are set only while this collider and each target are enabled and active; a target
        // that is inactive now is skipped on this enable.
        if (_Collider != null && gameObject.activeInHierarchy && _Collider.enabled && Ignores != null)
        {
            foreach (Collider ignore in Ignores)
            {
                if (ignore != null && ignore.gameObject.activeInHierarchy && ignore.enabled)
                {
                    Physics.IgnoreCollision(_Collider, ignore);
                }
            }
        }

        base.OnEnable();
    }

    #endregion
}
