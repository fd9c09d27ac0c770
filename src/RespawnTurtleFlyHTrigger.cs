/*
 * Respawn trigger for TurtleFlyHorizontal enemies. Start keeps the Width of the scene-placed
 * enemy, and Initialize copies it to each respawned one.
 */
using UnityEngine;

public class RespawnTurtleFlyHTrigger : RespawnTrigger
{
    #region Variables

    float _Width;

    #endregion

    void Start()
    {
        if (Instance != null)
        {
            // If the original has no such component, _Width stays 0 and respawns get 0.
            TurtleFlyHorizontal tf = Instance.GetComponent<TurtleFlyHorizontal>();
            if (tf != null)
            {
                _Width = tf.Width;
            }
        }
    }
    protected override void Initialize(Enemy e)
    {
        TurtleFlyHorizontal tf = e as TurtleFlyHorizontal;
        if (tf != null)
        {
            tf.Width = _Width;
        }
    }
}
