/*
 * Question box that spawns a mushroom at SpawnPosition. When the prefab is an extra life or extra
 * mushroom, the box gets a hidden id; if that id was already seen, Awake swaps in the prefab of a
 * random Replace1Up box, and the first successful Act records the id as seen.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine.SceneManagement;

/// <summary>
/// Question Box used to spawn mushroom for player
/// </summary>
public class QBoxGreenMashroom : QBoxSpawn
{
	public GameObject MashroomPrefab;
	/// <summary>
	/// The speed of new created Mashroom
	/// </summary>
	public float Speed;
	private int _Id;
	private bool _GMushroom;

	protected override void Spawn()
	{
		if (MashroomPrefab != null)
		{
			GameObject mashroomObj = CacheManager.Spawn(MashroomPrefab,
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

	public override bool Act ()
	{
		bool acted = base.Act ();
		// base.Act returns true only once per box, so the id is stored at most once.
		if (acted && _GMushroom) {
			SaveGame.SeeHidden(_Id);
			_GMushroom = false;
		}
		return acted;
	}

	protected override void Awake ()
	{
		base.Awake ();
		Mashroom mush = MashroomPrefab.GetComponent<Mashroom> ();
		if (mush != null) {
			if (mush.ExtraLife || mush.ExtraMushroom) {
				_GMushroom = true;
				// Example: build index 2 at (10.3, 4.6) gives 2*1000000 + floor(206 + 4.6) =
				// 2000210.
				_Id = SceneManager.GetActiveScene().buildIndex * 1000000 +
					Mathf.FloorToInt(transform.position.x * 20 + transform.position.y);
				if (SaveGame.IsHiddenSeen(_Id)) {
					GameObject go = GlobalSettings.MyInstance.Replace1Up[Random.Range(0, GlobalSettings.MyInstance.Replace1Up.Length)];
					QBoxSpawn qb = go.GetComponent<QBoxSpawn>();
					if(qb != null) {
						MashroomPrefab = qb.GetPrefab();
					}
				}
			}
		}
	}

	public override GameObject GetPrefab()
	{
		return MashroomPrefab;
	}
}
