using UnityEngine;
using Skill.Framework;

/// <summary>
/// Base class for all Question Boxs types
/// </summary>
public abstract class QBox : DynamicBehaviour
{
    public Transform SpawnPosition;

	/// <summary>
	/// Get a reference to the UpDownMover the question box is using
	/// </summary>
	public UpDownMover Mover { get; private set; }

	/// <summary>
	/// Get a reference to the AudioSource the question box is using
	/// </summary>
	public AudioSource Audio { get; private set; }

	/// <summary>
	/// Perform a hit on the question box
	/// </summary>
	public abstract bool Act();

	/// <summary>
	/// Check objects located above the question box to kill enemies and bump items.
	/// </summary>
	protected void CheckAbove()
	{
		// Enemies are handled before items. Each check casts its own rays.
		KillAboveEnemy ();
		CheckAboveScore();
	}

	/// <summary>
	/// Check if an enemy is located above the question box to kill it.
	/// </summary>
	private void KillAboveEnemy ()
	{
		Enemy currentEnemy = null;
		BoxCollider collider = GetComponent<BoxCollider> ();
		if (collider != null) {
			// Reach is half the scaled box height plus 0.1, so only things resting on the top face
			// are hit. For example, size.y 1 at scale 1 gives a reach of 0.6.
			float currentDist = collider.size.y * transform.localScale.y * 0.5f + 0.1f;
			Ray ray = new Ray();
			ray.direction = Vector3.up;
			ray.origin = transform.position;
			RaycastHit hit;
			// Check middle
			if (Physics.Raycast (ray, out hit, currentDist, Layers.Enemy)) {
				currentEnemy = hit.collider.GetComponent<Enemy>();
			}
			// Check right
			if (currentEnemy == null) {
				ray.origin = transform.position + new Vector3(collider.size.x * transform.localScale.x * 0.4f,0,0);
				if (Physics.Raycast (ray, out hit, currentDist, Layers.Enemy)) {
					currentEnemy = hit.collider.GetComponent<Enemy>();
				}
			}
			// Check left
			if (currentEnemy == null) {
				ray.origin = transform.position - new Vector3(collider.size.x * transform.localScale.x * 0.4f,0,0);
				if (Physics.Raycast (ray, out hit, currentDist, Layers.Enemy)) {
					currentEnemy = hit.collider.GetComponent<Enemy>();
				}
			}
		}
		// The IsDead check keeps an enemy that is already dying from getting OnDie a second time.
		if (currentEnemy != null && !currentEnemy.IsDead) {
			currentEnemy.OnDie (1);
		}
	}

	/// <summary>
	/// Check if a mushroom or coin is located above the question box to force it up.
	/// </summary>
	private void CheckAboveScore ()
	{
		Mashroom mashroom = null;
		Coin coin = null;
		BoxCollider collider = GetComponent<BoxCollider> ();
		if (collider != null) {
			// This reach is 0.1 longer than the enemy reach, so items sitting slightly higher
			// still get bumped.
			float currentDist = collider.size.y * transform.localScale.y * 0.5f + 0.2f;
			Ray ray = new Ray();
			ray.direction = Vector3.up;
			ray.origin = transform.position;
			// Check middle
			RaycastHit[] hits = Physics.RaycastAll (ray, currentDist, Layers.Score);
			CheckHits(hits, ref mashroom, ref coin);
			// Check right
			if (mashroom == null) {
				ray.origin = transform.position + new Vector3(collider.size.x * transform.localScale.x * 0.4f,0,0);
				hits = Physics.RaycastAll (ray, currentDist, Layers.Score);
				CheckHits(hits, ref mashroom, ref coin);
			}
			// Check left
			if (mashroom == null) {
				ray.origin = transform.position - new Vector3(collider.size.x * transform.localScale.x * 0.4f,0,0);
				hits = Physics.RaycastAll (ray, currentDist, Layers.Score);
				CheckHits(hits, ref mashroom, ref coin);
			}
		}
		if (mashroom != null) {
			mashroom.ForceUp (transform.position);
		}
		if (coin != null) {
			coin.ForceUp();
		}
	}

	/// <summary>
	/// Keeps the first mushroom and the first coin found. A ref that is already set from an earlier
	/// ray is never overwritten.
	/// </summary>
	private void CheckHits(RaycastHit[] hits, ref Mashroom mashroom, ref Coin coin)
	{
		if (hits != null && hits.Length > 0) {
			for (int i=0; i<hits.Length; i++) {
				if (mashroom == null) {
					mashroom = hits[i].collider.GetComponent<Mashroom> ();
				}
				if (coin == null) {
					coin = hits[i].collider.GetComponent<Coin> ();
				}
			}
		}
	}

	protected void MakeSaveObjectDeactive()
	{
		SaveObject saveObj = GetComponent<SaveObject> ();
		if (saveObj != null) {
			saveObj.IsDeactive = true;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Update stays off until a hit enables it.
		enabled = false;
	}

	/// <summary>
	/// Loads any neccesary object here. MUST call the base.GetReferences()
	/// This should be used instead of creating an awake method in derived objects
	/// </summary>
	protected override void GetReferences ()
	{
		// The base references must be loaded before the box's own lookups.
		base.GetReferences ();
		Mover = GetComponent<UpDownMover> ();
		Audio = GetComponent<AudioSource> ();
	}
}
