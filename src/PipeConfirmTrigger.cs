/*
 * While something stays in this trigger and the living player can enter Pipe from InDirection, it
 * pauses the game through the Dialog menu. It also starts a timer of 1 that blocks further pauses
 * until it ends.
 */
using Skill.Framework;
using Skill.Framework.GUI;
using Skill.Framework.Triggers;
using Skill.Framework.UI;

public class PipeConfirmTrigger : Trigger
{
    #region Variables

    public Pipe Pipe;
    public PipeDirection InDirection;
    public PauseMenu Dialog;

    TimeWatch _TW;

    #endregion

    protected override void OnStay(UnityEngine.Collider other)
    {
        if (Pipe == null)
            return;

        // A finished timer is stopped here so the check below can run again.
        if (_TW.IsEnabledAndOver)
        {
            _TW.End();
        }

        // While the timer runs, further stay events do nothing.
        if (_TW.IsEnabled)
            return;

        bool canGoToPipe = Player.Instance != null && !Player.Instance.IsDead &&
               Player.Instance.CanGoToPipe(Pipe, InDirection);
        

        if (canGoToPipe)
        {
            if (Dialog != null)
            {
                Dialog.PauseGame();
            }
            _TW.Begin(1, false);
        }
    }

    void GoTo()
    {
        Player.Instance.CheckPipe(Pipe, InDirection);
    }
}
