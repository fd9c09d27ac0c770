/// <summary>
/// Size of the player, from the smallest; SaveGame.LoadProfileData keeps a saved size within
/// Small..Super.
/// </summary>
public enum PlayerSize
{
    Small,
    Big,
    BigFire,
    Super,
}
