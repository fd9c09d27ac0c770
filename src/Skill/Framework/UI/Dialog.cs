/*
 * A menu page that shows a title, message, icon and relabelled buttons, then reports the chosen
 * DialogResult to a callback once it leaves the menu stack. Requests made while it is visible or
 * stacked are queued and replayed one at a time from Hide. Close records the result and goes back,
 * while AllowBack decides whether a plain back is allowed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Skill.Framework.GUI;
using System.Collections.Generic;

namespace Skill.Framework.UI
{
	public class Dialog : MenuPage 
	{
		public DialogResult BackResult;

		public UnityEngine.UI.Text Title;
		public UnityEngine.UI.Text Message;
		public Image Icon;

		public ButtonLink [] Buttons;
		
		public event EventHandler Closed;
		protected virtual void OnClosed()
		{
			if(Closed != null)
			{
				Closed(this, EventArgs.Empty);
			}
		}

		#region Dialog

		public void ShowDialog(Action<DialogResult> response, params TextLink[] links)
		{
			ShowDialog(null, null, response, links);
		}

		public void ShowDialog(string title, string message, Action<DialogResult> response, params TextLink[] links)
		{
			ShowDialog(title, message, null, response, links);
		}

		public void ShowDialog(string title, string message, Sprite icon, Action<DialogResult> response = null, params TextLink[] links)
		{
			if(Menu != null)
			{
				// Only one request is shown at a time; later ones wait in arrival order.
				if(IsVisible || Menu.IsInStack(this))
				{
					if(_ScheduledShows == null) _ScheduledShows = new List<DialogParameters>();
					
					_ScheduledShows.Add(new DialogParameters{
						Title = title, 
						Message = message, 
						Icon = icon, 
						Response = response, 
						Links = links});
				}
				else
				{
					// The result is reset so that a back without Close falls through to BackResult
					// in AllowBack.
					_Result = DialogResult.None;
					_Response = response;
					Menu.ShowDialog(this);
					if(Title != null) Title.text = title;
					if(Message != null) Message.text = message;
					if(Icon != null) Icon.sprite = icon;
					
					UpdateLinks(links);
				}
			}
		}
		
		Action<DialogResult> _Response;
		DialogResult _Result = DialogResult.None;
		string[] _DefaultTexts;

		List<DialogParameters> _ScheduledShows;

		void UpdateLinks(TextLink[] links)
		{
			if(links == null || links.Length == 0) return;
			
			if(Buttons == null || Buttons.Length == 0) return;
			
			for(int i=0;i<Buttons.Length;i++)
			{
				// Each button takes the text of the first link carrying its result. A button with
				// no link gets back the label captured on the first Show, which undoes text left
				// by an earlier dialog.
				var lnk = FindTextLink(links, Buttons[i].Link);
				
				if(lnk != null)
				{
					Buttons[i].Text.text = lnk.Text;
				}
				else if(_DefaultTexts != null)
				{
					Buttons[i].Text.text = _DefaultTexts[i];
				}
			}
		}

		static TextLink FindTextLink(TextLink[] links, DialogResult link)
		{
			foreach(var item in links)
			{
				if(item.Link == link) return item;
			}
			
			return null;
		}
		
		public void Close(DialogResult result)
		{
			_Result = result;
			OnClosed();
			Back();
		}

		public override bool AllowBack()
		{
			// Back is allowed once Close has set a result, or when BackResult is not None, in
			// which case the back reports BackResult. With both set to None, back cannot dismiss
			// the dialog.
			if(_Result != DialogResult.None || BackResult != DialogResult.None)
			{
				if(_Result == DialogResult.None)
				{
					_Result = BackResult;
				}
				return true;
			}
			return false;
		}
		
		public override void Hide(bool isInStack)
		{
			base.Hide(isInStack);
			
			// Only a hide that removes the page from the stack delivers the response and starts
			// the next queued dialog.
			if(!isInStack)
			{
				if(_Response != null)
				{
					_Response(_Result);
				}
				
				_Result = DialogResult.None;

				if(_ScheduledShows != null && _ScheduledShows.Count > 0)
				{
					var param =_ScheduledShows[0];
					_ScheduledShows.RemoveAt(0);
					ShowDialog(param.Title, param.Message, param.Icon, param.Response, param.Links);
				}
			}
		}
		
		public override void Show (bool wasInStack)
		{
			base.Show (wasInStack);
			
			// The labels are captured once, on the first show, as defaults for buttons that a
			// later dialog gives no link.
			if(_DefaultTexts == null && Buttons != null)
			{
				 _DefaultTexts = new string[Buttons.Length];
				for(int i=0;i<Buttons.Length;i++)
				{
					_DefaultTexts[i] = Buttons[i].Text.text;
				}
			}
		}

		[System.Serializable]
		public class ButtonLink
		{
			public DialogResult Link;
			public UnityEngine.UI.Text Text;
		}
		
		public class TextLink
		{
			public string Text;
			public DialogResult Link;
		}

		class DialogParameters
		{
			public string Title;
			public string Message;
			public Sprite Icon;
			public Action<DialogResult> Response;
			public TextLink[] Links;
		}
		#endregion
	}
}
