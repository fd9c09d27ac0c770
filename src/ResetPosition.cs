using UnityEngine;

/// <summary>
/// При включении возвращает объект в стартовое локальное положение
/// </summary>
public class ResetPosition : MonoBehaviour
{
    private Vector3 _LocalPosition;

    #region INITIALIZATION

    void Awake()
    {
        // Captured in Awake, so each later OnEnable undoes any movement.
        _LocalPosition = transform.localPosition;
    }

    void OnEnable()
    {
        transform.localPosition = _LocalPosition;
    }

    #endregion
}
