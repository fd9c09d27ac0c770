using Skill.Framework;
using UnityEngine;

/// <summary>
/// Shapes a body of Width × Height whose bottom edge is at the transform and whose top edge
/// follows the waves of Water. Surface holds the top edge (world points, left to right), which a
/// mesh is drawn from.
/// </summary>
public class Water2DRenderer : DynamicBehaviour
{
    public Water2D Water;
    public float Width = 10f;
    public float Height = 1f;
    /// <summary>
    /// Points of the top edge per unit of width
    /// </summary>
    public int Resolution = 4;

    public Vector3[] Surface { get; private set; }

    /// <summary>
    /// x of the left edge; the transform is the centre of the bottom edge
    /// </summary>
    protected virtual float Left
    {
        get { return transform.position.x - Width * 0.5f; }
    }

    void LateUpdate()
    {
        int count = Mathf.Max(2, Mathf.CeilToInt(Width * Resolution) + 1);
        if (Surface == null || Surface.Length != count)
            Surface = new Vector3[count];

        Vector3 position = transform.position;
        float left = Left;
        float top = position.y + Height;
        for (int i = 0; i < count; i++)
        {
            float x = left + Width * i / (count - 1);
            float y = top + (Water != null ? Water.GetHeight(x) : 0f);
            Surface[i] = new Vector3(x, y, position.z);
        }
    }
}
