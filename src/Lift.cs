/*
 * Runs an endless conveyor of steps through a vertical band of Height centred on this object.
 * Start fills the band at StepDifference spacing and may shift all steps by one random phase.
 * Update moves each active child by Speed per frame, deactivates and queues any that pass the exit
 * edge, and adds one step at the entry edge once the gap there reaches StepDifference. Queued
 * steps are reused before new ones are instantiated. Positive Speed moves up; otherwise the
 * downward layout is used.
 */
using System.Collections.Generic;
using Skill.Framework;
using UnityEngine;

/// <summary>
/// Лифт
/// </summary>
public class Lift : DynamicBehaviour
{
    public GameObject StepPrefab;

    /// <summary>
    /// Объекты вне видимости. Мы их не уничтожаем, а деактивируем и складываем в очередь.
    /// </summary>
    private Queue<Transform> _FreeSteps;
    private float _Top;
    private float _Bottom;

    public float Speed = 2f;
    public float StepDifference = 2f;
    public float Height = 8f;
    /// <summary>
    /// Длина линии для отладки
    /// </summary>
    public float GizmoSize = 3f;
    public bool RandomizeOnStart = true;

    #region INITIALIZATION

    protected override void Start()
    {
        base.Start();

        // A zero or negative spacing would never let the fill loops below reach the band edge.
        if (StepDifference < 0.1f)
        {
            StepDifference = 0.1f;
        }

        _FreeSteps = new Queue<Transform>();

        Vector3 pos = transform.position;
        // Example: position y 10 and Height 8 give _Top 14 and _Bottom 6.
        _Top = pos.y + Height * 0.5f;
        _Bottom = _Top - Height;

        if (Speed > 0f)
        {
            // Upward lifts fill from one spacing below the top, so with the numbers above and
            // spacing 2, steps sit at 12, 10 and 8.
            float y = _Top - StepDifference;
            while (y > _Bottom)
            {
                CreateStep(y);
                y -= StepDifference;
            }
        }
        else
        {
            float y = _Bottom + StepDifference;
            while (y < _Top)
            {
                CreateStep(y);
                y += StepDifference;
            }
        }

        if (RandomizeOnStart)
        {
            // One shared offset keeps the spacing; a step pushed past the top wraps to the bottom
            // by its overshoot, so 13 plus 3 is 16 and lands at 8.
            float delta = UnityEngine.Random.Range(0f, Height);
            for (int i = 0; i < transform.childCount; i++)
            {
                LiftStep step = transform.GetChild(i).GetComponent<LiftStep>();
                if (step != null)
                {
                    pos = step.transform.position;
                    pos.y += delta;

                    if (pos.y > _Top)
                    {
                        pos.y = _Bottom + (pos.y - _Top);
                    }

                    step.transform.position = pos;
                }
            }
        }
    }

    /// <summary>
    /// Создать новую ступеньку лифта
    /// </summary>
    /// <param name="y"></param>
    private void CreateStep(float y)
    {
        Vector3 pos = transform.position;
        pos.y = y;

        // The new step receives the lift's Speed when it has a LiftStep, and it becomes a child so
        // that Update and the random phase can find it.
        GameObject go = GameObject.Instantiate(StepPrefab, pos, StepPrefab.transform.rotation);
        LiftStep step = go.GetComponent<LiftStep>();
        if (step != null)
        {
            step.Speed = Speed;
        }

        go.transform.parent = transform;
    }

    #endregion

    #region PROCESSING

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        Transform top = null;
        Transform bottom = null;
        // Starting from the band edges, bottom ends as the lowest active step for an upward lift,
        // and top as the highest for a downward one.
        float minY = _Bottom;
        float maxY = _Top;
        Vector3 dMove = new Vector3(0f, Speed * Time.deltaTime, 0f);

        // Перемещаем блоки
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            // Inactive children are queued steps; a step that reaches the exit edge is moved,
            // deactivated and queued in the same frame.
            if (child.gameObject.activeSelf)
            {
                Vector3 pos = child.position;
                pos += dMove;

                child.position = pos;

                if (Speed > 0f)
                {
                    if (pos.y >= _Top)
                    {
                        child.gameObject.SetActive(false);
                        _FreeSteps.Enqueue(child);
                    }
                    else if (pos.y <= maxY)
                    {
                        bottom = child;
                        maxY = pos.y;
                    }
                }
                else
                {
                    if (pos.y <= _Bottom)
                    {
                        child.gameObject.SetActive(false);
                        _FreeSteps.Enqueue(child);
                    }
                    else if (pos.y >= minY)
                    {
                        top = child;
                        minY = pos.y;
                    }
                }
            }
        }

        // Создаем новые блоки
        if (Speed > 0f && bottom != null)
        {
            Vector3 pos = bottom.position;
            if (pos.y - _Bottom >= StepDifference)
            {
                if (_FreeSteps.Count > 0)
                {
                    // A reused step keeps the Speed and parent it got when it was created.
                    Transform step = _FreeSteps.Dequeue();
                    step.gameObject.SetActive(true);
                    step.position = bottom.position - new Vector3(0f, StepDifference, 0f);
                }
                else
                {
                    CreateStep(bottom.position.y - StepDifference);
                }
            }
        }
        else if (top != null)
        {
            if (_Top - top.position.y >= StepDifference)
            {
                if (_FreeSteps.Count > 0)
                {
                    Transform step = _FreeSteps.Dequeue();
                    step.gameObject.SetActive(true);
                    step.position = top.position + new Vector3(0f, StepDifference, 0f);
                }
                else
                {
                    CreateStep(top.position.y + StepDifference);
                }
            }
        }

        base.Update();
    }

    #endregion

    #region DEBUG

    private static Vector3 StepSize = new Vector3(3f, 0.1f, 0.1f);

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;

        float halfHeight = Height * 0.5f;
        Vector3 pos = transform.position;

        Vector3 start = pos + new Vector3(0f, -halfHeight, 0f);
        Vector3 end = pos + new Vector3(0f, halfHeight, 0f);

        // The arrow points along the direction of travel, with a head length of at most 1.5 units.
        if (Speed > 0f)
        {
            GizmosHelper.DrawArrow(start, end, Mathf.Min(Height * 0.15f, 1.5f), 10);
        }
        else
        {
            GizmosHelper.DrawArrow(end, start, Mathf.Min(Height * 0.15f, 1.5f), 10);
        }

        float maxY = pos.y + Height * 0.5f;
        float minY = maxY - Height;

        Vector3 size = StepSize;
        size.x = GizmoSize;

        if (Speed > 0f)
        {
            // Preview boxes start half a unit inside the entry edge, not one spacing in as in
            // Start, so they show the spacing only.
            maxY -= 0.5f;

            float y = maxY;
            while (y > minY)
            {
                pos.y = y;
                Gizmos.DrawCube(pos, size);
                y -= StepDifference;
            }
        }
        else
        {
            minY += 0.5f;

            float y = minY;
            while (y < maxY)
            {
                pos.y = y;
                Gizmos.DrawCube(pos, size);
                y += StepDifference;
            }
        }
    }

    #endregion
}
