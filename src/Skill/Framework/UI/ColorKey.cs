/*
 * Names a ColorBank entry for this object; enabling it, or choosing the Refresh menu item, applies
 * that entry to the chosen component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	public class ColorKey : MonoBehaviour 
	{
		public ComponentSelection Component;
		public enum ComponentSelection{Auto,Text,Button,Image,ToggleTextColor,Outline,Shadow}

		public string Key = "Text";

		void OnEnable()
		{
			Refresh();
		}
		
		[ContextMenu("Refresh")]
		public void Refresh()
		{
			ColorBank.Refresh(this);
		}
		
	}
}
