/*
 * Makes a Button close its parent Dialog with a fixed Result; the click listener is added in Start
 * and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework.GUI;

namespace Skill.Framework.UI
{
	[RequireComponent (typeof(Button))]
	public class DialogButton : MonoBehaviour 
	{
		public DialogResult Result;
		Dialog _Dialog;
		Button _Button;
		
		void Start()
		{
			_Dialog = GetComponentInParent<Dialog>();
			_Button = GetComponent<Button>();
			_Button.onClick.AddListener(Click);
		}
		
		void Click()
		{
			// Without a Dialog among its parents, the click does nothing.
			if(_Dialog != null)
			{
				_Dialog.Close(Result);
			}
		}
		
		void OnDestroy()
		{
			if(_Button != null)
			{
				_Button.onClick.RemoveListener(Click);
			}
		}
	}
}
