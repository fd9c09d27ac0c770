/*
 * Question box that spawns a star at SpawnPosition turned 192 degrees about y and plays the Apears
 * clip; GetPrefab reports StarPrefab.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Question Box used to spawn star for player
/// </summary>
public class QBoxStar : QBoxSpawn
{
	public GameObject StarPrefab;

	protected override void Spawn()
	{
		if (StarPrefab != null)
		{
			CacheManager.Spawn(StarPrefab, SpawnPosition.position, Quaternion.Euler(0,192,0));
			Global.Instance.PlayOneShot(Audio, Apears, Skill.Framework.Audio.SoundCategory.FX);
		}
		else
		{
			Debug.LogError(string.Format("Miss reference : SpawnPrefab not found"));
		}
	}

	public override GameObject GetPrefab()
	{
		return StarPrefab;
	}
}
