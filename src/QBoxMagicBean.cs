/*
 * Question box that spawns a magic bean upside down at SpawnPosition, registers it in Buffer and
 * starts its growth. The Transition values set on the box, such as destination, camera, music and
 * background settings, are copied onto the bean's Transition.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Question Box used to spawn magic bean to goto secret location
/// </summary>
public class QBoxMagicBean : QBoxSpawn 
{
	public GameObject BeanPrefab;
	/// <summary>
	/// The buffer used for keep bean object
	/// </summary>
	public GameObjectBuffer Buffer;
	
	protected override void Spawn()
	{
		if (BeanPrefab != null) 
		{
			GameObject beanObj = CacheManager.Spawn(
				BeanPrefab, SpawnPosition.position, Quaternion.Euler(0,180,180));
			if (Apears != null) {
				Global.Instance.PlayOneShot(Audio, Apears, Skill.Framework.Audio.SoundCategory.FX);
			}
			if (Buffer != null) {
				Buffer.Add(beanObj);
			}
			Transition trans = GetComponent<Transition>();
			Transition beanTrans = beanObj.GetComponent<Transition>();
			// The copy is skipped unless both the box and the spawned bean have a Transition
			// component.
			if (trans != null && beanTrans != null) {
				beanTrans.PipeOut = trans.PipeOut;
				beanTrans.BeanUp = trans.BeanUp;
				beanTrans.DestPosition = trans.DestPosition;
				beanTrans.CameraY = trans.CameraY;
				beanTrans.DeadHeight = trans.DeadHeight;
				beanTrans.FixedCamera = trans.FixedCamera;
				beanTrans.FixedCameraOffset = trans.FixedCameraOffset;
				beanTrans.Swim = trans.Swim;
				beanTrans.Music = trans.Music;
				beanTrans.FastMusic = trans.FastMusic;
				beanTrans.DamageSound = trans.DamageSound;
				beanTrans.EnableBacks = trans.EnableBacks;
				beanTrans.DisableBacks = trans.DisableBacks;
			}
			MagicBean mb = beanObj.GetComponent<MagicBean>();
			// Grow resets the bean's bones and re-enables its Update, so each spawn starts growing
			// from the collapsed state.
			mb.Grow();
		} 
		else 
		{
			Debug.LogError(string.Format("Miss reference : SpawnPrefab not found"));
		}
	}
	
	public override GameObject GetPrefab()
	{
		return BeanPrefab;
	}
}
