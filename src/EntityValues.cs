/*
 * Holds point values for items, enemies and events as public fields, so they can be tuned in the
 * Unity Inspector on a scene object.
 */
using UnityEngine;

public class EntityValues : MonoBehaviour
{
    public int Coin = 200;
    public int PowerUp = 1000;
    public int Star = 1000;
    public int BrickBox = 50;
    public int Boss = 2000;

    public int PipeFlower = 200;
    public int FireWork = 500;
    public int Second = 50;
    public int Head = 100;
    public int Goomba = 100;
    public int Togezo = 200;
    public int Fish = 200;
    public int Octopus = 200;
    public int Turtle = 200;
    public int TurtleShell = 200;
    public int PushTurtleShell = 300;
    public int Bros = 1000;
    public int Jugem = 1000;
    public int Killer = 1000;
    public int Met = 200;
    public int MetShell = 200;
    public int PushMetShell = 300;

    /// <summary>
    /// Six point tiers, so valid indexes run from 0 to 5.
    /// </summary>
    public int[] FlagPole = new int[]
    {
        100, 400, 800, 1000, 2000, 5000
    };

}
