/// <summary>
/// Direction the player moves to enter a pipe.
/// </summary>
public enum PipeDirection
{
    Down,
    Up,
    Left,
    Right,
}
