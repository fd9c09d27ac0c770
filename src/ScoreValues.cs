/*
 * Turns the score table in GameDatabase.Instance.Values into score amounts, read again on every
 * property access. Item and event scores come back unchanged, while most enemy scores are adjusted
 * by the current Player.Instance.KillCombo, either multiplied or, for pushed shells, added to.
 * GetScore maps an EnemyType to one of these properties, scaling the boss score by the world
 * number.
 */
using UnityEngine;

public static class ScoreValues
{
	public static int Coin            => GameDatabase.Instance.Values.Coin;
	public static int PowerUp         => GameDatabase.Instance.Values.PowerUp;
	public static int Star            => GameDatabase.Instance.Values.Star;
	public static int BrickBox        => GameDatabase.Instance.Values.BrickBox;
	public static int Boss            => GameDatabase.Instance.Values.Boss;
	public static int PipeFlower      => GameDatabase.Instance.Values.PipeFlower;
	public static int FireWork        => GameDatabase.Instance.Values.FireWork;
	public static int Second          => GameDatabase.Instance.Values.Second;
	public static int Head            => GameDatabase.Instance.Values.Head;
	public static int[] FlagPole      => GameDatabase.Instance.Values.FlagPole;
	public static int Goomba          => GetComboScore(GameDatabase.Instance.Values.Goomba);
	public static int Togezo          => GetComboScore(GameDatabase.Instance.Values.Togezo);
	public static int Fish            => GetComboScore(GameDatabase.Instance.Values.Fish);
	public static int Octopus         => GetComboScore(GameDatabase.Instance.Values.Octopus);
	public static int Turtle          => GetComboScore(GameDatabase.Instance.Values.Turtle);
	public static int TurtleShell     => GetComboScore(GameDatabase.Instance.Values.TurtleShell);
	public static int PushTurtleShell => GetComboScoreAdd(GameDatabase.Instance.Values.PushTurtleShell);
	public static int Bros            => GetComboScore(GameDatabase.Instance.Values.Bros);
	public static int Jugem           => GetComboScore(GameDatabase.Instance.Values.Jugem);
	public static int Killer          => GetComboScore(GameDatabase.Instance.Values.Killer);
	public static int Met             => GetComboScore(GameDatabase.Instance.Values.Met);
	public static int MetShell        => GetComboScore(GameDatabase.Instance.Values.MetShell);
	public static int PushMetShell    => GetComboScoreAdd(GameDatabase.Instance.Values.PushMetShell);

	/// <summary>
	/// Multiplies the base score by the kill combo, so base 100 at combo 3 gives 300, and a combo
	/// of 0 gives 0. With no player, the base value is returned.
	/// </summary>
	private static int GetComboScore(int value)
	{
		if (Player.Instance != null)
			return (value * Player.Instance.KillCombo);

		return value;
	}
	/// <summary>
	/// Adds 100 per combo step instead of multiplying, so base 500 at combo 2 gives 700. With no
	/// player, the base value is returned.
	/// </summary>
	private static int GetComboScoreAdd(int value)
	{
		if (Player.Instance != null)
			return (value + Player.Instance.KillCombo * 100);

		return value;
	}


	public static int ScaleScore(int score)				=> score + 200;


	public static int GetScore(EnemyType type, int world)
	{
		switch (type)
		{
			case EnemyType.Goomba:
				return Goomba;
			case EnemyType.Turtle:
				return Turtle;
			case EnemyType.PipeFlower:
				return PipeFlower;
			case EnemyType.Bros:
				return Bros;
			case EnemyType.Fish:
				return Fish;
			case EnemyType.Met:
				return Met;
			case EnemyType.Jugem:
				return Jugem;
			case EnemyType.Killer:
				return Killer;
			case EnemyType.Octopus:
				return Octopus;
			case EnemyType.Bowser:
				// Boss score grows with the world number, so a Boss value of 5000 in world 3 gives
				// 15000.
				return Boss * world;
			case EnemyType.Togezo:
				return Togezo;
			case EnemyType.TurtleFly:
				// Flying turtles score the same as walking ones.
				return Turtle;
		}

		// Enemy types without a case score nothing.
		return 0;
	}
}
