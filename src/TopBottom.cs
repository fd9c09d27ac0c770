using UnityEngine;

/// <summary>
/// Точки сверху и снизу. Максимум и минимум
/// </summary>
public class TopBottom : MonoBehaviour
{
    public Transform Top;
    public Transform Bottom;
}
