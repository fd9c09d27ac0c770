/*
 * Renders the lava surface and places its Blubs and Drops children half a unit below the surface
 * height.
 */
using UnityEngine;

public class LavaRenderer : Water2DRenderer
{
	public Transform Blubs;
	public Transform Drops;

	protected override void Awake()
	{
		base.Awake();
		
		if (Water == null)
			Water = Lava.Instance;
		
		SetLocalPos(Blubs, -0.5f);
		SetLocalPos(Drops, -0.5f);
	}
	
	void SetLocalPos(Transform child, float yOffset)
	{
		if (child != null)
		{
			Vector3 pos = child.localPosition;
			// For example, a Height of 3 puts the child at local y 2.5.
			pos.y = Height + yOffset;
			
			child.localPosition = pos;
		}
	}
}
