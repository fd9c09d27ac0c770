using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A background layer that scrolls with the camera at Parallax times the camera's movement (0
/// stays with the level, 1 stays on the screen).
/// </summary>
public class Background : MonoBehaviour
{
    private static readonly List<Background> _Instances = new List<Background>();

    public float Parallax = 0.5f;

    private float _CameraX;
    private bool _HasCamera;

    private static Transform CameraTransform
    {
        get
        {
            if (PlayerCamera.Instance != null)
                return PlayerCamera.Instance.transform;
            return Camera.main != null ? Camera.main.transform : null;
        }
    }

    void OnEnable()
    {
        _Instances.Add(this);
        _HasCamera = false;
    }

    void OnDisable()
    {
        _Instances.Remove(this);
    }

    void LateUpdate()
    {
        Transform cam = CameraTransform;
        if (cam == null) return;

        float x = cam.position.x;
        if (_HasCamera)
        {
            Vector3 pos = transform.position;
            pos.x += (x - _CameraX) * Parallax;
            transform.position = pos;
        }
        _CameraX = x;
        _HasCamera = true;
    }

    /// <summary>
    /// Move the layer by dx along x (the level is shifted under the camera).
    /// </summary>
    public void Move(float dx)
    {
        Vector3 pos = transform.position;
        pos.x += dx;
        transform.position = pos;
    }

    /// <summary>
    /// After the camera was moved together with the level, take its new place as the reference,
    /// so that the jump is not scrolled as camera movement.
    /// </summary>
    public static void ForceUpdate()
    {
        Transform cam = CameraTransform;
        if (cam == null) return;
        for (int i = 0; i < _Instances.Count; i++)
        {
            _Instances[i]._CameraX = cam.position.x;
            _Instances[i]._HasCamera = true;
        }
    }
}
