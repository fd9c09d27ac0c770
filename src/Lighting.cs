/*
 * Plays a queued series of firework bursts around the camera and adds a FireWork score for each.
 * DoLighting queues bursts and fixes the spawn area; Update spawns one per Interval, alternating
 * halves, and disables itself when none remain.
 */
using UnityEngine;
using Skill.Framework.Managers;
using Skill.Framework;

public class Lighting : DynamicBehaviour
{
	public static Lighting Instance { get; private set; }

	public GameObject[] Prefabs;
	public float Interval = 1f;
	public Vector3 MinSpread = new Vector3(-4,-2,0);
	public Vector3 MaxSpread = new Vector3(4,4,0);

	private int _Count = 0;
	private TimeWatch _IntervalTW;
	private Vector3 _Min;
	private Vector3 _Middle;
	private Vector3 _Max;
	private bool _Left = false;

	protected override void Awake ()
	{
		Instance = this;
		base.Awake ();
	}

	public void DoLighting(int count)
	{
		enabled = true;
		_Count += count;
		_Min = Camera.main.transform.position;
		_Max = Camera.main.transform.position;
		_Min.z = 0f;
		_Max.z = 0f;
		_Min += MinSpread;
		_Max += MaxSpread;
		// Example: camera at (10,5,-10) with the default spreads gives x 6..14 split at 10 and y
		// 3..9; z is set to -2 when spawning.
		_Middle = (_Max + _Min) * 0.5f;
		_IntervalTW.End ();
	}

	protected override void Update ()
	{
		if (Global.IsGamePaused) {
			return;
		}
		if (_Count > 0 && _IntervalTW.IsOver) {
			Vector3 pos;
			if (_Left) {
				pos = new Vector3(Random.Range(_Min.x, _Middle.x), Random.Range(_Min.y, _Max.y), -2);
			} else {
				pos = new Vector3(Random.Range(_Middle.x, _Max.x), Random.Range(_Min.y, _Max.y), -2);
			}
			_Left = !_Left;
			// A null prefab entry spawns nothing but still scores and uses up one burst.
			GameObject particle = Prefabs[Random.Range(0, Prefabs.Length)];
			if (particle != null) {
				CacheManager.Spawn(particle, pos, Quaternion.identity);
			}
			SaveGame.AddScore(ScoreValues.FireWork);
			_Count--;
			if (_Count > 0) {
				_IntervalTW.Begin(Interval);
			} else {
				_IntervalTW.End();
				enabled = false;
			}
		}
		base.Update ();
	}
}
