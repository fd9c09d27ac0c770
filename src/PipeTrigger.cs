/*
 * On each stay event, passes Pipe and InDirection to Player.CheckPipe, as long as a pipe is set
 * and the player exists and is alive.
 */
using Skill.Framework;
using Skill.Framework.Triggers;

public class PipeTrigger : Trigger
{
    #region Variables

    public Pipe Pipe;
    public PipeDirection InDirection;

    #endregion

    protected override void OnStay(UnityEngine.Collider other)
    {
        if (Pipe == null)
            return;

        if(Player.Instance != null && !Player.Instance.IsDead)
        {
            Player.Instance.CheckPipe(Pipe, InDirection);
        }
    }
}
