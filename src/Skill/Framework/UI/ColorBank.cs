/*
 * Keeps a table of named colour entries in a ScriptableObject loaded from Resources, and applies
 * one entry to a UI component beside a ColorKey. Refresh looks up the key's name and then chooses
 * the target by the key's Component setting. UpdateScene refreshes every ColorKey in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	public class ColorBank : ScriptableObject 
	{
		public ColorData[] Colors;
		
		const string AssetName = "ColorBank";
		const string AssetPath = "Skill/Resources";
		const string AssetExtension = ".asset";
		
		#region singleton I
		
		static ColorBank _Instance ;
		public static ColorBank Instance
		{
			get
			{
				// The bank is loaded on first access. If Resources has no asset named ColorBank,
				// an empty in-memory bank is created instead. Its Colors array is null, so Refresh
				// then changes nothing.
				if(_Instance == null)
				{
					_Instance = Resources.Load(AssetName) as ColorBank;

					if(_Instance == null)
					{
						_Instance = ScriptableObject.CreateInstance<ColorBank>();
					}
				}
				return _Instance;
			}
		}
		
		#endregion
		
		[ContextMenu("Update Scene")]
		public void UpdateScene()
		{
			var items = GameObject.FindObjectsOfType<ColorKey>();
			foreach(var item in items)
			{
				Refresh(item);
			}
		}
		
		public static void Refresh(ColorKey ck)
		{
			var bank = Instance;
			
			if(ck.Key == null) ck.Key = string.Empty;
			
			if(bank.Colors != null)
			{
				var color = FindColor(bank.Colors, ck.Key);
				
				if(color != null)
				{
					// With Auto, the checks run in the order Text, Button, Image, Outline, Shadow,
					// ToggleTextColor, and the first component found wins. A specific selection
					// tries only its own component and changes nothing if that component is
					// absent.
					if(ck.Component == ColorKey.ComponentSelection.Text || ck.Component == ColorKey.ComponentSelection.Auto)
					{
						var text = ck.GetComponent<UnityEngine.UI.Text>();
						if(text != null)
						{
							text.color = color.Color.normalColor;
							text.material = color.Material;
							return;
						}
					}
					
					if(ck.Component == ColorKey.ComponentSelection.Button || ck.Component == ColorKey.ComponentSelection.Auto)
					{
						var button  = ck.GetComponent<Button>();
						if(button != null)
						{
							button.colors = color.Color;
							return;
						}
					}
					
					if(ck.Component == ColorKey.ComponentSelection.Image || ck.Component == ColorKey.ComponentSelection.Auto)
					{
						var image = ck.GetComponent<Image>();
						if(image != null)
						{
							image.color = color.Color.normalColor;
							return;
						}
					}

					if(ck.Component == ColorKey.ComponentSelection.Outline || ck.Component == ColorKey.ComponentSelection.Auto)
					{
						var outline = ck.GetComponent<Outline>();
						if(outline != null)
						{
							outline.effectColor = color.Color.normalColor;
							return;
						}
					}

					if(ck.Component == ColorKey.ComponentSelection.Shadow || ck.Component == ColorKey.ComponentSelection.Auto)
					{
						var shadow = ck.GetComponent<Shadow>();
						if(shadow != null)
						{
							shadow.effectColor = color.Color.normalColor;
							return;
						}
					}

					if(ck.Component == ColorKey.ComponentSelection.ToggleTextColor || ck.Component == ColorKey.ComponentSelection.Auto)
					{
						var toggle = ck.GetComponent<ToggleTextColor>();
						if(toggle != null)
						{
							// The toggle takes the block's normal colour for On and its disabled
							// colour for Off.
							toggle.On = color.Color.normalColor;
							toggle.Off = color.Color.disabledColor;
							return;
						}
					}
				}
				else
				{
					Debug.LogWarning("can not find color with name : " + ck.Key + " in ColorBank");
				}
			}
		}
		
		static ColorData FindColor(ColorData[] colors, string name)
		{
			// Linear search that returns the first entry whose Name equals the key exactly, so
			// with duplicate names only the earliest entry counts.
			for(int i=0;i<colors.Length;i++)
			{
				if(colors[i].Name == name)
				{
					return colors[i];
				}
			}
			return null;
		}
		
		void OnDestroy()
		{
			// The cache is cleared only when it holds this object, so the next Instance access
			// loads the bank again.
			if(_Instance == this)
				_Instance = null;
		}
		
		[System.Serializable]
		public class ColorData
		{
			public string Name;
			public ColorBlock Color;
			public Material Material;
		}
	}
}
