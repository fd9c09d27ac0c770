/*
 * Each frame, copies Source's transform data into this object's RectTransform through a
 * TransformData value, and does nothing while either side is missing.
 */
using Skill.Framework.UI;
using UnityEngine;

/// <summary>
/// Синхронизация параметров трансформации с другим RectTransform
/// </summary>
public class SyncTransform : MonoBehaviour
{
    public RectTransform Source;

    private RectTransform _Rect;
    private TransformData _Data;

    #region INITIALIZATION

    void Awake()
    {
        _Rect = GetComponent<RectTransform>();
    }

    #endregion

    void Update()
    {
        if (Source != null && _Rect != null)
        {
            _Data.CopyFrom(Source);
            _Data.ApplyTo(_Rect);
        }
    }
}
