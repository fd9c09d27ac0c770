/*
 * On each left click, casts a ray from the main camera through the mouse onto a plane at the
 * water's position and splashes the water at the hit point's x.
 */
using UnityEngine;

public class TestWater : MonoBehaviour
{
	public Water2D Water;
	public float Speed = 10f;
	
	void Update () 
	{
		if (Input.GetMouseButtonDown(0) && Water != null)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			Plane plane = new Plane(Vector3.back, Water.transform.position);
			
			float dist;
			if (plane.Raycast(ray, out dist))
			{
				float x = ray.GetPoint(dist).x;
				Water.MakeSplash(x, Speed);
			}
		}
	}
}
