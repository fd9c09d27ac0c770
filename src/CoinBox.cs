/*
 * Pays out one coin per Act, up to CointCount, and ignores hits that come within 0.2 seconds of
 * the last one. The first hit opens a time window. The box switches to DeactiveMat on the hit that
 * empties it or that finds the window has passed.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

public class CoinBox : QBox
{
    public Material DeactiveMat;
    public int CointCount = 10;
    public GameObject CoinPrefab;

    TimeWatch _TimerTW;
    TimeWatch _StepTW;

    public override bool Act()
    {
        if (_StepTW.IsEnabledButNotOver) return false;

        if (CointCount <= 0) return false;

        // The window is half a second per remaining coin plus half a second, so 10 coins give 10 *
        // 0.5 + 0.5 = 5.5 seconds.
        if (!_TimerTW.IsEnabled)
            _TimerTW.Begin((CointCount * 0.5f) + 0.5f);
        _StepTW.Begin(0.2f);

        CointCount--;

        if (Mover != null)
            Mover.Go();

        if (CoinPrefab != null)
            CacheManager.Spawn(CoinPrefab, SpawnPosition.position + new Vector3(0f, 0f, -1f), Quaternion.identity);

        if (CointCount <= 0 || _TimerTW.IsEnabledAndOver)
        {
            CointCount = 0;
            _TimerTW.End();
            var boxRenderer = GetComponentInChildren<Renderer>();
            if (boxRenderer != null)
                boxRenderer.material = DeactiveMat;
        }

        CheckAbove();
        SaveGame.AddCoin(1, true);

        ScoreHud.ShowScore(SpawnPosition.position, ScoreValues.Coin, 0.5f);

        return true;
    }
}
