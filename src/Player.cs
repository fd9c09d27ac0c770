using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.Managers;
using Skill.ServerControl;

/// <summary>
/// The hero. It moves itself (no physics body drives it) with its own gravity, obeying GameInput,
/// and learns the world from the collision and trigger messages of its colliders: a contact with an
/// upward normal is ground until its OnCollisionExit, a sideways one a wall, a downward one a head
/// hit (QBox.Act). Enemies are stomped from above (Enemy.OnDamage, KillCombo) and hurt from the
/// side; Coin, Mashroom, SunFlower and Star are picked up. One PlayerBody per size (Bodies, indexed
/// by PlayerSize) is shown. Falling below LevelSettings.DeadHeight or a hit while small kills it:
/// a life is taken, then the save-me offer shows (Hud.SaveMe) or the level reloads or the game is
/// over.
/// </summary>
public class Player : DynamicBehaviour
{
    public static Player Instance { get; private set; }

    #region Members

    public float WalkSpeed = 4;
    public float RunSpeed = 7;
    public float Acceleration = 20;
    public float JumpSpeed = 12;
    public float Gravity = -40;
    /// <summary>
    /// Gravity while rising with the jump held (higher jumps)
    /// </summary>
    public float HoldJumpGravity = -18;
    public float MaxFallSpeed = 15;
    /// <summary>
    /// Upward speed after stomping an enemy
    /// </summary>
    public float StompSpeed = 8;
    /// <summary>
    /// Damage of a stomp or a kick
    /// </summary>
    public float HeadDamage = 10;
    public float SwimSpeed = 2.5f;
    public float SwimJumpSpeed = 3;
    public float SwimGravity = -5;
    public float SwimMaxFallSpeed = 2;
    public float SmallHeight = 0.9f;
    public float BigHeight = 1.8f;
    /// <summary>
    /// Seconds of blinking (no damage) after a hit or a respawn
    /// </summary>
    public float BlinkTime = 2;
    /// <summary>
    /// Seconds between dying and the save-me offer or the reload
    /// </summary>
    public float DeadTime = 3;
    /// <summary>
    /// Seconds the save-me offer waits
    /// </summary>
    public float SaveMeTime = 5;
    public float FireInterval = 0.3f;
    public float StarLerpSpeed = 4;
    /// <summary>
    /// Fireball (FireBall) thrown by Fire()
    /// </summary>
    public GameObject FirePrefab;
    /// <summary>
    /// Where fireballs start (in front of the player's middle when null)
    /// </summary>
    public Transform FirePosition;
    /// <summary>
    /// Body of each PlayerSize (a size without its own body uses the one before)
    /// </summary>
    public PlayerBody[] Bodies;

    private PlayerSize _Size;
    private Vector3 _Velocity;
    private float _Direction = 1;
    private bool _PreJump;
    private bool _JumpRun;
    private bool _OnFlag;
    private bool _InTransition;
    private bool _Crouch;
    private bool _SavingMe;
    private List<Collider> _Grounds = new List<Collider>();
    private List<Collider> _LeftWalls = new List<Collider>();
    private List<Collider> _RightWalls = new List<Collider>();
    private Transform _Lift;
    private Vector3 _LiftPosition;
    private TimeWatch _BlinkTW;
    private TimeWatch _StarTW;
    private TimeWatch _FireTW;
    private PlayerBodyChanger _BodyChanger;
    private PlayerMaterialChanger _MaterialChanger;

    #endregion

    #region Properties

