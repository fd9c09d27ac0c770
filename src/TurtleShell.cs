/*
 * A shell that is either lying still or sliding along x. While still, it can be hurt, blocks other
 * enemies and waits Revival seconds before it is replaced by a walking Turtle. A hit toggles the
 * state: the first kicks it away from the player and starts it sliding, and the next stops it.
 * While sliding, FixedUpdate moves it through the rigidbody and OnCollisionEnter kills enemies it
 * runs into, hurting the player on contact. Each kill in a chain pays _Score, then passes it
 * through ScoreValues.ScaleScore for the next kill.
 */
using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine;

/// <summary>
/// Idle, it turns back into a Turtle after Revival seconds. Kicked, it slides, damages the player and
/// kills enemies in a chain.
/// </summary>
public class TurtleShell : Enemy
{
    public GameObject TurtlePrefab;
    public GameObject DeadPrefab;
    public float Revival = 5;

    /// <summary>
    /// Started in Awake and again whenever a sliding shell is stopped, so revival counts from the
    /// last stop; FixedUpdate checks it only while the shell is still.
    /// </summary>
    private TimeWatch _RevivalTW;
    private bool _IsMoving;
    private Rotator _Rotator;
    private Renderer _Renderer;
    /// <summary>
    /// Points for the next enemy this shell kills; Awake sets 500, and ScoreValues.ScaleScore turns
    /// it into the next kill's value after each one.
    /// </summary>
    private int _Score;
    private EnemyStayRedirect _EnemyStayRedirect;

    public bool IsMoving { get { return _IsMoving; } }

    public override int Score
    {
        get { return ScoreValues.TurtleShell; }
    }

    /// <summary>
    /// A sliding shell can't be hurt and doesn't block enemies; a still one does both.
    /// </summary>
    public override bool IsVulnerable
    {
        get { return !_IsMoving; }
    }

    public override bool BlockEnemies
    {
        get { return !_IsMoving; }
    }

    protected override void Awake()
    {
        base.Awake();

        _RevivalTW.Begin(Revival);
        if (_Rotator != null)
        {
            _Rotator.enabled = false;
        }

        _Score = 500;
    }

    protected override void GetReferences()
    {
        base.GetReferences();

        _Rotator = GetComponent<Rotator>();
        _Renderer = GetComponent<Renderer>();
        _EnemyStayRedirect = GetComponent<EnemyStayRedirect>();
    }

    public override void OnDamage(float damage)
    {
        if (_IsMoving)
        {
            // A hit while sliding stops the shell: rotation off, revival timer restarted.
            _IsMoving = false;
            if (_Rotator != null)
            {
                _Rotator.enabled = false;
            }

            _RevivalTW.Begin(Revival);
            SetFaceDirection(_FaceDirectionX, true);
        }
        else
        {
            // Kicked away from the player: with the player at x = 2 and the shell at x = 5, the
            // player is on the left, so the face direction becomes 1 and the shell slides toward
            // +x.
            Vector3 playerPosition = Player.Instance.transform.position;
            if (playerPosition.x < transform.position.x)
            {
                SetFaceDirection(1, true);
            }
            else
            {
                SetFaceDirection(-1, true);
            }

            _IsMoving = true;
            SaveGame.AddScore(ScoreValues.PushTurtleShell);
            SaveGame.AddEnemy(Type);
            ScoreHud.ShowScore(transform.position, ScoreValues.PushTurtleShell, 0.5f);

            if (_Rotator != null)
            {
                _Rotator.enabled = true;
            }
        }
    }

    public override void OnDie(int scoreFactor)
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

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        // The redirect component runs only while the shell slides.
        _EnemyStayRedirect.enabled = _IsMoving;

        if (!IsDead)
        {
            if (_IsMoving)
            {
                // A sliding shell that leaves every camera's view is removed.
                if (!_Renderer.isVisible)
                {
                    DestroySelf();
                }

                float speed = Speed;
                // Airborne it moves at 30% speed: a Speed of 5 gives 1.5 units per second.
                if (!CheckIsGrounded())
                {
                    speed *= 0.3f;
                }

                Rigidbody.MovePosition(transform.position + new Vector3(_FaceDirectionX * Time.deltaTime * speed, 0, 0));
            }
            else if (_RevivalTW.IsOver)
            {
                // Ending the watch before spawning keeps it from firing again; the new Turtle
                // keeps the shell's face direction.
                _RevivalTW.End();
                var go = CacheManager.Spawn(TurtlePrefab, transform.position, transform.rotation);
                Turtle turtle = go.GetComponent<Turtle>();
                turtle.SetFaceDirection(_FaceDirectionX, true);
                DestroySelf();
            }
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if (IsDead)
        {
            return;
        }

        // Only a sliding shell kills enemies. The target must be alive and either block enemies or
        // be another shell.
        if (_IsMoving && collision.collider.tag == "Enemy")
        {
            Enemy enemy = collision.collider.GetComponent<Enemy>();

            if (enemy != null && !enemy.IsDead)
            {
                if (enemy.BlockEnemies || enemy is TurtleShell || enemy is MetShell)
                {
                    if (enemy.enabled)
                    {
                        // The chain's own points are awarded here from _Score, and the hit spawns
                        // a particle at the first contact point.
                        enemy.OnDie(0);
                        SaveGame.AddScore(_Score);
                        SaveGame.AddEnemy(Type);
                        ScoreHud.ShowScore(transform.position, _Score, 0.5f);
                        LevelSettings.Instance.SpawnHitParticle(collision.contacts[0].point);

                        _Score = ScoreValues.ScaleScore(_Score);
                    }
                    else
                    {
                        // A disabled enemy is not killed; the shell removes itself only if it is
                        // off screen.
                        if (!_Renderer.isVisible)
                        {
                            DestroySelf();
                        }
                    }
                }
            }
        }
        else if (_IsMoving && collision.collider.tag == "Player")
        {
            if (collision.collider.gameObject == Player.Instance.gameObject)
            {
                Player.Instance.OnDamage();
            }
        }
        else
        {
            // Reached by a still shell, or by a sliding one touching something tagged neither
            // Enemy nor Player. Enemy-only walls are passed through, and a side hit on a wall
            // reverses the shell with a bump sound.
            if (Layers.IsEnemyWall(collision.collider.gameObject.layer))
            {
                IgnoreCollision(collision.collider);
            }
            else if (Layers.IsWall(collision.collider.gameObject.layer) && CollisionDirection.IsSide(collision.contacts[0]))
            {
                ChangeDirection(false);
                PlayerSounds.PlayHeadBlock();
            }
        }
    }
}
