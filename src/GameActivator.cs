/*
 * Holds one public setting, KeyInterval, which defaults to 1.
 */
using UnityEngine;

public class GameActivator : MonoBehaviour
{
    public float KeyInterval = 1f;
}
