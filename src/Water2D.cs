using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The surface of a body of water or lava. A splash at x sends a wave both ways along the surface:
/// it travels at WaveSpeed and dies out at Damping. Renderers draw the surface from GetHeight.
/// </summary>
public class Water2D : MonoBehaviour
{
    /// <summary>
    /// Units per second a wave travels
    /// </summary>
    public float WaveSpeed = 3f;
    /// <summary>
    /// Distance between two crests
    /// </summary>
    public float WaveLength = 1.5f;
    /// <summary>
    /// How fast a wave dies out (per second)
    /// </summary>
    public float Damping = 1.5f;
    /// <summary>
    /// Height of a splash per unit of its speed
    /// </summary>
    public float SplashScale = 0.03f;
    /// <summary>
    /// Largest rise or fall of the surface
    /// </summary>
    public float MaxHeight = 0.5f;

    private struct Wave
    {
        public float X;
        public float Amplitude;
        public float Time;
    }

    private readonly List<Wave> _Waves = new List<Wave>();

    protected virtual void Awake()
    {
    }

    protected virtual void Update()
    {
        if (Skill.Framework.Global.IsGamePaused) return;

        float dt = Time.deltaTime;
        for (int i = _Waves.Count - 1; i >= 0; i--)
        {
            Wave wave = _Waves[i];
            wave.Time += dt;
            // A wave is dropped once it is too small to see.
            if (Mathf.Abs(wave.Amplitude) * (float)System.Math.Exp(-Damping * wave.Time) < 0.001f)
                _Waves.RemoveAt(i);
            else
                _Waves[i] = wave;
        }
    }

    /// <summary>
    /// Splash the surface at x: a positive speed lifts it (something leaving the water), a
    /// negative one pushes it down (something falling in).
    /// </summary>
    public void MakeSplash(float x, float speed)
    {
        _Waves.Add(new Wave { X = x, Amplitude = speed * SplashScale, Time = 0 });
    }

    /// <summary>
    /// Rise (positive) or fall of the surface at x from its rest height.
    /// </summary>
    public float GetHeight(float x)
    {
        float height = 0;
        for (int i = 0; i < _Waves.Count; i++)
        {
            Wave wave = _Waves[i];
            float distance = Mathf.Abs(x - wave.X);
            float front = WaveSpeed * wave.Time;
            // Not reached by this wave yet.
            if (distance > front)
                continue;
            float phase = (front - distance) / WaveLength * 2f * Mathf.PI;
            height += wave.Amplitude * (float)System.Math.Exp(-Damping * wave.Time) * Mathf.Cos(phase);
        }
        return Mathf.Clamp(height, -MaxHeight, MaxHeight);
    }
}
