using System.Collections.Generic;
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Floating score popups: each one shows a text at a world position and rises for a while.
/// The popup prefab holds a Persian3DText (or a TextMesh) that shows the text.
/// </summary>
public class ScoreHud : MonoBehaviour
{
    private class Popup
    {
        public GameObject Object;
        public TimeWatch LifeTW;
    }

    public static ScoreHud Instance { get; private set; }

    public GameObject Prefab;
    /// <summary>
    /// Rising speed in units per second
    /// </summary>
    public float Speed = 1.5f;

    private List<Popup> _Popups = new List<Popup>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    /// <summary>
    /// Show a score at the world position for duration seconds
    /// </summary>
    public static void ShowScore(Vector3 position, int score, float duration)
    {
        ShowScore(position, score.ToString(), duration);
    }

    /// <summary>
    /// Show a text (e.g. "1 Up") at the world position for duration seconds
    /// </summary>
    public static void ShowScore(Vector3 position, string text, float duration)
    {
        if (Instance == null || Instance.Prefab == null) return;

        position.z = -2;
        var popup = new Popup { Object = CacheManager.Spawn(Instance.Prefab, position, Instance.Prefab.transform.rotation) };
        popup.LifeTW.Begin(duration);
        var persian = popup.Object.GetComponent<Persian3DText>();
        if (persian != null)
            persian.Text = text;
        else
        {
            var mesh = popup.Object.GetComponent<TextMesh>();
            if (mesh != null) mesh.text = text;
        }
        Instance._Popups.Add(popup);
    }

    /// <summary>
    /// Remove every popup
    /// </summary>
    public static void Clear()
    {
        if (Instance == null) return;
        foreach (var popup in Instance._Popups)
            CacheManager.DestroyCache(popup.Object);
        Instance._Popups.Clear();
    }

    void Update()
    {
        if (Global.IsGamePaused) return;
        for (int i = _Popups.Count - 1; i >= 0; i--)
        {
            var popup = _Popups[i];
            if (popup.LifeTW.IsOver)
            {
                CacheManager.DestroyCache(popup.Object);
                _Popups.RemoveAt(i);
            }
            else
            {
                popup.Object.transform.position += Vector3.up * (Speed * Time.deltaTime);
            }
        }
    }
}
