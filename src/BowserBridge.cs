/*
 * Collapses a bridge made of FallDown child pieces one at a time. Awake gathers and orders the
 * pieces and stretches any BoxCollider along x to match their count. Fall, or ticking ForceFall,
 * disables the bridge collider and starts the sequence. Whenever _FallTW is over, Update then
 * enables the next piece's FallDown with FallPartSpeed, plays FallSound, spawns ParticlePrefab at
 * the piece and restarts the timer with FallPartInterval. IsBroken turns true once the index
 * passes the last piece, and after that Fall does nothing.
 */
using Skill.Framework.Managers;
using Skill.Framework.Audio;
using Skill.Framework;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BowserBridge : Skill.Framework.DynamicBehaviour
{

    #region public

    public bool ForceFall;

    public float FallPartInterval = 0.2f;

    public float FallPartSpeed = 2;

    public AudioClip FallSound;

    public GameObject ParticlePrefab;

    #endregion

    #region private

    private Collider _Collider;

    private AudioSource _Audio;

    private FallDown[] _Childs;

    private bool _IsFalling;

    private TimeWatch _FallTW;

    private int _FallIndex;

    #endregion

    #region Properties

    public static BowserBridge Instance { get; private set; }

    public bool IsBroken { get; private set; }

    #endregion

    #region Unity

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        _Collider = GetComponent<Collider>();
        _Audio = GetComponent<AudioSource>();
        _Childs = GetComponentsInChildren<FallDown>();
        // The comparer sorts by descending x, so index 0 is the rightmost piece and the collapse runs
        // right to left.
        _Childs.QuickSort(new DescendingXComparer());

		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			Vector3 boxSize = box.size;
			// Each piece counts as one unit: 12 pieces give a box 12 wide with its local center at
			// x 6, so it spans local x 0 to 12.
			boxSize.x = _Childs.Length;
			box.size = boxSize;

			Vector3 boxCenter = box.center;
			boxCenter.x = _Childs.Length * 0.5f;
			box.center = boxCenter;
		}

    }

	protected override void Start()
	{
		base.Start();

		BridgeTrigger trigger = GetComponentInChildren<BridgeTrigger>();
		if (trigger != null)
		{
			// Example: a trigger at x 100, 12 pieces and a half view width of 8 give MaxX = 100 +
			// 12 + 3 - 16 = 99.
			trigger.MaxX = trigger.transform.position.x + _Childs.Length + 3 - PlayerCamera.Instance.FrustumHalfWidth * 2;
		}
	}

    public void Fall()
    {
        if (IsBroken) return;
        if (_Collider != null)
        {
            _Collider.enabled = false;
        }
        // With no pieces the Update condition never holds, so the sequence never finishes and
        // IsBroken stays false.
        _FallIndex = 0;
        _IsFalling = true;
        _FallTW.End();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused) return;

        // ForceFall fires once: it is cleared before Fall is called.
        if (ForceFall)
        {
            ForceFall = false;
            Fall();
        }

        if (_IsFalling && _FallIndex < _Childs.Length && _FallTW.IsOver)
        {
            FallDown child = _Childs[_FallIndex];
            if (child != null)
            {
                child.Speed = FallPartSpeed;
                child.enabled = true;
                _FallTW.Begin(FallPartInterval);
                _FallIndex++;

                SpawnParticle(child.transform.position);

                if (_FallIndex >= _Childs.Length)
                {
                    _IsFalling = false;
                    IsBroken = true;
                }
            }
            // A piece destroyed before its turn is passed over.
            else if (++_FallIndex >= _Childs.Length)
            {
                _IsFalling = false;
                IsBroken = true;
            }
        }

        base.Update();
    }

    private void SpawnParticle(Vector3 pos)
    {
        if (FallSound != null && _Audio != null)
        {
            Global.Instance.PlayOneShot(_Audio, FallSound, SoundCategory.FX);
        }
        if (ParticlePrefab != null)
        {
            CacheManager.Spawn(ParticlePrefab, pos, Quaternion.identity, true);
        }
    }


    #endregion

    #region CompateComparer

    /// <summary>
    /// Comparing y against x, in reverse order, gives the descending order; pieces with equal x
    /// compare as 0, so the sort decides their order.
    /// </summary>
    private class DescendingXComparer : IComparer<FallDown>
    {
        public int Compare(FallDown x, FallDown y)
        {
            return y.transform.position.x.CompareTo(x.transform.position.x);
        }
    }

    #endregion
}
