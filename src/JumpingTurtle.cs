/*
 * Moves a turtle enemy along repeated ballistic arcs computed in closed form instead of by the
 * physics engine. ResetMove stores the launch velocity components for an angle, zeroes the flight
 * clock and records the start height. FixedUpdate then places the body at y = startY + v0·sinα·t +
 * ½·g·t² while stepping x at a constant rate. Landing on solid ground relaunches upward at +Angle,
 * and a ceiling hit restarts the fall at -Angle. Each relaunch also resets the animator speed,
 * which Update eases from JumpAnimationSpeed toward DownAnimationSpeed.
 */
using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine;

public class JumpingTurtle : Enemy
{
    public GameObject TurtlePrefab;
    public GameObject DeadPrefab;
    public float JumpAnimationSpeed = 2.5f;
    public float DownAnimationSpeed = 1.25f;
    public SmoothingParameters SpeedSmoothing;
    public bool GoToRight;

    public float Angle = 45f;

    private Smoothing _AnimatorSpeed;
    private float _V0SinAlpha;
    private float _V0CosAlpha;
    private float _Time;
    private float _StartY;
    private Animator[] _Animators;
    private float _Gravity;

    public override int Score { get { return ScoreValues.Turtle * 2; } }

    protected override void GetReferences()
    {
        base.GetReferences();

        _Animators = GetComponentsInChildren<Animator>();
    }

    protected override void Start()
    {
        base.Start();

        if (GoToRight)
        {
            ChangeDirection(true);
        }

        // Starting at -Angle gives a negative sine, so the turtle first falls from its placed
        // height instead of jumping.
        ResetMove(-Angle);
        _Gravity = Physics.gravity.y;
    }

    void ResetMove(float startAngle)
    {
        float angleInRadians = startAngle * Mathf.Deg2Rad;

        // Example with Speed 5 and Angle 45: both components are about 3.54, and with g = -9.81
        // the rise lasts about 0.36 s and peaks about 0.64 units above the start. Cosine is even,
        // so the horizontal rate is the same for +Angle and -Angle.
        _V0SinAlpha = Speed * Mathf.Sin(angleInRadians);
        _V0CosAlpha = Speed * Mathf.Cos(angleInRadians);

        _Time = 0;
        _StartY = transform.position.y;

        _AnimatorSpeed.Reset(JumpAnimationSpeed);
        _AnimatorSpeed.Target = DownAnimationSpeed;
    }

    void SetAnimatorSpeed()
    {
        foreach (Animator anim in _Animators)
        {
            anim.speed = _AnimatorSpeed.Current;
        }
    }

    public override void OnDamage(float damage)
    {
        if (TurtlePrefab != null)
        {
            DisableColliders();
            var go = CacheManager.Spawn(TurtlePrefab, transform.position, transform.rotation);

            Turtle turtle = go.GetComponent<Turtle>();
            // The Turtle is given the reverse of this enemy's facing. Score and the enemy tally
            // are awarded only when TurtlePrefab is set, but the jumping turtle is destroyed
            // either way.
            turtle.SetFaceDirection(-_FaceDirectionX, true);
            turtle.BackOnGround = true;
            SaveGame.AddScore(Score);
            SaveGame.AddEnemy(Type);
            ScoreHud.ShowScore(transform.position, Score, 0.5f);
        }

        DestroySelf();
    }

    public override void OnDie(int scoreFactor = 1)
    {
        if (IsDead)
        {
            return;
        }

        base.OnDie(scoreFactor);

        if (DeadPrefab != null)
        {
            var go = CacheManager.Spawn(DeadPrefab, transform.position, DeadPrefab.transform.rotation);
            Kill kill = go.GetComponent<Kill>();
            kill.Die();
        }

        DestroySelf();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        _AnimatorSpeed.Update(SpeedSmoothing);
        SetAnimatorSpeed();

        base.Update();
    }

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (!IsDead)
        {
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so movement and
            // the flight clock advance once per physics step.
            float movement = _V0CosAlpha * Time.deltaTime;

            _Time += Time.deltaTime;

            Vector3 nextPosition = transform.position + new Vector3(_FaceDirectionX, 0, 0) * movement;
            nextPosition.y = _StartY + (0.5f * _Gravity * _Time + _V0SinAlpha) * _Time;

            Rigidbody.MovePosition(nextPosition);
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if (CollisionDirection.IsDown(collision.contacts[0]))
        {
            if ((collision.collider.tag == "Wall"
                || collision.collider.tag == "Pipe"
                || collision.collider.tag == "Ground"
                || collision.collider.tag == "QBox"))
            {
                ResetMove(Angle);
            }
        }
        else if (CollisionDirection.IsUp(collision.contacts[0]))
        {
            ResetMove(-Angle);
        }
        else
        {
            // Only side contacts reach the base handler; downward contacts with any other tag are
            // dropped.
            base.OnCollisionEnter(collision);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 1, 0.4f);
        Gizmos.DrawCube(transform.position, new Vector3(1, 0.05f, 1));

        GizmosHelper.DrawArrow(transform.position, transform.position + new Vector3(0, 3, 0), 0.8f, 10);
    }
}
