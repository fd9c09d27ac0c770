/*
 * Question box that spawns a mushroom for a small player and a flower otherwise, chosen when Spawn
 * runs after the box's delay rather than when it is hit.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Question Box used to spawn mushroom for player
/// </summary>
public class QBoxRedMashroom : QBoxSpawn 
{
	public GameObject MashroomPrefab;
	public GameObject FlowerPrefab;
	/// <summary>
	/// The speed of new created Mashroom
	/// </summary>
	public float Speed = -1f;

	protected override void Spawn()
	{
		GameObject spawnPrefab = null;

		if (Player.Instance.Size == PlayerSize.Small) 
		{
			spawnPrefab = MashroomPrefab;
		} 
		else 
		{
			spawnPrefab = FlowerPrefab;
		}

		if (spawnPrefab != null) 
		{
			GameObject mashroomObj = CacheManager.Spawn(spawnPrefab,
			                                            SpawnPosition.position, Quaternion.Euler(0,180,0));
			if (Speed > 0f) 
			{
				Mashroom mash = mashroomObj.GetComponent<Mashroom>();
				if (mash != null) 
				{
					mash.Speed += Speed;
				}
			}
			Global.Instance.PlayOneShot(Audio, Apears, Skill.Framework.Audio.SoundCategory.FX);
		} 
		else 
		{
			Debug.LogError(string.Format("Miss reference : Mashroom not found"));
		}
	}

	public override GameObject GetPrefab ()
	{
		// With no player present the mushroom is reported, matching the small-player case.
		if (Player.Instance == null) return MashroomPrefab;
		if (Player.Instance.Size == PlayerSize.Small) 
		{
			return MashroomPrefab;
		} 
		else 
		{
			return FlowerPrefab;
		}
	}
}
