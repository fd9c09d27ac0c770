/*
 * Respawn trigger for TurtleFly enemies. Start keeps the Height of the scene-placed enemy, and
 * Initialize copies it to each respawned one.
 */
using UnityEngine;

public class RespawnTurtleFlyTrigger : RespawnTrigger
{
    #region Variables

    float _Height;

    #endregion

    void Start()
    {
        if (Instance != null)
        {
            TurtleFly tf = Instance.GetComponent<TurtleFly>();
            if (tf != null)
            {
                // If the original has no TurtleFly, _Height stays 0 and respawns get 0.
                _Height = tf.Height;
            }
        }
    }
    protected override void Initialize(Enemy e)
    {
        TurtleFly tf = e as TurtleFly;
        if (tf != null)
        {
            tf.Height = _Height;
        }
    }
}
