/*
 * Killer variant that plays FireClip as a one-shot effect sound through the inherited Audio source
 * each time it is enabled.
 */
using UnityEngine;
using Skill.Framework;

[RequireComponent(typeof(AudioSource))]
public class KillerSelf : Killer
{
    public AudioClip FireClip;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (FireClip != null)
        {
            Global.Instance.PlayOneShot(Audio, FireClip, Skill.Framework.Audio.SoundCategory.FX);
        }
    }
}
