using UnityEngine;

/// <summary>
/// WaterRenderer extends Water2DRenderer2 making water prefab in scene very small amount of code.
/// </summary>
public class WaterRenderer : Water2DRenderer2
{
	protected override void Awake() {
		base.Awake ();
		if(Water == null)
		{
			Water = global::Water.Instance;
		}
	}

	/// <summary>
	/// Draws the water Gizmo in color blue
	/// </summary>
	private void OnDrawGizmosSelected() {
		Gizmos.color = new Color (0, 0, 1, 0.6f);// blue gism
		Vector3 pos = transform.position;
		// The transform marks the bottom edge, so the cube centre is raised by half the height.
		pos.y += Height * 0.5f;
		Vector3 size = new Vector3 (Width, Height, 0.2f);
		// With a left pivot the transform is the left edge, so the centre shifts right by half the
		// width.
		if (LeftPivot) 
		{
			pos.x += Width*0.5f;
		}
		Gizmos.DrawCube(pos, size);
	}

	/// <summary>
	/// Returns true if water contains given x coordinate.
	/// </summary>
	/// <param name="x">The x coordinate to test.</param>
	public bool Contains(float x)
	{
		if (IsDestroyed) {
			return false;
		}
		if (LeftPivot) 
		{
			float minx = transform.position.x;
			// Both bounds are exclusive; with Width 4 at x 10, only 10 < x < 14 counts.
			return x>minx && x<(minx+Width);
		} else {
			// Centred pivot: Width 4 at x 10 covers 8 < x < 12, edges excluded.
			return (Mathf.Abs(x-transform.position.x)< Width*0.5f);
		}
	}

}
