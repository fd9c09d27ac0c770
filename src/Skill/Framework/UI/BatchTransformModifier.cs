/*
 * Copies this object's RectTransform layout (pivot, anchors, offsets, and optionally position,
 * rotation and scale) onto every non-null entry of Transforms when Validate runs, including from
 * the inspector context menu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	public class BatchTransformModifier : MonoBehaviour 
	{
		public RectTransform[] Transforms;
		
		public bool Position = true;
		public bool Rotation = true;
		public bool Scale = true;

		[ContextMenu("Validate")]
		public void Validate()
		{
			var self = GetComponent<RectTransform>();

			if(self != null && Transforms != null)
			{
				for(int i=0;i<Transforms.Length;i++)
				{
					if(Transforms[i] != null)
					{
						Transforms[i].pivot = self.pivot;
						Transforms[i].anchorMin = self.anchorMin;
						Transforms[i].anchorMax = self.anchorMax;
						Transforms[i].offsetMin = self.offsetMin;
						Transforms[i].offsetMax = self.offsetMax;
						
						// The local position is copied after the offsets, so it can move the rect
						// that the offsets placed.
						if(Position) 		Transforms[i].localPosition = self.localPosition;
						if(Rotation) 		Transforms[i].localRotation = self.localRotation;
						if(Scale) 			Transforms[i].localScale = self.localScale;
					}
				}
			}
		}
	}
}
