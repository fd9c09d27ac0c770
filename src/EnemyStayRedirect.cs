/*
 * Reverses an enemy that has stopped moving. Each frame at near-normal time scale it compares the
 * position with the previous frame's, and after enough identical frames it starts an eased turn
 * through SetFaceDirection.
 */
using UnityEngine;
using Skill.Framework;

[RequireComponent(typeof(Enemy))]
public class EnemyStayRedirect : DynamicBehaviour
{
    public int Count = 3;
    private Enemy _Enemy;

    private Vector3 _PrePosition;
    private int _FixedPositionCounter;

    protected override void Awake()
    {
        base.Awake();
        _Enemy = GetComponent<Enemy>();
        if (_Enemy == null)
            this.enabled = false;
        _FixedPositionCounter = Count;
        _PrePosition = Vector3.zero;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _FixedPositionCounter = Count;
    }

    protected override void Update()
    {
        base.Update();
        // Frames at a time scale of .9 or less are skipped entirely, neither counting nor updating
        // the previous position.
        if (Time.timeScale > .9F)
        {
            if (transform.position == _PrePosition)
            {
                _FixedPositionCounter--;
                // With Count 3, the fourth unchanged frame in a row triggers the turn, then the
                // count restarts.
                if (_FixedPositionCounter < 0)
                {
                    _Enemy.SetFaceDirection(_Enemy.FaceDirectionX * -1, false);
                    _FixedPositionCounter = Count;
                }
            }
            else
            {
                _FixedPositionCounter = Count;
            }
            _PrePosition = transform.position;
        }
    }
}
