using UnityEngine;
using Skill.Framework;

public class PlayerSaveDummy : MonoBehaviour
{
    private float _MinX;
    private float _MaxX;

    private TimeWatch _TW;
    private TimeWatch _StartDelayTW;
    private const float _MoveDuration = 5f;
    private float _Speed;

    bool _GoToPosition;
    Vector3 _DestPosition;
    Vector3 _StartPosition;

    void Awake()
    {
        _MaxX = PlayerCamera.Instance.CurrectPosition;
        // Pacing runs from half a unit inside the view's left edge to CurrectPosition.
        _MinX = _MaxX - PlayerCamera.Instance.FrustumHalfWidth + .5f;

        transform.position = new Vector3(
            _MinX - 1f,
            PlayerCamera.Instance.transform.position.y + 2,
            -2);

        _TW.Begin(_MoveDuration);
        _Speed = 3f;
    }
    void Start()
    {
        _StartDelayTW.Begin(0.3f);
    }

    void Update()
    {
        if (_GoToPosition)
        {
            transform.position = Vector3.Lerp(_StartPosition, _DestPosition, _TW.Percent);

            if (_TW.IsOver)
                Begin();
        }
        else
        {
            // Moves at twice _Speed, six units per second, reversing at either end.
            transform.position += Vector3.right * _Speed * 2 * Time.deltaTime;

            float pos = transform.position.x;
            if (_Speed > 0 && pos >= _MaxX || _Speed < 0 && pos <= _MinX)
                _Speed *= -1;

            if (_StartDelayTW.IsOver && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                GoToSpawn();
            }
        }
    }

    private void GoToSpawn()
    {
        _GoToPosition = true;
        _StartPosition = transform.position;
        _DestPosition = _StartPosition;
        _DestPosition.y = GetSpawnPositionY();
        // Descent time is a tenth of the distance, so 8 units take 0.8 seconds.
        _TW.Begin(Vector3.Distance(_StartPosition, _DestPosition) * 0.1f);
    }

    void Begin()
    {
        Saver.Begin(_DestPosition);
        Destroy(gameObject);
    }

    private float GetSpawnPositionY()
    {
        var p = transform.position;
        float max = Camera.main.transform.position.y + PlayerCamera.Instance.FrustumHalfHeight - 0.25f;
        p.y = max - 2;

        bool hitSolid = false;
        int missCount = 0;
        var rayOrigin = p + new Vector3(0, 0, -10);
        rayOrigin.y = Camera.main.transform.position.y - PlayerCamera.Instance.FrustumHalfHeight - 0.25f;
        var ray = new Ray { direction = Vector3.forward };

        // Casts forward rays upward from below the view in half-unit steps. After the first wall
        // or ground hit, the second missed step marks open space, and the spawn sits half a unit
        // below that step. With no such step before the top limit or 50 steps, the height stays
        // two units under the top.
        for (int i = 0; i < 50; i++)
        {
            ray.origin = rayOrigin;
            if (Physics.Raycast(ray, 20, Layers.WallAndGround))
            {
                hitSolid = true;
            }
            else if (hitSolid)
            {
                missCount++;
            }
            if (missCount >= 2)
            {
                p.y = rayOrigin.y - .5f;
                break;
            }
            rayOrigin.y += 0.5f;
            if (rayOrigin.y >= max)
                break;
        }
        return p.y;
    }
}
