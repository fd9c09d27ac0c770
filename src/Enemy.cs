/*
 * Base behaviour for walking enemies: it caches its physics and animation components, reverses
 * when it runs into walls or blocking enemies, turns either instantly or by easing its facing over
 * TurnTime, pins its z position, and on death freezes, disables its colliders and credits score.
 * SetFaceDirection records the old and new facing, and Update then lerps transform.forward between
 * them. FaceDirectionChanged fires on an instant turn or when an eased turn finishes, never
 * partway. GetReferences must run before CheckIsGrounded, because the ray lengths come from the
 * first collider's bounds.
 */
using UnityEngine;
using System;
using Skill.Framework.Unity;
using Skill.Framework;

[RequireComponent(typeof(DeadDistance))]
public abstract class Enemy : DynamicBehaviour
{
    public EnemyType Type;
    public float Speed = 1;
    public float TurnTime = .2f;
    public float Health = 10;
    public bool DamageByHead = true;
    public bool DamageByBullet = true;

    protected Animator _Animator;   
    protected float _FaceDirectionX = 1F;
    protected float _FaceDirectionY = 0;    
    /// <summary>
    /// Facing x at the start of an eased turn; Update lerps from this value to _FaceDirectionX.
    /// </summary>
    private float _SourceFaceDir;

    public bool IsDead { get; protected set; }
    public virtual bool IsVulnerable { get { return false; } }
    /// <summary>
    /// Z component of every facing vector, so forward never lies on the x axis alone: facing right
    /// gives (1, 0, -0.8).
    /// </summary>
    protected virtual float FaceYawOffset { get { return -.8F ; } }
    protected virtual bool IgnoreWalls { get { return false; } }
    protected virtual bool ChangeFaceOnStart { get { return true; } }
    public virtual bool BlockEnemies { get { return true; } }
    public abstract int Score { get;}

    /// <summary>
    /// Times eased turns; while it runs IsTurnin is true, and enemy contacts cannot start another
    /// reversal.
    /// </summary>
    private TimeWatch _TurnTW = new TimeWatch();
    /// <summary>
    /// Started for 0.2 s in OnEnable; EnablePlayer reports whether that window is over.
    /// </summary>
    private TimeWatch _EnablePlayerTW = new TimeWatch();

    private Ray _GroundRay = new Ray();
    /// <summary>
    /// Half extents of the first collider, set in GetReferences and used for the ray origins and
    /// lengths in CheckIsGrounded.
    /// </summary>
    float _HalfWidth, _HalfHeight;
    
    public Collider[] Colliders { get; private set; }
    public AudioSource Audio{ get; private set; }
    public Rigidbody Rigidbody { get; private set; }
    public bool EnablePlayer { get { return _EnablePlayerTW.IsOver; } }
    public bool IsTurnin { get { return _TurnTW.IsEnabledButNotOver; } }

    public event Action FaceDirectionChanged;
    
    private void OnFaceDirectionChanged()
    {
        if (FaceDirectionChanged != null)
            FaceDirectionChanged();
    }

    public float FaceDirectionX
    {
        get { return _FaceDirectionX; }
    }

    protected virtual bool LockZ { get { return true; } }
    /// <summary>
    /// Z that Update writes into the position each frame when LockZ is true; it starts at 0 and
    /// OnDie moves it to -2.
    /// </summary>
    protected float _LockZ;

    protected override void Start()
    {
        base.Start();
        _GroundRay.direction = UnityEngine.Vector3.down;
        // Flips the current facing (1 by default) instantly, so the enemy starts facing -1 and the
        // event fires once.
        if (ChangeFaceOnStart)
            ChangeDirection(true);
    }

