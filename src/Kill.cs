/*
 * Plays a defeated enemy's exit. The component stays asleep until Die is called. Die then strips
 * physics and collision, flips the body, hands motion to GravityMover pushed away from the player,
 * and the body removes itself once it is off screen. Awake disables the component, so Update runs
 * only after Die re-enables it.
 */
using Skill.Framework;
using UnityEngine;

[RequireComponent(typeof(GravityMover))]
public class Kill : DynamicBehaviour
{
    public Vector3 Rotation = new Vector3(0, 0, 180);
    public Vector3 Offset = new Vector3(0, 0, 0);

    private Renderer _Renderer;
    private TimeWatch _DelayTW;

    private Collider _Collider;
    private bool _IsKill;
    private bool _Sound;

    public void DisableSound()
    {
        // Takes effect only if called before Die, since Die reads the flag when it plays the
        // sound.
        _Sound = false;
    }

    protected override void Awake()
    {
        base.Awake();

        _Sound = true;

        this.enabled = false;
        _IsKill = false;

        _Rigidbody = GetComponent<Rigidbody>();
        _Collider = GetComponent<Collider>();
    }

    protected override void GetReferences()
    {
        base.GetReferences();

        _Renderer = GetComponentInChildren<Renderer>();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (_IsKill)
        {
            // The one-second delay keeps a body that starts off screen from being removed the
            // moment it dies.
            if (!_Renderer.isVisible && _DelayTW.IsOver)
            {
                DestroySelf();
            }
        }
        else
        {
            this.enabled = false;
        }

        base.Update();
    }

    public void Die()
    {
        this.enabled = true;
        _IsKill = true;

        _DelayTW.Begin(1);

        if (_Rigidbody != null)
        {
            _Rigidbody.isKinematic = true;
        }

        if (_Collider != null)
        {
            _Collider.enabled = false;
        }

        transform.position += Offset;
        transform.eulerAngles += Rotation;

        GravityMover mover = GetComponent<GravityMover>();
        mover.Move();

        Vector3 playerPosition = Player.Instance.transform.position;

        // A player to the left sends the body drifting right (x = 1), and vice versa.
        if (playerPosition.x < transform.position.x)
        {
            mover.MoveDirection.x = 1;
        }
        else
        {
            mover.MoveDirection.x = -1;
        }

        if (_Sound)
        {
            PlayerSounds.PlayKillEnemy();
        }
    }
}
