/*
 * Validate copies Color onto each non-null Graphic in Graphics; a null array or null entries are
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	public class BatchColorModifier : MonoBehaviour, IBatchModifier 
	{
		public Color Color;
		public Graphic[] Graphics;
		
		public void Validate()
		{
			if(Graphics != null)
			{
				for(int i=0;i<Graphics.Length;i++)
				{
					if(Graphics[i] != null)
					{
						Graphics[i].color = Color;
					}
				}
			}
		}
	}
}