    protected override void GetReferences()
    {
        base.GetReferences();
        this.Rigidbody = GetComponent<Rigidbody>();
        _Animator = GetComponent<Animator>();
        Colliders = GetComponentsInChildren<Collider>();
        this.Audio = GetComponent<AudioSource>();
        //measure bounds
        if (Colliders != null && Colliders.Length > 0)
        {
            // Extents are half the world-space size of the first collider.
            var ex = Colliders[0].bounds.extents;
            _HalfWidth = ex.x;
            _HalfHeight = ex.y;
        }
        else
        {
            // Without colliders, a 0.1 half size keeps the ground rays short but usable.
            _HalfWidth = .1F;
            _HalfHeight = .1F;
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (IsDead)
            return;

        if (!IgnoreWalls)
        {
            if (collision.collider.tag == "Enemy")
            {
                if (!this.IsVulnerable && !this.IsTurnin)
                {
                    var contact = collision.contacts[0];
                    var other = contact.otherCollider.GetComponent<Enemy>();
                    if (other == null)
                        return;
                    if (!other.IgnoreWalls && other.BlockEnemies)
                    {
                        // Reverse only when hit on the side it is moving toward: a left contact
                        // while facing negative, or a right contact while facing positive. A hit
                        // from behind leaves the direction alone.
                        if (CollisionDirection.IsLeft(contact) && this._FaceDirectionX < 0)
                            ChangeDirection(false);
                        else if (CollisionDirection.IsRight(contact) && this._FaceDirectionX > 0)
                            ChangeDirection(false);
                    }
                }
            }
            else if (Layers.IsWallOrEnemyWall(collision.collider.gameObject.layer))
            {
                // Walls reverse the enemy even in the middle of a turn, unlike enemy contacts.
                var contact = collision.contacts[0];
                if (CollisionDirection.IsLeft(contact) && this._FaceDirectionX < 0)
                {
                    ChangeDirection(false);
                }
                else if (CollisionDirection.IsRight(contact) && this._FaceDirectionX > 0)
                {
                    ChangeDirection(false);
                }
            }
        }
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
            return;

        if (_TurnTW.IsEnabled)
        {
            if (this.IsDead)
            {
                // A dead enemy stops turning wherever its facing is.
                _TurnTW.End();//cancel
            }
            else if (_TurnTW.IsOver)
            {
                // The turn has finished, so snap to the exact target and notify listeners.
                _TurnTW.End();//cancel
                transform.forward = new Vector3(_FaceDirectionX, _FaceDirectionY, FaceYawOffset);
                OnFaceDirectionChanged();
            }
            else
            {
                // Turning from 1 to -1, at 50% the x component is 0 and forward is (0, 0, -0.8).
                transform.forward = new Vector3(Mathf.Lerp(_SourceFaceDir, _FaceDirectionX, _TurnTW.Percent), _FaceDirectionY, FaceYawOffset);
            }
        }
        if (LockZ)
        {
            var pos = transform.position;
            pos.z = _LockZ;
            transform.position = pos;
        }
        base.Update();
    }

    protected virtual void FixedUpdate()
    {
        
    }

    public virtual void OnDamage(float damage)
    {
        this.Health -= damage;
        if (this.Health <= 0)
            OnDie();
    }

    public virtual void OnDie(int scoreFactor = 1)
    {
        // Guard so a second kill neither repeats the freeze nor credits score again.
        if (IsDead)
            return;
        // After death, Update pins the body at z -2 instead of 0.
        _LockZ = -2;        
        IsDead = true;
        DisableColliders();

        if (this.Rigidbody != null)
            Rigidbody.isKinematic = true;
        if (_Animator != null)
            _Animator.speed = 0;//freeze animation

        var kill = GetComponent<Kill>();
        if (kill != null)
            kill.Die();
        // scoreFactor scales the credit: Score 100 with factor 2 adds 200. A factor of 0 or less
        // kills without adding score or an enemy count.
        if (scoreFactor > 0)
        {
            SaveGame.AddScore(this.Score * scoreFactor);
            ScoreHud.ShowScore(transform.position, this.Score * scoreFactor, .5F);
            SaveGame.AddEnemy(this.Type);
        }
    }

    protected void DisableColliders()
    {
        if (this.Colliders != null)
            foreach (var c in this.Colliders)
                c.enabled = false;
    }

    protected void IgnoreCollision(Collider collider)
    {
        if (this.Colliders != null)
            foreach (var c in this.Colliders)
                Physics.IgnoreCollision(c, collider);
    }

    protected virtual void ChangeDirection(bool fast)
    {
        SetFaceDirection(_FaceDirectionX * -1, fast);
    }

    public void SetFaceDirection(float dir, bool fast = true)
    {
        // The source must be read before the target is overwritten. In fast mode the two are then
        // made equal, so no lerp remains.
        _SourceFaceDir = _FaceDirectionX;
        _FaceDirectionX = dir;
        if (fast)
        {
            _SourceFaceDir = _FaceDirectionX;
            _TurnTW.End();
            transform.forward = new Vector3(_FaceDirectionX, _FaceDirectionY, FaceYawOffset);
            OnFaceDirectionChanged();
        }
        else
        {
            // Update finishes the turn over TurnTime and raises the event at the end.
            _TurnTW.Begin(TurnTime);
        }
    }

    protected bool CheckIsGrounded()
    {
        bool hit;
        // The rays start half a height above the position and reach 0.1 below it: with halfHeight
        // 0.5, the origin is at y+0.5 and the distance is 0.6.
        var distance = _HalfHeight + .1F;
        var pos = this.transform.position + new Vector3(0, _HalfHeight, 0);
        _GroundRay.origin = pos;
        hit = Physics.Raycast(_GroundRay, distance, Layers.WallAndGround);
        if (!hit)
        {
            // Side rays start 0.1 inside each edge, so ground under only one side still counts as
            // grounded.
            _GroundRay.origin = pos + new Vector3(_HalfWidth - .1F, 0, 0);
            hit = Physics.Raycast(_GroundRay, distance, Layers.WallAndGround);
        }
        if (!hit)
        {
            _GroundRay.origin = pos + new Vector3(-_HalfWidth + .1F, 0, 0);
            hit = Physics.Raycast(_GroundRay, distance, Layers.WallAndGround);
        }
        return hit;
    }

    protected override void OnEnable()
    {
        // A re-enabled body does not keep the velocity it had when disabled; kinematic bodies are
        // skipped.
        if (Rigidbody != null)
            if (!Rigidbody.isKinematic)
                Rigidbody.velocity = Vector3.zero;

        _EnablePlayerTW.Begin(0.2F);

        base.OnEnable();
    }
}
