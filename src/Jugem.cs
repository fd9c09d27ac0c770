/*
 * Drives a throwing enemy that sits under a Cload parent and lobs TogezoBall objects at intervals.
 * Update runs the throw in two stages: when the interval timer expires it fires the DecideThrow
 * animator trigger and sets a flag, and on a later frame, once the Cload parent is found, it fires
 * the Throw trigger. Pick spawns a ball held at Hand, and Throw releases it in the cloud's facing
 * direction. Neither is called inside this class, and Throw does nothing unless Pick has stored a
 * ball first. The base class's physics-step movement is switched off.
 */
using Skill.Framework;
using UnityEngine;

public class Jugem : Enemy
{
    public GameObject TogezoPrefab;
    public Transform Hand;
    public float ThrowInterval = 2.5f;

    public int MaxTogezo = 4;

    private JugemAnimator _JugemAnimator;
    private TimeWatch _ThrowIntervalTW;

    private bool _ReadyToThrow;
    private Cload _Cload;
    private TogezoBall _Ball;

    private DeadDistance _DeadDistance;

    public override int Score { get { return ScoreValues.Jugem; } }

    public override bool BlockEnemies { get { return false; } }

    protected override bool IgnoreWalls { get { return true; } }

    protected override void Start()
    {
        base.Start();

        _JugemAnimator = GetComponent<JugemAnimator>();

        _FaceDirectionY = -0.1f;
        SetFaceDirection(0, true);

        Vector3 eulerAngles = transform.localRotation.eulerAngles;
        eulerAngles.y = 0;
        transform.localRotation = Quaternion.Euler(eulerAngles);

        // OnEnable runs before Start in Unity, so this replaces the ThrowInterval timer begun
        // there: the first throw after spawning comes after 0.5 s, and later ones after
        // ThrowInterval.
        _ThrowIntervalTW.Begin(0.5f);
    }

    protected override bool LockZ
    {
        get { return false; }
    }

    protected override void GetReferences()
    {
        base.GetReferences();

        _DeadDistance = GetComponent<DeadDistance>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _ThrowIntervalTW.Begin(ThrowInterval);
    }

    public override void OnDie(int scoreFactor = 1)
    {
        // Detaching first keeps the dying body from being carried along with its parent.
        transform.parent = null;

        base.OnDie(scoreFactor);

        _Animator.speed = 1;

        _JugemAnimator.Dead.Set();
    }

    protected override void Update()
    {
        // Cleared every frame, so DeadDistance never stays enabled while this enemy updates.
        _DeadDistance.enabled = false;

        if (Global.IsGamePaused)
        {
            return;
        }

        if (_ThrowIntervalTW.IsEnabledAndOver)
        {
            if (Player.Instance != null && !Player.Instance.IsDead && Togezo.InstanceCount < MaxTogezo)
            {
                _JugemAnimator.DecideThrow.Set();
                _ReadyToThrow = true;
                // Restarting the timer makes IsEnabledAndOver false on the next frame, which
                // routes control into the else branch that fires Throw.
                _ThrowIntervalTW.Begin(ThrowInterval);
            }
        }
        else
        {
            if (_Cload == null)
            {
                _Cload = GetComponentInParent<Cload>();
            }

            if (_Cload != null)
            {
                if (_ReadyToThrow)
                {
                    _ReadyToThrow = false;

                    _JugemAnimator.Throw.Set();
                }
            }
        }

        base.Update();
    }

    protected override void FixedUpdate()
    {
    }

    void Pick()
    {
        if (IsDead)
        {
            return;
        }

        var go = Skill.Framework.Managers.CacheManager.Spawn(TogezoPrefab, Hand.position, Quaternion.identity);
        _Ball = go.GetComponent<TogezoBall>();
        // The ball's own behaviour stays off and it sits on Hand at zero offset, so it follows the
        // hand until Throw releases it; collisions between it and this enemy are ignored.
        _Ball.enabled = false;
        _Ball.transform.parent = Hand;
        _Ball.transform.localPosition = Vector3.zero;
        IgnoreCollision(_Ball.Colliders[0]);
    }

    void Throw()
    {
        if (IsDead)
        {
            return;
        }

        if (_Ball != null)
        {
            _Ball.transform.parent = null;
            // Update sets _Cload before the Throw trigger fires, so the ball takes the cloud's
            // horizontal facing.
            _Ball.SetDirection(_Cload.FaceDirectionX);

            _Ball.Fall();
            _Ball = null;
        }
    }
}
