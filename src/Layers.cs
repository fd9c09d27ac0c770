/// <summary>
/// The project's physics layers: layer numbers and the masks passed to raycasts.
/// </summary>
public static class Layers
{
    /// <summary>
    /// Layer of ground blocks, floors and platforms
    /// </summary>
    public const int GroundLayer = 8;
    /// <summary>
    /// Layer of walls, pipes and boxes
    /// </summary>
    public const int WallLayer = 9;
    /// <summary>
    /// Layer of invisible walls that only turn enemies
    /// </summary>
    public const int EnemyWallLayer = 10;
    /// <summary>
    /// Layer of enemies
    /// </summary>
    public const int EnemyLayer = 11;
    /// <summary>
    /// Layer of items that give score: coins and mushrooms
    /// </summary>
    public const int ScoreLayer = 12;

    /// <summary>
    /// Mask of the enemy layer
    /// </summary>
    public const int Enemy = 1 << EnemyLayer;
    /// <summary>
    /// Mask of the score layer
    /// </summary>
    public const int Score = 1 << ScoreLayer;
    /// <summary>
    /// Mask of the wall and ground layers
    /// </summary>
    public const int WallAndGround = (1 << WallLayer) | (1 << GroundLayer);

    /// <summary>
    /// True for the layer of walls that only enemies see
    /// </summary>
    public static bool IsEnemyWall(int layer)
    {
        return layer == EnemyWallLayer;
    }

    /// <summary>
    /// True for a solid layer: wall or ground
    /// </summary>
    public static bool IsWall(int layer)
    {
        return layer == WallLayer || layer == GroundLayer;
    }

    public static bool IsWallOrEnemyWall(int layer)
    {
        return IsWall(layer) || IsEnemyWall(layer);
    }
}
