/*
 * Drives an orthographic side-scrolling camera that follows CustomTarget or else the living player
 * at fixed height Y and depth Distance. CurrectPosition is a left bound, and with NotBack
 * following only pushes it right. MaxX caps the right side. GoTo pans to a new x with game time
 * frozen; Update runs that pan instead of following until its timer ends.
 */
using UnityEngine;
using Skill.Framework;

public class PlayerCamera : DynamicBehaviour
{
    ///////////////////////////////////////////////////////////
    #region Static

    public static PlayerCamera Instance { get; private set; }

    #endregion
    ///////////////////////////////////////////////////////////
    #region Members

    public bool NotBack = true;
    public bool LockPlayer = true;
    public float Distance = -10;
    public float Y = 2f;
    public float Smoothing = 3f;
    public Transform CustomTarget;
    
    private Vector3 _Velocity;

    private Camera _Camera;
    public bool FollowPlayer { get; set; }

    public float MaxX { get; set; }

    private float _PreX;
    private float _StartX;
    public float CurrectPosition { get; private set; }

    private TimeWatch _GoTW;

    #endregion
    ///////////////////////////////////////////////////////////
    #region Properties

    public float FrustumHalfWidth
    {
        get
        {
            if (_Camera == null)
                _Camera = GetComponent<Camera>();
            // Gives half the visible width: orthographic size is half the height, scaled by aspect
            // ratio. Size 5 at 1920x1080 gives about 8.9.
            return _Camera.orthographicSize * Screen.width / Screen.height;
        }
    }
    public float FrustumHalfHeight
    {
        get
        {
            if (_Camera == null)
                _Camera = GetComponent<Camera>();
            return _Camera.orthographicSize;
        }
    }

    #endregion
    ///////////////////////////////////////////////////////////
    #region Event

    internal void ResetCamera(float x)
    {
        var p = transform.position;
        // Also moves the left bound, so following cannot pull the camera back behind x.
        CurrectPosition = p.x = x;
        transform.position = p;
    }
    public void GoTo(float x, float time)
    {
        _StartX = CurrectPosition;
        _PreX = CurrectPosition;
        CurrectPosition = x;

        Time.timeScale = 0;
        _GoTW.Begin(time, true);
    }

    protected override void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        base.OnDestroy();
    }
    protected override void Awake()
    {
        Instance = this;
        MaxX = float.MaxValue;
        base.Awake();
        FollowPlayer = true;
    }
    protected override void GetReferences()
    {
        base.GetReferences();
        _Camera = GetComponent<Camera>();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;

        if (_GoTW.IsEnabled)
        {
            var p = transform.position;
            float x = Mathf.Lerp(_StartX, CurrectPosition, _GoTW.Percent);
            // Each frame shifts the camera by the change in the interpolated x, keeping its offset
            // from the bound during the pan. The finish then snaps x exactly to the target.
            p.x += x - _PreX;
            _PreX = x;

            if (_GoTW.IsOver)
            {
                _GoTW.End();
                Time.timeScale = 1;
                p.x = CurrectPosition;
            }

            transform.position = p;
        }
        else if (FollowPlayer)
        {
            FastUpdate();
        }

        base.Update();
    }

    public void FastUpdate()
    {
        // Nothing moves while there is no custom target and the player is missing or dead.
        if (CustomTarget != null || Player.Instance != null && !Player.Instance.IsDead)
        {
            Vector3 pos = CustomTarget != null ? CustomTarget.position : Player.Instance.transform.position;

            pos.z = Distance;
            pos.y = Y;

            // MaxX is applied after the left bound, so it wins if the two cross.
            if (pos.x < CurrectPosition)
                pos.x = CurrectPosition;

            if (pos.x > MaxX)
                pos.x = MaxX;

            if (NotBack)
                CurrectPosition = Mathf.Max(pos.x, CurrectPosition);

            // Easing covers Smoothing * deltaTime of the gap each frame, about 3 * 0.016 = 5
            // percent at 60 frames per second.
            if (!LockPlayer)
                pos.x = Mathf.Lerp(transform.position.x, pos.x, Smoothing * Time.deltaTime);

            transform.position = pos;
        }
    }

    #endregion
    ///////////////////////////////////////////////////////////
}
