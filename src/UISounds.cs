/*
 * Plays the menu sounds through one shared instance that survives scene loads. The static Play
 * methods route a clip through that instance's AudioSource and Global's FX category. They do
 * nothing when there is no instance, no clip or no Global.
 */
using Skill.Framework;
using Skill.Framework.Audio;
using UnityEngine;

/// <summary>
/// Sounds of the menus, played through the FX volume by the static methods. Kept across scenes.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UISounds : MonoBehaviour
{
    private static UISounds _Instance;

    public AudioClip Show;
    public AudioClip Hide;
    public AudioClip Ding;
    public AudioClip Life;
    public AudioClip Mushroom;
    public AudioClip BuyCharacter;

    private AudioSource _Audio;

    void Awake()
    {
        // A second copy, for example when a scene holding one is loaded again, destroys itself and
        // keeps the existing instance.
        if (_Instance != null && _Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _Instance = this;
        _Audio = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        // The check stops a destroyed duplicate from clearing the live instance.
        if (_Instance == this)
            _Instance = null;
    }

    private static void Play(AudioClip clip)
    {
        if (_Instance != null && clip != null && Global.Instance != null)
        {
            Global.Instance.PlayOneShot(_Instance._Audio, clip, SoundCategory.FX);
        }
    }

    public static void PlayShow() { if (_Instance != null) Play(_Instance.Show); }
    public static void PlayHide() { if (_Instance != null) Play(_Instance.Hide); }
    public static void PlayDing() { if (_Instance != null) Play(_Instance.Ding); }
    public static void PlayLife() { if (_Instance != null) Play(_Instance.Life); }
    public static void PlayMushroom() { if (_Instance != null) Play(_Instance.Mushroom); }
    public static void PlayBuyCharacter() { if (_Instance != null) Play(_Instance.BuyCharacter); }
}