    public bool IsDead { get; private set; }
    public bool Swim { get; set; }
    /// <summary>
    /// Standing on something (a contact with an upward normal holds)
    /// </summary>
    public bool IsGrounded { get { return _Grounds.Count > 0; } }
    /// <summary>
    /// In the air after a jump, a spring or a stomp, until landing
    /// </summary>
    public bool IsJumping { get; private set; }
    /// <summary>
    /// Height of the player above its position (its feet)
    /// </summary>
    public float Height { get { return _Size == PlayerSize.Small ? SmallHeight : BigHeight; } }
    /// <summary>
    /// X moved by the player last frame
    /// </summary>
    public float DeltaMove { get; private set; }
    /// <summary>
    /// Multiplier of enemy scores: 1 on the ground, one more for each stomp in the air
    /// </summary>
    public int KillCombo { get; private set; }
    /// <summary>
    /// Collider that enemies touch (the PlayerCollider's, else the player's own)
    /// </summary>
    public Collider EnemyCollider { get; private set; }
    /// <summary>
    /// Move added by a carrying lift, applied and cleared in the next Update
    /// </summary>
    public Vector3 PullDown { get; set; }
    /// <summary>
    /// Called once after the next move of the player, then cleared
    /// </summary>
    public ShiftHandler Shift { get; set; }

    /// <summary>
    /// Size of the player; setting it changes the body at once, without flicker
    /// </summary>
    public PlayerSize Size
    {
        get { return _Size; }
        set { ChangeSize(value, false); }
    }

    private PlayerBody Body { get { return GetBody(_Size); } }
    private PlayerAnimator Anim { get { var b = Body; return b != null ? b.Animator : null; } }
    private bool IsInvincible { get { return _BlinkTW.IsEnabledButNotOver || _StarTW.IsEnabledButNotOver; } }

    #endregion

    #region Unity messages

    protected override void Awake()
    {
        Instance = this;
        KillCombo = 1;
        base.Awake();
    }

    protected override void GetReferences()
    {
        base.GetReferences();
        _BodyChanger = GetComponent<PlayerBodyChanger>();
        _MaterialChanger = GetComponentInChildren<PlayerMaterialChanger>();
        var relay = GetComponentInChildren<PlayerCollider>();
        if (relay != null)
        {
            relay.Player = this;
            EnemyCollider = relay.GetComponent<Collider>();
        }
        else
        {
            EnemyCollider = GetComponent<Collider>();
        }
    }

    protected override void HookEvents()
    {
        base.HookEvents();
        Events.Hit += Events_Hit;
    }

    protected override void UnhookEvents()
    {
        Events.Hit -= Events_Hit;
        base.UnhookEvents();
    }

    protected override void Start()
    {
        base.Start();
        _Size = SaveGame.Size;
        if (Bodies != null)
        {
            foreach (var body in Bodies)
            {
                if (body != null) body.SetEnable(body == Body);
            }
        }
        Swim = LevelSettings.Instance != null && LevelSettings.Instance.Swim;
    }

    protected override void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        base.OnDestroy();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;
        base.Update();
        float dt = Time.deltaTime;

        if (IsDead)
        {
            _Velocity.y = Mathf.Max(_Velocity.y + Gravity * dt, -MaxFallSpeed);
            transform.position += new Vector3(0, _Velocity.y * dt, 0);
            return;
        }
        if (Transition.TansitionEnable)
        {
            _InTransition = true;
            return;
        }
        if (_InTransition)
        {
            _InTransition = false;
            LeaveContacts();
            if (Anim != null) Anim.Pipe.Value = 0;
        }
        if (_OnFlag) return;

        _Grounds.RemoveAll(IsGone);
        _LeftWalls.RemoveAll(IsGone);
        _RightWalls.RemoveAll(IsGone);

        float h = GameInput.Horizontal;
        bool jump = GameInput.Jump;
        bool jumpPressed = jump && !_PreJump;
        _PreJump = jump;
        if (h != 0) _Direction = Mathf.Sign(h);

        // horizontal speed
        _Crouch = IsGrounded && !Swim && _Size != PlayerSize.Small && GameInput.Vertical < -0.5f;
        if (IsGrounded) _JumpRun = GameInput.Run;
        float maxSpeed = Swim ? SwimSpeed : (_JumpRun ? RunSpeed : WalkSpeed);
        float target = _Crouch ? 0 : h * maxSpeed;
        _Velocity.x = Mathf.MoveTowards(_Velocity.x, target, Acceleration * dt);
        if ((_Velocity.x < 0 && _LeftWalls.Count > 0) || (_Velocity.x > 0 && _RightWalls.Count > 0))
            _Velocity.x = 0;

