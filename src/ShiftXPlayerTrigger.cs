/*
 * On entry, gives the player a Shift handler. The handler moves the player, the camera, every
 * Background, the extra transforms and all ObjectWrapper2D objects along x by DeltaX, then makes
 * the backgrounds refresh.
 */
using Skill.Framework;
using Skill.Framework.Triggers;
using UnityEngine;

public class ShiftXPlayerTrigger : Trigger
{
    #region Variables

    public float DeltaX;
    public Transform[] ShiftMore;

    TimeWatch _IntervalTW;
    Background[] _Backgrounds;

    #endregion


    protected override bool OnEnter(Collider other)
    {
        if (_IntervalTW.IsOver)
        {
            // The shift does not happen here; the handler is stored in Player.Shift for the player
            // to run. An interval of 1 stops repeat entries from storing it again.
            Player.Instance.Shift = new ShiftHandler(Shift);

            _IntervalTW.Begin(1, false);
        }
       
        return true;
    }

    protected override void GetReferences()
    {
        base.GetReferences();
        Unlimite = true;

        // Backgrounds are collected only once here, so backgrounds created later are not moved.
        _Backgrounds = FindObjectsOfType<Background>();
    }

	void Shift()
    {
        var pos = Player.Instance.transform.position;
        // With DeltaX -100, a player at x 150 moves to x 50, and every part below moves by the
        // same -100 so their positions relative to the player stay the same.
        pos.x += DeltaX;
        Player.Instance.transform.position =pos;

        // The camera gets its current position plus DeltaX, which keeps its offset from the
        // player.
        PlayerCamera.Instance.ResetCamera(PlayerCamera.Instance.CurrectPosition + DeltaX);
        if (_Backgrounds != null)
        {
            for (int i = 0; i < _Backgrounds.Length; i++)
            {
                _Backgrounds[i].Move(DeltaX);
            }
        }

        if (ShiftMore != null)
        {
            for (int i = 0; i < ShiftMore.Length; i++)
            {
                if (ShiftMore[i] != null)
                {
                    pos = ShiftMore[i].position;
                    pos.x += DeltaX;
                    ShiftMore[i].position = pos;
                }
            }
        }

        ObjectWrapper2D.ShiftAll(DeltaX);

        // Runs last, so the backgrounds update after every position has been shifted.
        Background.ForceUpdate();
    }
}
