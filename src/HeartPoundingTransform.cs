using UnityEngine;

/// <summary>
/// Сердцебиение
/// </summary>
public class HeartPoundingTransform : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Defaults to this object's own transform when left unset.
    /// </summary>
    public Transform Transform;

    /// <summary>
    /// Мы не используем аниматор, чтобы не возится и не создавать новые ассеты.
    /// Изменение размера по анимационной кривой.
    /// </summary>
    public AnimationCurve Scale;

    /// <summary>
    /// Мы используем реальное время, чтобы работать даже на паузе
    /// </summary>
    public bool Realtime = true;
    public bool Loop;

    private float _Timer;
    private float _Duration;
    private Vector3 _DefaultScale;

    #endregion

    #region PROPERTIES

    public float Duration { get { return _Duration; } }

    #endregion

    #region INITIALIZATION

    void Awake()
    {
        if (Transform == null)
        {
            Transform = transform;
        }

        _DefaultScale = Transform.localScale;

        // Duration is the time of the last curve key, so Scale needs at least one key. With none,
        // this index is out of range.
        _Duration = Scale.keys[Scale.length - 1].time;
    }

    void OnEnable()
    {
        Pound();
    }

    void OnDisable()
    {
        // Restores the scale captured in Awake, so a stopped pulse does not leave the object at a
        // curve value.
        Transform.localScale = _DefaultScale;
    }

    #endregion

    #region PROCESSING

    void Update()
    {
        if (Realtime)
        {
            _Timer += Time.unscaledDeltaTime;
        }
        else
        {
            _Timer += Time.deltaTime;
        }

        if (Loop)
        {
            // Removes whole periods so a long frame keeps the phase. For example, with duration
            // 0.5, a timer of 1.2 becomes 0.2.
            while (_Timer > _Duration)
            {
                _Timer -= _Duration;
            }
        }
        else
        {
            if (_Timer > _Duration)
            {
                enabled = false;
                // OnDisable has restored the default scale; the curve must not overwrite it.
                return;
            }
        }

        // The curve value is the absolute uniform scale, not a multiplier of the default scale.
        float scale = Scale.Evaluate(_Timer);
        Transform.localScale = new Vector3(scale, scale, scale);
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Restarts from time zero. OnEnable calls this, so re-enabling also restarts the pulse.
    /// </summary>
    public void Pound()
    {
        enabled = true;
        _Timer = 0f;
    }

    #endregion
}
