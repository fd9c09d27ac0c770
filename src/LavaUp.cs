/*
 * Runs a periodic lava eruption. A ThrowUp object is launched, flipped head-down late in its
 * flight, and the effects stop when it falls back. Update drives two timers. The interval timer
 * starts each eruption, turning on particles and splashes and raising the lava surface. The back
 * timer, sized to the flight time, flips the object at 60% and ends the eruption with a downward
 * surface splash.
 */
using Skill.Framework;
using Skill.Framework.Dynamics;
using UnityEngine;

public class LavaUp : DynamicBehaviour
{
    public GameObject Splash;
    public GameObject ThrowUp;
    public ParticleSystem Particle;
    public float Interval = 3f;
    public float SplashSpeed = 3f;

    private TimeWatch _IntervalTW;
    private TimeWatch _BackTW;

    private ThrowUp _ThrowUp;
    private float _BackTime;

    private bool _Reverse;

    protected override void GetReferences()
    {
        base.GetReferences();

        _ThrowUp = ThrowUp.GetComponent<ThrowUp>();
    }

    protected override void Start()
    {
        base.Start();

        // Flight time up and back under constant gravity is 2·Force/Gravity. For Force 10 and
        // Gravity 20 that is 1 s, less 0.02 s, giving 0.98 s. The ThrowUp field must be assigned,
        // since the component is read from it.
        _BackTime = (_ThrowUp.Force / _ThrowUp.Gravity * 2) - 0.02f;
        // A random first delay staggers the eruptions of several spouts.
        _IntervalTW.Begin(Random.Range(0, Interval));
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (_IntervalTW.IsOver)
        {
            // Later eruptions come every Interval ± 0.5 s, which is 2.5–3.5 s by default.
            _IntervalTW.Begin(Random.Range(Interval - 0.5f, Interval + 0.5f));
            _BackTW.Begin(_BackTime);

            if (_ThrowUp != null)
            {
                _ThrowUp.gameObject.SetActive(true);
                _ThrowUp.Events.RaiseDie(this, System.EventArgs.Empty);
                _ThrowUp.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                _Reverse = true;
                ParticleSystem.EmissionModule emission = Particle.emission;
                emission.enabled = true;
                ParticleSystem.MainModule main = Particle.main;
                main.startRotation = 0;
            }

            if (Splash != null)
            {
                Splash.SetActive(true);
            }

            if (Lava.Instance != null)
            {
                Lava.Instance.MakeSplash(transform.position.x, SplashSpeed);
            }
        }

        if (_BackTW.IsEnabled)
        {
            if (_BackTW.IsOver)
            {
                _BackTW.End();

                if (Lava.Instance != null)
                {
                    Lava.Instance.MakeSplash(transform.position.x, -SplashSpeed);
                }

                if (Splash != null)
                {
                    Splash.SetActive(true);
                }

                ParticleSystem.EmissionModule emission = Particle.emission;
                emission.enabled = false;
            }
            else if (_Reverse && _BackTW.Percent >= 0.6f)
            {
                _ThrowUp.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
                ParticleSystem.MainModule main = Particle.main;
                // Particle start rotation is in radians, so π matches the 180° flip of the object;
                // clearing _Reverse makes this run once per eruption.
                main.startRotation = Mathf.PI;
                _Reverse = false;
            }
        }

        base.Update();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 0.5f, 0f, 0.7f);

        Vector3 topPosition = transform.position + new Vector3(0, 6f, 0);
        
        Gizmos.DrawCube(transform.position, new Vector3(1, 0.1f, 1));

        GizmosHelper.DrawArrow(transform.position, topPosition + new Vector3(0f, -0.5f, 0), 0.8f, 10);
        Gizmos.DrawSphere(topPosition, 0.5f);
    }
}
