/*
 * Moves the object along world x at Speed units per second, independent of frame rate.
 */
using UnityEngine;

public class PlayerDummy : MonoBehaviour
{
    Vector3 _Movement;

    public float Speed = 2;

	void Start()
    {
    }

	void Update()
    {
        _Movement.x = Speed * Time.deltaTime;
        transform.position += _Movement;
	}
}
