/*
 * Marks a level checkpoint as reached when the player enters its trigger: the flag swings, a sound
 * may play, particles spawn and the flag takes its passed texture. Setup in GetReferences caches
 * the audio source and child animator, sets the animator's water flag, and then deactivates the
 * object. SetAsPassed applies only the passed state and disables the box collider, so once passed
 * the trigger cannot fire again.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Piwik;
using Skill.Framework.UI;
using Skill.Framework.Managers;

[RequireComponent(typeof(AudioSource))]
public class CheckPoint : StaticBehaviour
{

    public int Index;
    public bool InWater;
    public AudioClip Sound;
    public GameObject ParticlePrefab;
    public Transform ParticlePos;
    public Renderer FlagRenderer;
    public Texture2D PassTexture;
    private Animator _Animator;
    private bool _Pass;
    private AudioSource _Audio;

    private int _WaterParamId = Animator.StringToHash("Water");
    private int _SwingParamId = Animator.StringToHash("Swing");


    protected override void GetReferences()
    {
        base.GetReferences();

        _Audio = GetComponent<AudioSource>();
        _Animator = GetComponentInChildren<Animator>();
        _Animator.SetBool(_WaterParamId, InWater);

        gameObject.SetActive(false);
    }

    void Pass()
    {
        float playerX = Player.Instance.transform.position.x;
        float checkpointX = this.transform.position.x; 
        


        // Animation
        _Animator.SetTrigger(_SwingParamId);

        // Sound
        if(Sound != null)
        if (playerX < checkpointX + 10)
        {
            Global.Instance.PlayOneShot(_Audio, Sound, Skill.Framework.Audio.SoundCategory.FX);
        }

        // Particles
        if (ParticlePrefab != null && ParticlePos != null)
        {
            CacheManager.Spawn(ParticlePrefab, ParticlePos.position, ParticlePrefab.transform.rotation);
        }
        

        SetAsPassed();
    }

    public void SetAsPassed()
    {
        if (FlagRenderer != null && PassTexture != null)
        {
            FlagRenderer.material.mainTexture = PassTexture;
        }

        this.GetComponent<BoxCollider>().enabled = false;
        _Pass = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!_Pass)
        {
            if(other.tag == "Player")
            {
                Pass();
                this.enabled = false;
            }
        }
    }



}
