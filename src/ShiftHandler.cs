/// <summary>
/// Called when the player's world is shifted (Player.Shift).
/// </summary>
public delegate void ShiftHandler();
