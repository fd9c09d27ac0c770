/*
 * Water surface that publishes the last awakened instance as Lava.Instance.
 */
using UnityEngine;

public class Lava : Water2D
{
	public static Lava Instance { get; private set; }

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
	}
}
