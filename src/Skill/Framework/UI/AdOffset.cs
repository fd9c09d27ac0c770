/*
 * Moves a RectTransform's anchors by Offset while the static IsEnable flag is on, and restores the
 * anchors saved in Awake when it is off. Changing the flag re-applies every enabled instance in
 * the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	[RequireComponent (typeof(RectTransform))]
	public class AdOffset : MonoBehaviour
	{
		public Vector2 Offset = new Vector2(0,0.08f);
		
		public bool AnchorMin = true;
		public bool AnchorMax = false;
		
		static bool _IsEnable = false;
		public static bool IsEnable 
		{
			get{ return _IsEnable; }
			set{
				if(_IsEnable != value)
				{
					_IsEnable = value;

					var items = GameObject.FindObjectsOfType<AdOffset>();
					if(items != null)
					{
						foreach(var item in items)
						{
							if(item.enabled)
							{
								item.Apply();
							}
						}
					}
				}
			}
		}
		
		RectTransform _Rect;
		Vector2 _SavedAnchorMin;
		Vector2 _SavedAnchorMax;
		void Awake()
		{
			_Rect = GetComponent<RectTransform>();
			_SavedAnchorMin = _Rect.anchorMin;
			_SavedAnchorMax = _Rect.anchorMax;
		}
		
		void OnEnable()
		{
			Apply();
		}
		
		public void Apply ()
		{
			// Starting from the saved anchors keeps the offset from stacking: anchorMin (0,0) with
			// Offset (0,0.08) stays (0,0.08) however often Apply runs.
			var min = _SavedAnchorMin;
			var max = _SavedAnchorMax;

			if(_IsEnable)
			{
				if(AnchorMin)  min += Offset;
				if(AnchorMax)  max += Offset;
			}

			_Rect.anchorMin = min;
			_Rect.anchorMax = max;
		}
	}
}
