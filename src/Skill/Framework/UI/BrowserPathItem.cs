/*
 * One path row of a file browser: Path reads and writes the label text, Click passes the row to
 * Browser.PathButtonClick, and setting Index tints the background for alternating rows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
	public class BrowserPathItem : MonoBehaviour 
	{
		public UnityEngine.UI.Text Text;
		public Image Background;

		public string Path
		{
			get{ return Text.text; }
			set{ Text.text = value; }
		}
		
		public FileBrowser Browser {get;set;}
		
		public Color EvenBackColor = Color.white;
		public Color OddBackColor = Color.white;
		
		int _Index = 0;
		public int Index 
		{
			get{ return _Index; }
			set
			{
				_Index = value;
				if(Background != null)
				{
					// Indexes 0, 2 and 4 take EvenBackColor, while 1 and 3 take OddBackColor.
					if(_Index % 2 == 0)
					{
						Background.color = EvenBackColor;
					}
					else
					{
						Background.color = OddBackColor;
					}
				}
			}
		}

		public void Click()
		{
			if(Browser != null)
			{
				Browser.PathButtonClick(this);
			}
		}
	}
}
