/*
 * Validate assigns Sprite to each non-null Image in Images; a null array or null entries are
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	public class BatchSpriteModifier : MonoBehaviour, IBatchModifier 
	{
		public Sprite Sprite;
		public Image[] Images;
		
		public void Validate()
		{
			if(Images != null)
			{
				for(int i=0;i<Images.Length;i++)
				{
					if(Images[i] != null)
					{
						Images[i].sprite = Sprite;
					}
				}
			}
		}
	}
}
