using UnityEngine;
using Skill.Framework.Managers;
using Skill.Framework;

public class SunFlower : MonoBehaviour
{
	public GameObject LightParticle;

	/// <summary>
	/// Return <c>true</c> if SunFlower is grabbed
	/// </summary>
	public bool IsGrabbed { get; private set; }
	
	/// <summary>
	/// Grab this instance.
	/// </summary>
	public void Grab()
	{
		IsGrabbed = true;
	}

	protected virtual void OnEnable ()
	{
		// An instance re-enabled from the cache starts ungrabbed.
		IsGrabbed = false;
	}

	private void Light()
	{
		if (LightParticle != null) 
		{
			Vector3 pos = transform.position;
			// The particle appears 1 unit further along z and 0.5 higher.
			pos.z += 1;
			pos.y += 0.5f;
			CacheManager.Spawn (LightParticle, pos, LightParticle.transform.rotation);
		}
	}
}
