/*
 * Save counts a use, releases the input locks, spawns the selected character's dummy model and
 * swaps the top bars for the save-me panel. Begin respawns the real character small at a given
 * point, shortens the timer, restarts the music and restores the HUD; its coroutine, run on the
 * Saver registered in Awake, re-enables the pause menu and blinks the player 0.2 seconds later.
 */
using System.Collections;
using UnityEngine;
using Skill.Framework.UI;

public class Saver : MonoBehaviour
{
	private static Saver _Instance = null;
	public static int SaveCount { get; private set; }

	private void Awake ()
	{
		_Instance = this;
		SaveCount = 0;
	}

	private void OnDestroy ()
	{
		if (_Instance == this) {
			_Instance = null;
		}
	}

	public static void Save()
	{
		SaveCount++;
		GameInput.DisableMove = false;
		GameInput.DisableJump = false;
		GameInput.ForceRight = false;
		
		string playerPrefabPath = string.Format ("Characters/{0}Dummy", SaveGame.MyInstance.Profile.SelectedCharacter);
		GameObject playerPrefab = Resources.Load<GameObject> (playerPrefabPath);
		if (playerPrefab != null) {
			Object.Instantiate<GameObject> (playerPrefab);
		} else {
			Debug.LogError ("Invalid player resource path");
		}
		Skill.Framework.Utility.Activate (Hud.Instance.TopBars, false);
		Hud.Instance.SaveMeInfo.SetActive (true);
	}
	
	public static void Begin(Vector3 position)
	{
		GameInput.DisableMove = false;
		GameInput.DisableJump = false;
		GameInput.ForceRight = false;

		// Always spawn player as small size
		SaveGame.SmallSize();
		string playerPrefabPath = string.Format ("Characters/{0}", SaveGame.MyInstance.Profile.SelectedCharacter);
		if (Player.Instance != null) {
			Destroy(Player.Instance.gameObject);
		}
		position.z = 0;
		GameObject playerPrefab = Resources.Load<GameObject> (playerPrefabPath);
		if (playerPrefab != null) {
			Object.Instantiate<GameObject> (playerPrefab, position, playerPrefab.transform.rotation);
			// Player.Instance is read right after instantiation, so it must already refer to the
			// new character.
			Player.Instance.DisableCheckPoint ();
		} else {
			Debug.LogError ("Invalid player resource path");
		}
		// Remaining time is halved with a floor of 30 seconds: 100 left gives 50, 40 left gives
		// 30.
		GameTimer.Instance.ReTime (Mathf.Max (30f, GameTimer.Instance.TimeLeft * 0.5f));
		if (GameTimer.Instance.Harry) {
			MusicPlayer.Instance.PlayFastMusic (true);
		} else {
			MusicPlayer.Instance.PlayMusic (true);
		}
		Skill.Framework.Utility.Activate (Hud.Instance.TopBars, true);
		Hud.Instance.SaveMeInfo.SetActive (false);
		Hud.Instance.EnablePause ();

		PauseMenu.Instance.enabled = false;
		// Needs a live Saver instance, since the coroutine runs on the object registered in Awake.
		_Instance.StartCoroutine (_Instance.BlinkPlayer ());
	}

	private System.Collections.IEnumerator BlinkPlayer()
	{
		yield return new WaitForSeconds(0.2f);
		PauseMenu.Instance.enabled = true;
		if (PauseMenu.Instance.IsVisible) {
			PauseMenu.Instance.Back (null);
		}
		Player.Instance.Blink ();
		if (GamePad.Instance != null) {
			GamePad.Instance.gameObject.SetActive (true);
		}
	}
}
