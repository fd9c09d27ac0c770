/*
 * When the player stands on the top, a coroutine squeezes the top down to the base with movement
 * and jumping disabled. It then extends the top and launches the player once the top rises past
 * its rest height. Holding jump when compression ends picks HighPower and the high sound instead
 * of LowPower. Top and middle ease toward smoothed targets every Update, and _IsActing allows one
 * run at a time.
 */
using UnityEngine;
using System.Collections;
using Skill.Framework;
using Skill.Framework.Audio;

public class Spring : DynamicBehaviour
{

    ///////////////////////////////////////////////////////////
    #region Members

    public float HighPower = 2.6f;
    public float LowPower = 1.4f;
    public float TopOffset = 2f;
    public float MiddleOffset = 1f;

    public Transform Base;
    public Transform Middle;
    public Transform Top;

    private BoxCollider _BoxCollider;

    public SmoothingParameters Smoothing;

    private float _MiddlePos;
    private float _TopPos;
    private float _BasePos;
    private bool _IsActing;
    private bool _IsRunning;

    private Smoothing _TopY;
    private Smoothing _MiddleY;

    public AudioClip SpringLow;
    public AudioClip SpringHigh;

    private AudioSource _Audio;

    #endregion
    ///////////////////////////////////////////////////////////
    #region Event

    protected override void GetReferences()
    {
        base.GetReferences();
        _Audio = GetComponent<AudioSource>();
    }
    protected override void Start()
    {
        base.Start();

        // Rest heights are taken once. The base is lifted by 0.1 so the compressed top stops just
        // above it.
        _BasePos = Base.position.y + .1f;
        _MiddlePos = Middle.position.y;
        _TopPos = Top.position.y;
        _TopY.Reset(_TopPos);
        _MiddleY.Reset(_MiddlePos);
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;
        _TopY.Update(Smoothing);
        _MiddleY.Update(Smoothing);

        SetY(Top, _TopY.Current);
        SetY(Middle, _MiddleY.Current);

        if (!_IsActing)
        {
            if (IsPlayerOn())
            {
                _IsActing = true;
                // Running is sampled when contact starts and passed to the launch.
                _IsRunning = GameInput.Run;
                StartCoroutine("Act");
            }
        }

        base.Update();
    }

    IEnumerator Act()
    {
        _IsActing = true;
        _MiddleY.Target = _BasePos - MiddleOffset;
        _TopY.Target = _BasePos;

        GameInput.DisableMove = true;
        GameInput.DisableJump = true;

        // While the top sinks, the player is held horizontally within 0.6 of its centre.
        while (_TopY.Current > _BasePos + .02f)
        {
            MakePlayerOnSide();
            yield return null;
        }

        bool spring = GameInput.HoldJump;
        bool jump = false;

        _TopY.Target = _BasePos + TopOffset;
        _MiddleY.Target = _BasePos + MiddleOffset;

        // The launch fires at most once per run. After it, the loop only waits for the top to come
        // within 0.05 of its raised target. Only then are input and rest targets restored.
        while (_TopY.Current < _TopY.Target - .05f)
        {
            if (!jump)
            {
                MakePlayerOnTop();

                if (_TopY.Current > _TopPos)
                {
                    // Movement returns at launch, but jumping stays off until the top has finished
                    // rising.
                    Player.Instance.JumpSpring(spring ? HighPower : LowPower, _IsRunning);
                    GameInput.DisableMove = false;
                    jump = true;
                    if (spring)
                        Global.Instance.PlayOneShot(_Audio, SpringHigh, SoundCategory.FX);
                    else
                        Global.Instance.PlayOneShot(_Audio, SpringLow, SoundCategory.FX);
                }
            }

            yield return null;
        }

        GameInput.DisableMove = false;
        GameInput.DisableJump = false;

        MakePlayerOnTop();
        _MiddleY.Target = _MiddlePos;
        _TopY.Target = _TopPos;
        _IsActing = false;
        yield break;
    }

    private bool IsPlayerOn()
    {
        if (Player.Instance != null && !Player.Instance.IsJumping)
        {
            // Standing means within 0.75 sideways and 0.2 vertically of the top, and never while
            // jumping.
            float halfWidth = 0.75f;
            float halfHeight = 0.2f;
            var playerPos = Player.Instance.transform.position;
            var topPos = Top.position;
            if (playerPos.x > topPos.x - halfWidth && playerPos.x < topPos.x + halfWidth && playerPos.y > topPos.y - halfHeight && playerPos.y < topPos.y + halfHeight)
                return true;
        }
        return false;
    }

    private void SetY(Transform t, float y)
    {
        var p = t.position;
        p.y = y;
        t.position = p;
    }
    private void SetX(Transform t, float x)
    {
        var p = t.position;
        p.x = x;
        t.position = p;
    }

    void MakePlayerOnTop()
    {
        if (Player.Instance != null)
        {
            float offset = 0.05f;
            var playerPos = Player.Instance.transform.position;
            var topPos = Top.position;
            // Only lifts the player, keeping them at least 0.05 above the top.
            if (playerPos.y < topPos.y + offset)
                SetY(Player.Instance.transform, topPos.y + offset);
        }
    }
    void MakePlayerOnSide()
    {
        if (Player.Instance != null)
        {
            float halfWidth = 0.6f;

            var playerPos = Player.Instance.transform.position;
            var topPos = Top.position;
            if (playerPos.x < topPos.x - halfWidth)
                SetX(Player.Instance.transform, topPos.x - halfWidth);
            else if (playerPos.x > topPos.x + halfWidth)
                SetX(Player.Instance.transform, topPos.x + halfWidth);
        }
    }

    #endregion
    ///////////////////////////////////////////////////////////
}
