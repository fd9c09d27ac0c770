/*
 * Respawn trigger for PipeFlower enemies. Start records the Pipe transform and the Inverse flag
 * from the enemy placed in the scene, and Initialize applies both to each new flower.
 */
using UnityEngine;

public class RespawnFlowerTrigger : RespawnTrigger
{
    #region Variables

    Transform _Pipe;
    bool _Inverse;

    #endregion

    void Start()
    {
        if (Instance != null)
        {
            PipeFlower pf = Instance.GetComponent<PipeFlower>();
            if (pf != null)
            {
                _Pipe = pf.Pipe;
                _Inverse = pf.Inverse;
            }
        }
    }
    protected override void Initialize(Enemy e)
    {
        PipeFlower pf = e as PipeFlower;
        if (pf != null)
        {
            pf.Pipe = _Pipe;
            pf.Inverse = _Inverse;
        }
    }
}
