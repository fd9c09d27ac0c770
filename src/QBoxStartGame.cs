using UnityEngine;
using Skill.Framework.Managers;

/// <summary>
/// Question Box used to continue the saved game
/// </summary>
public class QBoxStartGame : QBoxSpawn
{
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void Spawn()
	{
		// Nothing is spawned. After the delay, the hit loads the saved continue level, which is
		// why GetPrefab returns null.
		ContinueGame ();
	}

	private void ContinueGame()
	{
		LevelLoader.MyInstance.Loading2 (SaveGame.ContinueLevel);
	}

	public override GameObject GetPrefab ()
	{
		return null;
	}
}
