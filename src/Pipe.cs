using UnityEngine;

/// <summary>
/// A pipe the player can go into. PipeTrigger and PipeConfirmTrigger hand it to Player.CheckPipe
/// with the way in; when the player goes in, Enter runs the Transition of the pipe.
/// </summary>
public class Pipe : MonoBehaviour
{
    /// <summary>
    /// Where the pipe leads; the Transition on the pipe itself when not set.
    /// </summary>
    public Transition Transition;

    /// <summary>
    /// The player goes in, moving along direction, and through the transition.
    /// </summary>
    public void Enter(PipeDirection direction)
    {
        Transition transition = Transition != null ? Transition : GetComponent<Transition>();
        if (transition != null)
            transition.StartTansition(direction);
    }
}
