/*
 * Extends the framework loading screen. When the level being loaded is level 4 of its world, scene
 * activation waits until a Bowser object has been shown and its audio clip has almost finished.
 * Other levels activate as soon as loading allows.
 */
using Skill.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Loading : Skill.Framework.Loading
{
    public GameObject Bowser;

    protected override void Start()
    {
        Bowser.SetActive(false);

        if (HoleFadeScreen.Instance != null)
        {
            HoleFadeScreen.Instance.Clear();
        }

        int world;
        int level;
        SaveGame.GetLevelInfo(SaveGame.ContinueLevel, out world, out level);
        if (level == 4)
        {
            // Set before base.Start, so the framework starts with activation held.
            AutoActiveScene = false;
            StartCoroutine(ShowBowser());
        }
        else
        {
            AutoActiveScene = true;
        }

        base.Start();
    }

    IEnumerator ShowBowser()
    {
        // Checks every 0.1 s until loading is nearly complete.
        while (Progress < 0.98f)
            yield return new WaitForSeconds(0.1f);

        Bowser.SetActive(true);

        Fading fade = GetComponent<Fading>();
        fade.FadeInTime = 0.1f;
        fade.FadeOutTime = 0.1f;

        // Waits for the clip length minus 0.4 s, so a 3 s clip releases the scene after 2.6 s.
        yield return new WaitForSeconds(Bowser.GetComponent<AudioSource>().clip.length - 0.4f);
        AutoActiveScene = true;
    }
}
