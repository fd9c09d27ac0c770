using UnityEngine;

/// <summary>
/// Типы очередей рендера сцены.
/// </summary>
public enum Queue
{
    Background = 1000,
    Geometry = 2000,
    AlphaTest = 2450,
    Front = 3000,
}

/// <summary>
/// Очередь рендера определяет, какие объекты за какими находятся.
/// Задает очередь рендера материалам объекта и переключает основную камеру:
/// для переднего плана в ортографический режим, для заднего фона в перспективный.
/// </summary>
public class RenderQueue : MonoBehaviour
{
    private Renderer _Renderer;

    /// <summary>
    /// Values match Unity's built-in queues. Front equals the Transparent queue, 3000.
    /// </summary>
    public Queue Queue = Queue.Front;

    #region INITIALIZATION

    void Awake()
    {
        _Renderer = GetComponent<Renderer>();
        if (_Renderer != null)
        {
            foreach (Material material in _Renderer.sharedMaterials)
            {
                // sharedMaterials are the material assets themselves, so every renderer using them
                // gets this queue.
                material.renderQueue = (int)Queue;
            }
        }
    }

    #endregion

    /// <summary>
    /// Called for each camera about to render this object. Front objects make Camera.main
    /// orthographic, Background ones make it perspective, and other queues leave it unchanged.
    /// </summary>
    void OnWillRenderObject()
    {
        if (Queue == Queue.Front)
        {
            if (!Camera.main.orthographic)
            {
                Camera.main.orthographic = true;
            }
        }
        else if (Queue == Queue.Background)
        {
            if (Camera.main.orthographic)
            {
                Camera.main.orthographic = false;
            }
        }
    }
}
