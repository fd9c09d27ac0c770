/*
 * Sets the child alignment of the VerticalLayoutGroup on the same object from the selected
 * localization language, falling back to the alignment it had at Start when no entry matches.
 * Start caches the component and that default, then forces an update. OnEnable and the static
 * UpdateAll re-apply only when the language differs from the last one applied.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework.UI;

namespace Skill.Framework.UI
{
    [RequireComponent(typeof(VerticalLayoutGroup))]
	public class LocalizedVerticalLayoutGroup : MonoBehaviour
	{

		public LocalizedVerticalLayoutGroup.AlignmentData[] Alignmens;
		VerticalLayoutGroup _VerticalLayoutGroup;
		/// <summary>
		/// Last applied language; a call with an unchanged language and no force does nothing.
		/// </summary>
		Localization.Language _Language;
		bool _Initialized;
		TextAnchor _DefaultAlignmen;

		[System.Serializable]
		public class AlignmentData
		{
			public Localization.Language Language;
			public TextAnchor Anchor;
		}


		void Start()
		{
			_VerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
			if(_VerticalLayoutGroup != null)
			{
				_DefaultAlignmen = _VerticalLayoutGroup.childAlignment;
			}
			_Initialized = true;
			// Forced because _Language begins at its default value, which may already equal the
			// selected language and would skip the first pass.
			UpdateAlignment(true);
		}
		void OnEnable()
		{
			if(_Initialized)
			{
				UpdateAlignment(false);
			}
		}

		/// <summary>
		/// Updates the alignment of this layout component.
		/// </summary>
		public void UpdateAlignment(bool force = false)
		{
			if (Localization.HasInstance)
			{
				if(_VerticalLayoutGroup != null)
				{
					if (_Language != Localization.SelectedLanguage || force)
					{
						_Language = Localization.SelectedLanguage;

						LocalizedVerticalLayoutGroup.AlignmentData settings = null;
						//find language configuration
						for (int i = 0; i < Alignmens.Length; i++)
						{
							// The first matching entry wins, so later entries for the same
							// language are ignored.
							if (Alignmens[i].Language == _Language)
							{
								settings = Alignmens[i];
								break;
							}
						}

						if (settings != null)
						{
							_VerticalLayoutGroup.childAlignment = settings.Anchor;
						}
						else
						{
							_VerticalLayoutGroup.childAlignment = _DefaultAlignmen;
						}

					}
				}
			}
		}

		/// <summary>
		/// Applies localized alignmennt confirations to all instances in the current scene.
		/// </summary>
		public static void UpdateAll()
		{
			var all = Object.FindObjectsOfType<LocalizedVerticalLayoutGroup>();
			if(all != null)
			{
				for (int i = 0; i < all.Length; i++)
				{
					// Inactive instances are skipped here; OnEnable applies any pending change
					// when they are enabled again.
					if(all[i].isActiveAndEnabled)
                    {
						all[i].UpdateAlignment(false);
					}
				}
			}
		}

	}
}
