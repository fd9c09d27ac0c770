using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits on the root of the level's objects. It keeps the level's SaveObjects for
/// SaveGame.SaveDynamicCheckPoint and, in the first frame of the level, brings back the dynamic
/// checkpoint of the profile when it was saved in this scene and world: the player's position,
/// size and water, the time left, the level's coins, score and kills, and the state of each
/// SaveObject, as SaveGame.SaveDynamicCheckPoint stored them.
/// </summary>
public class Activation : MonoBehaviour
{
    private static Activation _Instance;
    private SaveObject[] _SaveObjects;

    /// <summary>
    /// The SaveObjects under the level's root, active or not (none without an Activation).
    /// </summary>
    public static SaveObject[] SaveObjects
    {
        get { return _Instance != null ? _Instance._SaveObjects : new SaveObject[0]; }
    }

    /// <summary>
    /// The profile holds a dynamic checkpoint saved in this scene and world (restored at the start).
    /// </summary>
    public static bool HasCheckPoint
    {
        get
        {
            Profile profile = SaveGame.MyInstance.Profile;
            Profile.DynamicCheckPoint cp = profile.CheckPoint;
            return cp.IsValid && cp.LevelIndex == SceneManager.GetActiveScene().buildIndex && cp.Version == profile.World;
        }
    }

    void Awake()
    {
        _Instance = this;
        List<SaveObject> objects = new List<SaveObject>();
        Collect(transform, objects);
        _SaveObjects = objects.ToArray();
    }

    void OnDestroy()
    {
        if (_Instance == this)
            _Instance = null;
    }

    private static void Collect(Transform t, List<SaveObject> objects)
    {
        SaveObject so = t.GetComponent<SaveObject>();
        if (so != null)
            objects.Add(so);
        for (int i = 0; i < t.childCount; i++)
            Collect(t.GetChild(i), objects);
    }

    /// <summary>
    /// The first Update comes after every Start of the level, so the checkpoint overrides what the
    /// level sets up at its start (LevelSettings, GameTimer, Player).
    /// </summary>
    void Update()
    {
        enabled = false;
        LoadCheckPoint();
    }

    private void LoadCheckPoint()
    {
        if (!HasCheckPoint)
            return;
        Profile.DynamicCheckPoint cp = SaveGame.MyInstance.Profile.CheckPoint;

        SaveGame.LoadCheckPoint(cp);
        if (GameTimer.Instance != null)
        {
            GameTimer.Instance.ReTime(cp.Time);
            if (GameTimer.Instance.Harry && MusicPlayer.Instance != null)
                MusicPlayer.Instance.PlayFastMusic(true);
        }

        if (Player.Instance != null)
        {
            Player.Instance.transform.position = cp.PlayerPosition;
            Player.Instance.Size = cp.PlayerSize;
            Player.Instance.Swim = cp.InWater;
        }

        for (int i = 0; i < _SaveObjects.Length; i++)
            Apply(_SaveObjects[i], cp.ObjectStates);

        // The flag of the checkpoint, and the next save needs 10 units of travel from it.
        if (DynamicCheckPointSaver.Instance != null && Player.Instance != null)
        {
            DynamicCheckPointSaver.Instance.Spawn();
            DynamicCheckPointSaver.Instance.SetPreSaveX(cp.PlayerPosition.x);
        }
    }

    /// <summary>
    /// An object saved active comes back active at its saved position (SavePosition); one saved
    /// inactive goes away, or with ReplaceBlock stays as a plain block (its other behaviours
    /// removed); one not saved was destroyed before the save and goes away.
    /// </summary>
    private static void Apply(SaveObject so, Profile.SaveObjectState[] states)
    {
        int index = -1;
        for (int i = 0; states != null && i < states.Length; i++)
        {
            if (states[i].Id == so.Id)
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            so.gameObject.SetActive(false);
        }
        else if (!states[index].Active)
        {
            if (so.ReplaceBlock)
            {
                so.IsDeactive = true;
                foreach (MonoBehaviour b in so.gameObject.GetComponents<MonoBehaviour>())
                {
                    if (b != so)
                        Destroy(b);
                }
            }
            else
            {
                so.gameObject.SetActive(false);
            }
        }
        else
        {
            so.gameObject.SetActive(true);
            if (so.SavePosition)
            {
                Vector2 p = states[index].Position;
                so.transform.position = new Vector3(p.x, p.y, so.transform.position.z);
            }
        }
        so.Apply();
    }
}
