/*
 * Controls a wind zone along x that starts at this object: a core of length Range with a lead-in
 * of length Preview on each side. Update follows the player's x and sets the particle rate, sound
 * volume and overlay alpha. These ramp with distance through the lead-ins and are full in the
 * core, where FixedUpdate pushes the player right on each physics step. SetRate caches the
 * emission rate and keeps the emitter behind the player while it runs.
 */
using Skill.Framework;
using Skill.Framework.Audio;
using UnityEngine;

/// <summary>
/// Зона ветра
/// </summary>
public class Windzone : MonoBehaviour
{
    public ParticleSystem Particle;
    public AudioSource Audio;
    public WindOverlay Overlay;

    /// <summary>
    /// Длина ветра
    /// </summary>
    public float Range = 20f;

    /// <summary>
    /// Длина предупреждения
    /// </summary>
    public float Preview = 5f;

    /// <summary>
    /// Плотность частиц у преддупреждения
    /// </summary>
    public int PreviewRate = 10;

    /// <summary>
    /// Плотность частиц для ветра
    /// </summary>
    public int Rate = 10;

    /// <summary>
    /// Смещение частиц, чтотбы вынести за область
    /// </summary>
    public float ParticleOffset = -5f;

    /// <summary>
    /// Скорость 
    /// </summary>
    private float _Speed = 2f;
    /// <summary>
    /// Кэшированная скорость выбрасывания частиц
    /// </summary>
    private float _Rate = -10f;
    /// <summary>
    /// Включен
    /// </summary>
    private bool _Enable;

    /// <summary>
    /// Zone edges along x, derived by CalcRanges; x 100 with Preview 5 and Range 20 gives 95, 125,
    /// 100 and 120.
    /// </summary>
    private float _StartPreview;
    private float _EndPreview;
    private float _StartWind;
    private float _EndWind;

    /// <summary>
    /// The last player x that Update processed; it starts at zero.
    /// </summary>
    private float _PlayerX;
    private DynamicSoundVolume _AudioVolume;

    #region INITIALIZATION

    void Start()
    {
        // The cached _Rate starts at -10, so this first call differs from it and switches emission
        // off.
        SetRate(0f);
        CalcRanges();

        _AudioVolume = Audio.GetComponent<DynamicSoundVolume>();

        Audio.transform.position = base.transform.position.Modify(_StartWind + Range * 0.5f);

        // With Range 20 and Preview 5, the minimum distance is 11 and the maximum is 14.
        Audio.minDistance = (Range + 2f) * 0.5f;
        Audio.maxDistance = (Range + Preview + 3f) * 0.5f;
    }

    #endregion

    private void CalcRanges()
    {
        _StartPreview = base.transform.position.x - Preview;
        _EndPreview = base.transform.position.x + Range + Preview;
        _StartWind = base.transform.position.x;
        _EndWind = base.transform.position.x + Range;
    }

    #region PROCESSING

    private void SetRate(float rate)
    {
        // Emission settings change only when the rate changes, but the emitter is repositioned on
        // every call with a positive rate.
        if (_Rate != rate)
        {
            _Rate = rate;
            var emission = Particle.emission;
            emission.enabled = rate > 0f;

            if (rate > 0f)
            {
                // rateOverTime is a struct copy, so it is changed and then assigned back.
                var rateOverTime = emission.rateOverTime;
                rateOverTime.constant = rate;
                emission.rateOverTime = rateOverTime;
            }
        }

        if (rate > 0f)
        {
            Particle.transform.position = Particle.transform.position.Modify(Player.Instance.transform.position.x + ParticleOffset);
        }
    }

    void Update()
    {
        if (Player.Instance != null)
        {
            // Пересчитываем силу ветра, только когда игрок продвинулся вперед или еще не дошел до зоны
            float px = Player.Instance.transform.position.x;
            // Moving back inside the zone leaves every effect at its last value until the player
            // passes _PlayerX again.
            if (_PlayerX < px || px < _StartPreview)
            {
                _PlayerX = px;

                if (px > _StartPreview && px < _EndPreview)
                {
                    if (!Audio.isPlaying)
                    {
                        Audio.Play();
                    }

                    if (px < _StartWind)
                    {
                        _Enable = false;
                        // With the edges above, x 97.5 gives 0.5: rate 5 at PreviewRate 10, half
                        // volume and half of the overlay's maximum alpha.
                        float factor = (px - _StartPreview) / Preview;
                        SetRate(Mathf.Lerp(0f, PreviewRate, factor));
                        _AudioVolume.VolumeFactor = factor;
                        if (Overlay != null)
                        {
                            Overlay.SetFactor(factor);
                        }
                    }
                    else if (px < _EndWind)
                    {
                        _Enable = true;
                        SetRate(Rate);
                        _AudioVolume.VolumeFactor = 1f;

                        // Overlay
                        if (Overlay != null)
                        {
                            Overlay.SetFactor(1f);
                        }
                    }
                    else
                    {
                        _Enable = false;
                        // The trailing factor falls from 1 at _EndWind to 0 at _EndPreview, so
                        // 122.5 gives 0.5.
                        float factor = (_EndPreview - px) / Preview;
                        SetRate(Mathf.Lerp(0f, PreviewRate, factor));
                        _AudioVolume.VolumeFactor = factor;
                        if (Overlay != null)
                        {
                            Overlay.SetFactor(factor);
                        }
                    }
                }
                else
                {
                    // Moved back before the lead-in from inside the wind (as by a respawn), the push
                    // stops and the overlay hides. Otherwise they keep their last values.
                    if (_Enable)
                    {
                        _Enable = false;
                        if (Overlay != null)
                        {
                            Overlay.SetFactor(0f);
                        }
                    }
                    if (Audio.isPlaying)
                    {
                        Audio.Stop();
                    }
                    // Outside both lead-ins, sound and particles are stopped on each processed
                    // frame.
                    SetRate(0f);
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (_Enable && Player.Instance != null)
        {
            // A _Speed of 2 passes 0.04 to the player's Move on each 0.02 step.
            Player.Instance.Move(_Speed * Time.deltaTime * Vector3.right);
        }
    }

    #endregion

    #region DEBUG

    private void OnDrawGizmos()
    {
        Vector3 pos = base.transform.position;

        // Recomputed here so the lines follow the object and inspector edits in the editor.
        CalcRanges();

        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(pos.Modify(_StartPreview), pos.Modify(_StartWind));
        Gizmos.DrawLine(pos.Modify(_EndWind), pos.Modify(_EndPreview));

        Gizmos.color = Color.red;
        Gizmos.DrawLine(pos.Modify(_StartWind), pos.Modify(_EndWind));
    }

    #endregion
}
