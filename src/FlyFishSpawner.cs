/*
 * Spawns flying fish near the player at random intervals while the player is within Range of the
 * spawner's x. Update tracks a zone from _Left to _Right: inside it, a fish spawns whenever the
 * interval watch is over, and passing _Right marks the zone finished until the player returns
 * behind _Left. Spawn places each fish a random distance to one side of the player at StartY and
 * parents it to the spawner. It then hands the fish the water settings, a random speed, an
 * offset-based angle and a facing, all before the fish's Start reads them.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Unity;
using Skill.Framework.Managers;

public class FlyFishSpawner : DynamicBehaviour
{
    public GameObject[] Fishes;

    public float Range = 180;

    public float MinInterval = 1;
    public float MaxInterval = 2.5F;

    public float MaxYScale = .2F;
    public float MinYScale;

    public float MinSpeed = 12;
    public float MaxSpeed = 15;

    public float MaxAngle = 45;
    public float MinAngle = 30;

    public float MinPlayerOffset = 2;
    public float MaxPlayerOffset = 4;

    public float StartY = -3;
    public float WaterHeight;
    public float WaterSplash = 3;

    public Lava Lava;
    private float _Left, _Right;
    Quaternion _FishRotation;

    private TimeWatch _IntervalTW = new TimeWatch();
    private bool _Finish = false;

    protected override void Start()
    {
        base.Start();
        var pos = transform.position;
        _Left = pos.x - Range;
        _Right = pos.x + Range;
        _Finish = false;
        _FishRotation = Quaternion.identity;
        _IntervalTW.Begin(MaxInterval);
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
            return;

        if (Player.Instance != null)
        {
            var px = Player.Instance.transform.position.x;
            // Spawning happens only while the player is between _Left and _Right and the zone is
            // not finished. Every other case stops the watch.
            if (!_Finish && px >= _Left)
            {
                if (px > _Right)
                    _Finish = true;
                if (_IntervalTW.IsOver && px < _Right)
                {
                    this.Spawn();
                    _IntervalTW.Begin(Random.Range(MinInterval, MaxInterval));
                }
            }
            else if (_Finish && px < _Left)
            {
                _Finish = false;
                _IntervalTW.End();
            }
            else
            {
                _IntervalTW.End();
            }
        }
        base.Update();
    }

    private void Spawn()
    {
        if (Fishes != null)
        {
            float px;
            px = Player.Instance.transform.position.x;
            Vector3 pos = this.transform.position;
            pos.y = StartY;
            var offset = Random.Range(MinPlayerOffset, MaxPlayerOffset);
            var dir = Random.Range(-1F, 1F) < 0 ? -1 : 1;
            // Right-side spawns get one extra unit: with px 10 and offset 3, dir 1 gives x 14 and
            // dir -1 gives x 7.
            pos.x = px + offset * dir + (dir > 0 ? 1 : 0);
            var fish = CacheManager.Spawn(Fishes[Random.Range(0, Fishes.Length)], pos, _FishRotation, true);
            fish.transform.parent = transform;
            var flyFish = fish.GetComponent<FlyFish>();
            if (flyFish != null)
            {
                flyFish.WaterHeight = WaterHeight;
                flyFish.WaterSplash = WaterSplash;
                flyFish.Lava = this.Lava;
                flyFish.Speed = Random.Range(MinSpeed, MaxSpeed);
                // Nearer fish leap more steeply: with the defaults, offset 2 gives 45°, offset 3
                // gives 37.5° and offset 4 gives 30°.
                flyFish.Angle = Mathf.Lerp(MinAngle, MaxAngle, 1 - ((offset - MinPlayerOffset) / (MaxPlayerOffset - MinPlayerOffset)));
                // A fish spawned left of the player faces -1, and one spawned to the right faces
                // 1.
                flyFish.SetFaceDirection(flyFish.transform.position.x < px ? -1 : 1);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        var left = transform.position;
        var right = transform.position;
        left.x -= Range;
        right.x += Range;
        GizmosHelper.DrawArrow(right, left, .5f, 10);
    }
}
