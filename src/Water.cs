/*
 * Water surface that tracks its instance and reports whether an x position lies inside any
 * WaterRenderer found when it awoke.
 */
using UnityEngine;

public class Water : Water2D
{
	public GameObject SplashPrefab;
	private WaterRenderer[] _Renderes;
	public static Water Instance { get; private set; }

	protected override void Awake()
	{
		Instance = this;
		base.Awake();
		
		_Renderes = FindObjectsOfType<WaterRenderer>();	
	}
	
	protected override void Update()
	{
		// Instance is reassigned every frame, so with several Water objects it ends on whichever
		// updated last.
		Instance = this;
		base.Update();
	}
	
	public bool Contains(float x)
	{
		foreach (var rend in _Renderes)
		{
			if (rend.Contains(x))
				return true;
		}
		
		return false;
	}
}
