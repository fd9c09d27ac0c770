using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Flying turtle that flies back and forth along x, from its start to Width beyond it (Width may
/// be negative), turning to face where it goes. A hit drops a walking Turtle. (TurtleFly is its
/// vertical sibling.)
/// </summary>
public class TurtleFlyHorizontal : Enemy
{
    /// <summary>
    /// Distance flown from the start along x.
    /// </summary>
    public float Width = 4f;
    /// <summary>
    /// Distance from either end at which the turtle turns back.
    /// </summary>
    public float Threshold = 0.2f;
    public GameObject TurtlePrefab;
    public GameObject DeadPrefab;
    public SmoothingParameters OutSmoothing = new SmoothingParameters();
    public SmoothingParameters BackSmoothing = new SmoothingParameters();

    private float _StartX;
    private bool _IsGoingOut;
    private Smoothing _Offset;
    private SmoothingParameters _Smoothing;

    public override int Score
    {
        get
        {
            // Worth twice a walking turtle, as TurtleFly.
            return ScoreValues.Turtle * 2;
        }
    }

    protected override void Start()
    {
        base.Start();
        _StartX = transform.position.x;
        _Offset.Reset(0);
        GoOut();
    }

    private void GoOut()
    {
        _IsGoingOut = true;
        _Offset.Target = Width;
        _Smoothing = OutSmoothing;
        SetFaceDirection(Width < 0 ? -1 : 1, false);
    }

    private void GoBack()
    {
        _IsGoingOut = false;
        _Offset.Target = 0;
        _Smoothing = BackSmoothing;
        SetFaceDirection(Width < 0 ? 1 : -1, false);
    }

    public override void OnDamage(float damage)
    {
        // Drops a walking turtle that faces away and turns to the player on landing; the full
        // double Score is awarded. Without a turtle prefab nothing is scored.
        if (TurtlePrefab != null)
        {
            DisableColliders();
            GameObject turtle = CacheManager.Spawn(TurtlePrefab, transform.position, transform.rotation);
            Turtle enemy = turtle.GetComponent<Turtle>();
            enemy.BackOnGround = true;
            enemy.SetFaceDirection(-_FaceDirectionX, true);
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
            GameObject dead = CacheManager.Spawn(DeadPrefab, transform.position, DeadPrefab.transform.rotation);
            Kill kill = dead.GetComponent<Kill>();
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

        if (!IsDead)
        {
            _Offset.Update(_Smoothing);
            // Turns near either end, as TurtleFly does with its height.
            if (_IsGoingOut)
            {
                if (Mathf.Abs(_Offset.Target - _Offset.Current) < Threshold)
                {
                    GoBack();
                }
            }
            else if (Mathf.Abs(_Offset.Current) < Threshold)
            {
                GoOut();
            }

            // Written straight to the transform; no rigidbody movement takes place.
            Vector3 position = transform.position;
            position.x = _StartX + _Offset.Current;
            transform.position = position;
        }
        base.Update();
    }

    protected override void FixedUpdate()
    {

    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 1f, 0.4f);
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(Width, 0, 0));
    }
}
