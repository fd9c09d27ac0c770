using System.Linq;
using Skill.Framework;
using UnityEngine;

/// <summary>
/// Компонент, которым можно на время отключить коллизии с заданными коллайдерами
/// </summary>
public class TempIgnoreCollider : MonoBehaviour
{
    private TimeWatch _TW;
    private Collider[] _OtherColliders;
    private Collider _Collider;

    #region INITIALIZATION

    void Start()
    {
        // Fetched in Start. Until then, Disable does nothing.
        _Collider = GetComponent<Collider>();
        // Stays disabled until Disable is called, so Update only polls the timer during an active
        // window.
        enabled = false;
    }

    #endregion

    #region PROCESSING

    void Update()
    {
        if (_TW.IsEnabledAndOver)
        {
            _TW.End();
            enabled = false;

            for (int i = 0; i < _OtherColliders.Length; i++)
            {
                // Destroyed or null entries are skipped when collisions are restored.
                if (_OtherColliders[i])
                {
                    Physics.IgnoreCollision(_Collider, _OtherColliders[i], false);
                }
            }

            // Cleared so finished colliders are not held.
            _OtherColliders = null;
        }
    }

    #endregion

    /// <summary>
    /// Отключить коллизии на время
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="colliders"></param>
    public void Disable(float duration, params Collider[] colliders)
    {
        if (_Collider != null)
        {
            enabled = true;
            // A call within a window adds its colliders to it, and all are restored when it ends.
            _OtherColliders = _OtherColliders == null ? colliders : _OtherColliders.Concat(colliders).ToArray();

            _TW.Begin(duration);

            for (int i = 0; i < colliders.Length; i++)
            {
                Physics.IgnoreCollision(_Collider, colliders[i], true);
            }
        }
    }
}
