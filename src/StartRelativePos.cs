using UnityEngine;

/// <summary>
/// Относительная стартовая позиция на экране
/// </summary>
public class StartRelativePos : MonoBehaviour
{
    public bool Right = true;
    /// <summary>
    /// Отступ от правого или левого края
    /// </summary>
    public float Offset = 3f;

    #region INITIALIZATION

    void Start()
    {
        Vector3 pos = transform.position;

        if (Right)
        {
            // Only x changes. For example, with half width 10 and Offset 3, x is 7, or -7 on the
            // left. PlayerCamera.Instance must exist by Start.
            pos.x = PlayerCamera.Instance.FrustumHalfWidth - Offset;
        }
        else
        {
            pos.x = -PlayerCamera.Instance.FrustumHalfWidth + Offset;
        }

        transform.position = pos;
    }

    #endregion
}
