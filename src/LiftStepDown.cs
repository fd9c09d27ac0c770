using Skill.Framework;
using UnityEngine;

/// <summary>
/// Ступень лифта, сдвигающая плывущего рядом с ней игрока вместе с собой по вертикали
/// </summary>
public class LiftStepDown : LiftStep
{
    /// <summary>
    /// В каком x диапазоне нужно двигаться
    /// </summary>
    public float Size = 1.5f;

    /// <summary>
    /// Положение предыдущего кадра
    /// </summary>
    private float _PreY;

    #region PROCESSING

    protected override void OnEnable()
    {
        base.OnEnable();
        // Spawned, or taken from the pool and moved to the entry end: no previous height yet, so
        // the first physics step pulls nothing.
        _PreY = float.NaN;
    }

    void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        // Only swimming players are carried.
        if (Player.Instance != null && Player.Instance.Swim)
        {
            Vector3 playerPos = Player.Instance.transform.position;
            Vector3 pos = transform.position;

            // Проверяем, что игрок попадает в диапазон по x
            if (playerPos.x >= pos.x - Size && playerPos.x <= pos.x + Size)
            {
                // Проверяем, что игрок попадает в диапазон по y
                float playerTop = playerPos.y + Player.Instance.Height;
                // For example, with the step at y 10 and player Height 1.8, the player's y must
                // lie between 7.7 and 10.2, exclusive.
                if (!float.IsNaN(_PreY) && playerTop < pos.y + 2f && playerPos.y > pos.y - Player.Instance.Height - 0.5f)
                {
                    // Добавляем игроку вертикальную составляющую для плавного движения
                    Player.Instance.PullDown += new Vector3(0f, transform.position.y - _PreY, 0f);
                }
            }
        }

        // Updated on every physics step even with no player in range, so the first delta after
        // entering is a single step's motion.
        _PreY = transform.position.y;
    }

    #endregion
}
