using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Skill.Serialization.Json;
using System.Collections;
using UnityEngine.SceneManagement;
using Skill.Framework.UI;
using Skill.Framework;

namespace Skill.Framework.UI
{

/// <summary>
/// Top most menu
/// </summary>
public class MainMenu : MenuManager 
{

	/// <summary>
	/// The main menu page.
	/// </summary>
	public MenuPage StartPage;
	/// <summary>
	/// Fading to affect when quitting or starting the game
	/// </summary>
	public Fading Fading;

    /// <summary>
    /// These menu pages will be shown activetd solely for the sake of layout rebuild an assist. They will be deactivated after
    /// </summary>
    public MenuPage[] LayoutBuildPages;

    /// <summary>
    /// Time elapsed since the game was quited from menu
    /// </summary>
    TimeWatch _QuitTW;

	/// <summary>
	/// Time elapsed since escape key pressed
	/// </summary>
	TimeWatch _EscapeTW;


	protected override void Start()
	{

		base.Start();

		this.NeverEmpty = true;

		//make sure all pages are deactivated at start
		for (int i = 0; i < this.transform.childCount; i++)
		{
			MenuPage page = this.transform.GetChild(i).GetComponent<MenuPage>();
			if (page != null)
			{
				if (page != StartPage && page.gameObject.activeSelf)
				{
					page.gameObject.SetActive(false);
				}
			}
		}

		//show start page
		if (this.StartPage != null)
		{
			ShowPage(this.StartPage);
		}

		//if there is a fading to pull out, make sure it is black at time 0
		if (this.Fading != null)
		{
			// Start fully covered; Startup fades it out after the layouts are built.
			this.Fading.Alpha = 1;
		}

        if(LayoutBuildPages != null)
        {
            foreach (var item in LayoutBuildPages)
            {
                // Activated only so their layouts get built this frame; Startup deactivates them
                // again.
                item.gameObject.SetActive(true);
            }
        }

        StartCoroutine( Startup());
    }

    IEnumerator Startup()
    {
        // Wait for end of frame so the layout pass runs before the pages are hidden and the screen
        // fades in.
        yield return new WaitForEndOfFrame();
        if(LayoutBuildPages != null)
        {
            foreach (var item in LayoutBuildPages)
            {
                item.gameObject.SetActive(false);
            }
        }

        if (this.Fading != null)
        {
            this.Fading.FadeToZero(false);
        }

    }


    /// <summary>
    /// Quits game if last was not pressed too soon
    /// </summary>
    public virtual void QuitGame()
	{
		// A quit is already timed; repeated calls are ignored until Update quits.
		if (_QuitTW.IsEnabled) //it is still in progress quitting the game
		{
			return;
		}


		//if possible let load screen fade the screen and quit, other wise just fade the screen with the fading in this page
		if (SceneLoadManager.Instance != null)
		{
			if (this.Fading != null)
			{
				SceneLoadManager.Instance.FadeScreen = this.Fading;
			}

			//will quit game in about this time
			SceneLoadManager.Instance.Quit();

			//make sure success quit on time, or do it here
			float fadeOutTime = this.Fading != null ? this.Fading.FadeOutTime : 0f;
			// Fallback: Update calls Application.Quit when this runs out, e.g. FadeOutTime 1 +
			// ExtraDelay 0.5 + 0.5 = 2 seconds.
			_QuitTW.Begin(fadeOutTime + SceneLoadManager.Instance.ExtraDelay + 0.5f); // give it 0.5f extra time to quit

		}
		else if (this.Fading != null)
		{
			_QuitTW.Begin(this.Fading.FadeOutTime + 0.5f); // give it 0.5f extra time to quit

			//begin fade, when over, game should be quit
			this.Fading.FadeToOne(false);
			if (this.Fading.UIElement != null)
			{
				// Let the overlay take pointer raycasts during the fade-out.
				this.Fading.UIElement.raycastTarget = true;
			}
		}
		else
		{
			_QuitTW.Begin(.5f);
		}
	}


	protected override void Update()
	{

		if (_QuitTW.IsEnabledAndOver)
		{
			_QuitTW.End();
			Application.Quit();
		}


		if (!Tutorial.IsShowing && UserPressedMenuButton())
		{
			if (this.TopPage != null)
			{

				// A dialog or deeper page is closed first; quitting is only considered when the
				// start page is alone on the stack.
				if (this.PageStackCount > 1 || this.TopDialog != null)
				{
					Back();
				}
				else if (this.PageStackCount == 1 && this.StartPage != null && this.TopPage == this.StartPage)
				{
					//last page and escape is pressed twice too fast, do quit
					if (_EscapeTW.IsEnabledButNotOver)
					{
						QuitGame();
					}
					else
					{
						// A second press within 0.3 seconds of this one quits.
						_EscapeTW.Begin(0.3f);
					}
				}
			}
		}

		base.Update();
	}

	protected virtual bool UserPressedMenuButton()
	{
		return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button7);
	}

}
}
