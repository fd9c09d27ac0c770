/*
 * Keeps a Text label showing the coin total by subscribing to SaveGame.CoinsChanged in Start and
 * unsubscribing in OnDestroy.
 */
using Skill.Framework;
using Skill.Framework.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a coin text label.
/// </summary>
public class CoinText : MonoBehaviour
{
    /// <summary>
    /// Gets text label.
    /// </summary>
    private Text _Text;
    /// <summary>
    /// Gets heart pounding component.
    /// </summary>
    private HeartPoundingTransform _HeartPounding;

    private void Start()
    {
        _Text = GetComponent<Text>();
        _HeartPounding = GetComponent<HeartPoundingTransform>();
        SaveGame.CoinsChanged += Changed;
        Changed();

        if (_HeartPounding != null)
            _HeartPounding.enabled = false;
    }

    private void OnDestroy()
    {
        SaveGame.CoinsChanged -= Changed;
    }

    private void Changed()
    {
        _Text.text = Format.Convert(SaveGame.Coins);

        if (_HeartPounding != null)
        {
            _HeartPounding.enabled = false;
            // Switching the pulse off and on restarts it for each change; Start disables it right
            // after the first call, so the initial value does not pulse.
            _HeartPounding.enabled = true;
        }
    }
}
