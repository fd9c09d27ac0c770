/*
 * Flashes a highlight. Show activates the object, resets its scale and starts a fade to zero.
 * Update grows the object as alpha drops, and the object deactivates itself when Fading raises
 * FadeInCompleted.
 */
using UnityEngine;
using Skill.Framework;

[RequireComponent(typeof(Fading))]
public class HighLight : MonoBehaviour
{
    private Fading _Fading;
    public float Scale = 0.2f;

    private void Awake()
    {
        _Fading = GetComponent<Fading>();
        _Fading.FadeInCompleted += _Fading_FadeInCompleted;
    }

    private void OnDestroy()
    {
        _Fading.FadeInCompleted -= _Fading_FadeInCompleted;
    }

    void _Fading_FadeInCompleted()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        _Fading.FadeToZero();
        transform.localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {
        // Scale maps alpha to size: with Scale at 0.2, alpha 1 gives 1.0, alpha 0.5 gives 1.1 and
        // alpha 0 gives 1.2.
        float scale = 1f + (1f - _Fading.Alpha) * Scale;
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
