using UnityEngine;
using Skill.Piwik;

/// <summary>
/// Play tutorial.
/// </summary>
public class PlayTutorial : MonoBehaviour
{
	#region -- Methods --

	/// <summary>
	/// Abre o tutorial.
	/// </summary>
	public void Play()
	{
		// The scene name must match a level that LevelLoader can load.
		LevelLoader.MyInstance.Load("Tutorial");
		
		// Records the start even when loading fails.
		PiwikTracker.TrackEvent("Tutorial", "Play", string.Empty,string.Empty);
	}

	#endregion
}
