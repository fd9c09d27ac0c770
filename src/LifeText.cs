/*
 * Keeps a Text in step with SaveGame.Lifes, updating once at Start and again on each LifesChanged
 * event.
 */
using System;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.Framework.UI;
using UnityEngine;
using UnityEngine.UI;

public class LifeText : MonoBehaviour
{
    private Text _Text;
    public bool X;

    void Start()
    {
        _Text = GetComponent<Text>();
        SaveGame.LifesChanged += Changed;
        Changed();
    }

    void OnDestroy()
    {
        // Unsubscribes so the static event stops calling this component after it is destroyed.
        SaveGame.LifesChanged -= Changed;
    }

    void Changed()
    {
        if (X)
            _Text.text = string.Format(" X {0}", Format.Convert(SaveGame.Lifes));
        else
            _Text.text = Format.Convert(SaveGame.Lifes);
    }
}
