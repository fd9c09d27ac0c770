/// <summary>
/// Kinds of enemy counted by SaveGame.AddEnemy; Count is the number of kinds (not counted).
/// </summary>
public enum EnemyType
{
    Goomba,
    Turtle,
    PipeFlower,
    Bros,
    Fish,
    Met,
    Jugem,
    Killer,
    Octopus,
    Bowser,
    Togezo,
    TurtleFly,
    Count,
}
