/*
 * Respawn trigger for Bros enemies. Start reads the Levels array from the enemy placed in the
 * scene, and Initialize gives that array to each new Bros.
 */
using Skill.Framework;
using UnityEngine;

public class RespawnBrosTrigger : RespawnTrigger
{
    #region Variables

    float[] _Levels;

    #endregion


    void Start()
    {
        if (Instance != null)
        {
            Bros bros = Instance.GetComponent<Bros>();
            if (bros != null)
            {
                _Levels = bros.Levels;
            }
        }

    }
    protected override void Initialize(Enemy e)
    {
        Bros bros = e as Bros;
        if (bros != null)
        {
            // The same array object is assigned, so every respawned Bros shares it with the
            // original.
            bros.Levels = _Levels;
        }
    }
}