        // vertical speed
        if (jumpPressed && (IsGrounded || Swim))
        {
            LeaveGround(Swim ? SwimJumpSpeed : JumpSpeed);
            PlayerSounds.PlayJump();
        }
        if (!IsGrounded)
        {
            float gravity = Swim ? SwimGravity : (_Velocity.y > 0 && GameInput.HoldJump ? HoldJumpGravity : Gravity);
            _Velocity.y = Mathf.Max(_Velocity.y + gravity * dt, Swim ? -SwimMaxFallSpeed : -MaxFallSpeed);
        }
        else
        {
            _Velocity.y = 0;
        }

        // move
        Vector3 delta = _Velocity * dt;
        DeltaMove = delta.x;
        transform.position += delta + PullDown + Carry();
        PullDown = Vector3.zero;
        if (Shift != null)
        {
            var shift = Shift;
            Shift = null;
            shift();
        }

        // fire
        if (_Size == PlayerSize.BigFire && GameInput.Fire && _FireTW.IsOver && Anim != null)
        {
            Anim.Fire.Set();
            _FireTW.Begin(FireInterval);
        }

        if (LevelSettings.Instance != null && transform.position.y < LevelSettings.Instance.DeadHeight)
            Die(true);
        else
            UpdateAnimator();
    }

    void OnCollisionEnter(Collision collision)
    {
        OnContact(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        OnContact(collision);
    }

    void OnCollisionExit(Collision collision)
    {
        _Grounds.Remove(collision.collider);
        _LeftWalls.Remove(collision.collider);
        _RightWalls.Remove(collision.collider);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!IsDead) TakeItem(other);
    }

    #endregion

    #region Contacts

    /// <summary>
    /// Collision of a child collider, relayed by PlayerCollider
    /// </summary>
    public void OnColliderCollide(Collision collision)
    {
        OnContact(collision);
    }

    private void OnContact(Collision collision)
    {
        if (IsDead || _OnFlag || _InTransition || collision.contacts.Length == 0) return;
        Collider other = collision.collider;
        ContactPoint contact = collision.contacts[0];

        Enemy enemy = other.GetComponentInParent<Enemy>();
        if (enemy != null)
        {
            HitEnemy(enemy, contact);
            return;
        }
        if (TakeItem(other)) return;

        if (contact.IsDown())
        {
            if (_Velocity.y > 0 || _Grounds.Contains(other)) return;
            _Grounds.Add(other);
            _Velocity.y = 0;
            IsJumping = false;
            KillCombo = 1;
            transform.position = new Vector3(transform.position.x, contact.point.y, transform.position.z);
        }
        else if (contact.IsUp())
        {
            if (_Velocity.y <= 0 || other.tag == "NoHeadBlock") return;
            _Velocity.y = 0;
            QBox box = other.GetComponentInParent<QBox>();
            if (box == null || !box.Act())
                PlayerSounds.PlayHeadBlock();
        }
        else if (contact.IsLeft())
        {
            if (!_LeftWalls.Contains(other)) _LeftWalls.Add(other);
            if (_Velocity.x < 0) _Velocity.x = 0;
        }
        else if (contact.IsRight())
        {
            if (!_RightWalls.Contains(other)) _RightWalls.Add(other);
            if (_Velocity.x > 0) _Velocity.x = 0;
        }
    }

    private void HitEnemy(Enemy enemy, ContactPoint contact)
    {
        if (enemy.IsDead) return;
        if (_StarTW.IsEnabledButNotOver)
        {
            enemy.OnDie(1);
            PlayerSounds.PlayKillEnemy();
        }
        else if (contact.IsDown() && enemy.DamageByHead)
        {
            // stomp: the enemy scores with the current combo
            enemy.OnDamage(HeadDamage);
            KillCombo++;
            LeaveGround(StompSpeed);
            PlayerSounds.PlayKillEnemy();
        }
        else if (enemy.IsVulnerable)
        {
            enemy.OnDamage(HeadDamage);
        }
        else if (enemy.EnablePlayer)
        {
            OnDamage();
        }
    }

    private void Events_Hit(object sender, HitEventArgs e)
    {
        if (e.Source == HitSource.Enemy)
            OnDamage();
    }

    /// <summary>
    /// Pick up a coin or a power-up; false when other is none
    /// </summary>
    private bool TakeItem(Collider other)
    {
        Coin coin = other.GetComponentInParent<Coin>();
        if (coin != null)
        {
            coin.AddCoinToScore();
            return true;
        }
        Mashroom mashroom = other.GetComponentInParent<Mashroom>();
        if (mashroom != null)
        {
            if (mashroom.IsGrabbed) return true;
            mashroom.Grab();
            CacheManager.DestroyCache(mashroom.gameObject);
            if (mashroom.Poison)
                OnDamage();
            else if (mashroom.ExtraLife)
                SaveGame.AddLife();
            else if (mashroom.ExtraMushroom)
                SaveGame.AddMushroom();
            else
                PowerUp(_Size == PlayerSize.Small ? PlayerSize.Big : _Size, ScoreValues.PowerUp);
            return true;
        }
        SunFlower flower = other.GetComponentInParent<SunFlower>();
        if (flower != null)
        {
            if (flower.IsGrabbed) return true;
            flower.Grab();
            CacheManager.DestroyCache(flower.gameObject);
            PowerUp(PlayerSize.BigFire, ScoreValues.PowerUp);
            return true;
        }
        Star star = other.GetComponentInParent<Star>();
        if (star != null)
        {
            if (star.IsGrabbed) return true;
            star.Grab();
            CacheManager.DestroyCache(star.gameObject);
            _StarTW.Begin(star.InvincibleTime);
            if (_MaterialChanger != null && _MaterialChanger.Material != null)
                _MaterialChanger.ChangeMaterial(0, star.InvincibleTime, false, StarLerpSpeed);
            PowerUp(_Size, ScoreValues.Star);
            return true;
        }
        return false;
    }

    private void PowerUp(PlayerSize size, int score)
    {
        SaveGame.AddScore(score);
        ScoreHud.ShowScore(transform.position + new Vector3(0, Height, 0), score, 0.5f);
        PlayerSounds.PlayPowerUp();
        ChangeSize(size, true);
    }

    /// <summary>
    /// Move since the last frame of the lift step (LiftStep) the player stands on: lifts, sliding
    /// steps and clouds carry it (a swimming player is carried by LiftStepDown's PullDown)
    /// </summary>
    private Vector3 Carry()
    {
        LiftStep step = null;
        for (int i = 0; i < _Grounds.Count && step == null && !Swim; i++)
            step = _Grounds[i].GetComponentInParent<LiftStep>();
        Transform lift = step != null ? step.transform : null;
        Vector3 carry = lift != null && lift == _Lift ? lift.position - _LiftPosition : Vector3.zero;
        _Lift = lift;
        if (lift != null) _LiftPosition = lift.position;
        return carry;
    }

    private static bool IsGone(Collider c)
    {
        return c == null || !c.enabled || !c.gameObject.activeInHierarchy;
    }

    private void LeaveGround(float speed)
    {
        _Grounds.Clear();
        _Velocity.y = speed;
        IsJumping = true;
    }

    private void LeaveContacts()
    {
        _Grounds.Clear();
        _LeftWalls.Clear();
        _RightWalls.Clear();
        _Velocity = Vector3.zero;
    }

    #endregion

    #region Size

    private PlayerBody GetBody(PlayerSize size)
    {
        if (Bodies == null || Bodies.Length == 0) return null;
        return Bodies[Mathf.Min((int)size, Bodies.Length - 1)];
    }

    private void ChangeSize(PlayerSize size, bool flicker)
    {
        if (size == _Size) return;
        PlayerBody source = Body;
        _Size = size;
        PlayerBody dest = Body;
        if (source == dest || source == null || dest == null) return;
        if (flicker && _BodyChanger != null)
        {
            _BodyChanger.Change(source, dest);
        }
        else
        {
            source.SetEnable(false);
            dest.SetEnable(true);
        }
    }

    /// <summary>
    /// Grow one step: Small to Big, Big to BigFire
    /// </summary>
    public void Grow()
    {
        if (_Size == PlayerSize.Small)
            ChangeSize(PlayerSize.Big, true);
        else if (_Size == PlayerSize.Big)
            ChangeSize(PlayerSize.BigFire, true);
        PlayerSounds.PlayPowerUp();
    }

    /// <summary>
    /// A hit: shrink to Small and blink, or die when already small
    /// </summary>
    public void OnDamage()
    {
        if (IsDead || IsInvincible || _OnFlag) return;
        if (_Size == PlayerSize.Small)
        {
            Die();
            return;
        }
        ChangeSize(PlayerSize.Small, true);
        PlayerSounds.PlayDamage();
        Blink();
    }

    /// <summary>
    /// Blink for BlinkTime, taking no damage
    /// </summary>
    public void Blink()
    {
        _BlinkTW.Begin(BlinkTime);
        var body = Body;
        if (body != null && body.Blink != null)
            body.Blink.Blink(BlinkTime);
    }

    /// <summary>
    /// Throw a fireball (animation event of the PlayerBody)
    /// </summary>
    public void Fire()
    {
        if (IsDead || _Size != PlayerSize.BigFire || FirePrefab == null) return;
        Vector3 position = FirePosition != null ? FirePosition.position : transform.position + new Vector3(_Direction * 0.5f, Height * 0.5f, 0);
        GameObject fire = CacheManager.Spawn(FirePrefab, position, Quaternion.identity);
        var ball = fire.GetComponent<FireBall>();
        if (ball != null)
            ball.Throw(_Direction);
        PlayerSounds.PlayFire();
    }

    #endregion

    #region Moves by others

    /// <summary>
    /// Pushed (e.g. by wind); walls stop the push
    /// </summary>
    public void Move(Vector3 delta)
    {
        if (IsDead || _OnFlag || Transition.TansitionEnable) return;
        if ((delta.x < 0 && _LeftWalls.Count > 0) || (delta.x > 0 && _RightWalls.Count > 0))
            delta.x = 0;
        transform.position += delta;
    }

    /// <summary>
    /// Thrown up by a spring (power times JumpSpeed); running keeps the run speed in the air
    /// </summary>
    public void JumpSpring(float power, bool running)
    {
        if (IsDead) return;
        _JumpRun = running;
        LeaveGround(JumpSpeed * power);
    }

    /// <summary>
    /// Whether the player may go into the pipe now (the input aside)
    /// </summary>
    public bool CanGoToPipe(Pipe pipe, PipeDirection direction)
    {
        return !IsDead && !_OnFlag && !Transition.TansitionEnable && (IsGrounded || Swim);
    }

    /// <summary>
    /// Go into the pipe when the player may and the input points along direction (or the game is
    /// paused: the pipe was confirmed in a dialog).
    /// </summary>
    public void CheckPipe(Pipe pipe, PipeDirection direction)
    {
        if (!CanGoToPipe(pipe, direction)) return;
        bool input;
        switch (direction)
        {
            case PipeDirection.Up: input = GameInput.Vertical > 0; break;
            case PipeDirection.Left: input = GameInput.Horizontal < 0; break;
            case PipeDirection.Right: input = GameInput.Horizontal > 0; break;
            default: input = GameInput.Vertical < 0; break;
        }
        if (!input && !Global.IsGamePaused) return;
        LeaveContacts();
        if (Anim != null) Anim.Pipe.Value = (int)direction + 1;
        pipe.Enter(direction);
    }

    /// <summary>
    /// After a respawn: no checkpoint until the player moved away (DynamicCheckPointSaver)
    /// </summary>
    public void DisableCheckPoint()
    {
        if (DynamicCheckPointSaver.Instance != null)
            DynamicCheckPointSaver.Instance.SetPreSaveX(transform.position.x);
    }

    /// <summary>
    /// Hold the flagpole at x: no input or gravity until FlagDown (Flagpole moves the player)
    /// </summary>
    public void GetFlag(float x)
    {
        _OnFlag = true;
        LeaveContacts();
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
        if (Anim != null) Anim.GetFlag.Set();
    }

    /// <summary>
    /// Leave the flagpole
    /// </summary>
    public void FlagDown()
    {
        _OnFlag = false;
        if (Anim != null) Anim.FlagDown.Value = true;
    }

    #endregion

    #region Death

    /// <summary>
    /// Die (a hit while small, time over)
    /// </summary>
    public void Die()
    {
        Die(false);
    }

    private void Die(bool fell)
    {
        if (IsDead) return;
        IsDead = true;
        LeaveContacts();
        if (!fell) _Velocity.y = JumpSpeed;
        if (Anim != null) Anim.IsDead.Set();
        SaveGame.GetLife();
        SaveGame.SmallSize();
        SaveGame.MyInstance.Save();
        if (MusicPlayer.Instance != null) MusicPlayer.Instance.Stop();
        PlayerSounds.PlayDead();
        if (GamePad.Instance != null) GamePad.Instance.gameObject.SetActive(false);
        if (Hud.Instance != null) Hud.Instance.DisablePause();
        StartCoroutine(AfterDeath());
    }

    private IEnumerator AfterDeath()
    {
        yield return new WaitForSeconds(DeadTime);

        if (TutorialManager.Instance == null && Hud.Instance != null && InterstitialUI.IsSaveMeEnable)
        {
            int saves = Saver.SaveCount;
            Hud.Instance.SaveMe.SetActive(true);
            Button button = Hud.Instance.SaveMe.GetComponentInChildren<Button>();
            if (button != null) button.onClick.AddListener(SaveMe);
            TimeWatch wait = new TimeWatch();
            wait.Begin(SaveMeTime);
            while ((_SavingMe || !wait.IsOver) && Saver.SaveCount == saves)
                yield return null;
            if (button != null) button.onClick.RemoveListener(SaveMe);
            Hud.Instance.SaveMe.SetActive(false);
            if (Saver.SaveCount != saves)
                yield break; // the Saver brings a new player
        }

        if (SaveGame.Lifes > 0 || TutorialManager.Instance != null)
            LevelLoader.MyInstance.Loading2(SceneManager.GetActiveScene().name);
        else
            LevelLoader.MyInstance.Load2("GameOver");
    }

    /// <summary>
    /// Save-me button: after the save-me video the Saver brings the player back (the offer waits
    /// while the video runs)
    /// </summary>
    private void SaveMe()
    {
        if (_SavingMe) return;
        _SavingMe = true;
        InterstitialManager.Instance.Show(InterstitialUI.MyInstance.SaveMeZone, watched =>
        {
            _SavingMe = false;
            if (watched)
                Saver.Save();
        });
    }

    #endregion

    private void UpdateAnimator()
    {
        PlayerAnimator anim = Anim;
        if (anim == null) return;
        anim.Speed.Value = Mathf.Abs(_Velocity.x);
        anim.Direction.Value = _Direction;
        anim.IsGround.Value = IsGrounded;
        anim.Jump.Value = IsGrounded ? 0 : (_Velocity.y > 0 ? 1 : -1);
        anim.Crouch.Value = _Crouch;
        anim.Swim.Value = Swim;
    }
}
