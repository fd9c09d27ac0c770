/*
 * A platform that stays in place until the grounded player is within Size of its centre on x and
 * within one unit of its top marker on y. It then drifts along x on every physics step for as long
 * as it exists, and exposes each step's offset in SlideX.
 */
using Skill.Framework;
using UnityEngine;


public class MovingCloud : LiftStep
{
    /// <summary>
    /// Ширина проверки того, что игрок на облаке
    /// </summary>
    public float Size;

    private TopBottom _TopBottom;

    /// <summary>
    /// Облако уже пошло в движение
    /// </summary>
    private bool _IsMoving;

    #region METHODS

    /// <summary>
    /// Проверка, что игрок на облаке
    /// </summary>
    /// <returns></returns>
    private bool IsPlayerOn()
    {
        if (Player.Instance != null && Player.Instance.IsGrounded)
        {
            Vector3 playerPos = Player.Instance.transform.position;
            Vector3 pos = transform.position;
            // The height comes from the Top marker of a TopBottom on the same object, which must
            // be present and have Top set.
            pos.y = _TopBottom.Top.position.y;

            if (playerPos.x >= pos.x - Size && playerPos.x <= pos.x + Size)
            {
                float delta = Mathf.Abs(playerPos.y - pos.y);
                return delta < 1f;
            }
        }

        return false;
    }

    #endregion

    #region INITIALIZATION

    protected override void GetReferences()
    {
        base.GetReferences();
        _TopBottom = GetComponent<TopBottom>();
        // Overrides the serialized Speed value.
        Speed = 2.5f;
    }

    #endregion

    #region PROCESSING

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        // _IsMoving is never cleared, so the cloud keeps drifting after the player leaves.
        if (!_IsMoving && IsPlayerOn())
        {
            _IsMoving = true;
        }

        base.Update();
    }

    protected virtual void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (_IsMoving)
        {
            Vector3 pos = transform.position;

            // Inside FixedUpdate, deltaTime is the fixed step, so at 2.5 with a 0.02 step the
            // cloud moves 0.05 per step.
            SlideX = Speed * Time.deltaTime;
            pos.x += SlideX;

            transform.position = pos;
        }
        else
        {
            SlideX = 0f;
        }
    }

    #endregion

    #region DEBUG

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;

        Vector3 pos = transform.position;
        pos.y += 0.7f;

        Vector3 p;
        Vector3 start = pos;
        start.x -= Size;
        Vector3 end = pos;
        end.x += Size;

        // Линия игрока
        Gizmos.DrawLine(start, end);

        // Линия слева
        p = start;
        Gizmos.DrawLine(p, p + new Vector3(0f, 0.5f, 0f));

        // Линия справа
        p = end;
        Gizmos.DrawLine(p, p + new Vector3(0f, 0.5f, 0f));
    }

    #endregion
}
