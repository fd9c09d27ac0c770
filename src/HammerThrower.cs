/*
 * Throws hammers from Owner's position in Owner's facing, timed by Interval and grouped by
 * Pattern. Even pattern entries are runs of throwing ticks and odd entries are runs of silent
 * ticks. Throwing runs only while the owner is enabled, alive, not dying and not jumping, and
 * stops while the player is dead; when the owner is unavailable the pattern position resets.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Unity;
using Skill.Framework.Managers;

/// <summary>
/// Throws hammers based on a pattern and interval
/// </summary>
public class HammerThrower : DynamicBehaviour
{
    public Bowser Owner;
    public GameObject HammerPrefab;
    public float Angle = 45;
    public float Interval = 1;
    public int[] Pattern = new int[] { 5, 2 };
    public float MinHammerSpeed = 10;
    public float MaxHammerSpeed = 15;

    private TimeWatch _IntervalTW = new TimeWatch();
    private int _PatternIndex;
    private int _Counter;

    private void Throw()
    {
        var pos = transform.position;
        // Hammers spawn at z -1.
        pos.z = -1;
        var hammer = CacheManager.Spawn(HammerPrefab, pos, HammerPrefab.transform.rotation, true);
        var mover = hammer.GetComponent<GravityMover>();
        mover.MoveDirection = new Vector3(Owner.FaceDirectionX, 0, 0);
        mover.Speed = UnityEngine.Random.Range(MinHammerSpeed, MaxHammerSpeed);
        mover.Angle = Angle;
        var rotator = hammer.GetComponent<Rotator>();
        // The spin sign is opposite to the facing: facing 1 gives a negative rotator speed
        // whatever the prefab's sign.
        rotator.Speed = Mathf.Abs(rotator.Speed) * -Owner.FaceDirectionX;
        mover.Move();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
            return;

        if (Player.Instance != null && Player.Instance.IsDead)
            return;

        if (Owner.enabled && !Owner.IsDead && !Owner.IsDieing && Owner.State!= Bowser.BowserState.Jump)
        {
            if (_IntervalTW.IsEnabled)
            {
                if (_IntervalTW.IsOver)
                {
                    // The watch is ended here and restarted on the next frame, so each tick is one
                    // Interval plus a frame.
                    _IntervalTW.End();
                    _Counter++;
                    // With Pattern {5, 2}, the first round throws on ticks 1 to 4. Tick 5 moves to
                    // index 1 and is silent, and so is tick 6. Tick 7 wraps back to index 0 and
                    // throws, so later rounds throw 5 times, then stay silent twice.
                    if (_Counter >= Pattern[_PatternIndex])
                    {
                        _Counter = 0;
                        _PatternIndex++;
                        if (_PatternIndex >= Pattern.Length)
                            _PatternIndex = 0;
                    }
                    if (_PatternIndex % 2 == 0)
                        Throw();
                }
            }
            else
            {
                _IntervalTW.Begin(Interval);
            }
        }
        else
        {
            _Counter = 0;
            _PatternIndex = 0;
        }
        base.Update();
    }
}
