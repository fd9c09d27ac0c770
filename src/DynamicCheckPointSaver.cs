/*
 * Drives a save button that lets the player drop a checkpoint where they stand once they have
 * stayed still long enough. Each frame Update restarts a SafeTime countdown while a transition
 * runs, the flagpole is captured, the player moves, or the player is within 10 units of the last
 * save x. Only after the countdown completes does the button become interactable, its image fill
 * and pound once. Save replaces any existing DynamicCheckPoint with a new prefab at the player and
 * stores it; with no lives, account or tutorial it opens the store instead.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.Framework.IO;
using UnityEngine.SceneManagement;
using Skill.Framework.Audio;
using UnityEngine.UI;
using Skill.Piwik;

public class DynamicCheckPointSaver : MonoBehaviour
{
    public static DynamicCheckPointSaver Instance { get; private set; }

    public float SafeTime = 1f;
    public GameObject Prefab;
    public AudioClip Clip;

    private TimeWatch _SafeTW;
    private Button _Button;
    private Image _Image;
    private Vector3 _PrePosition;
    private AudioSource _Audio;
    private HeartPoundingTransform _HeartPounding;
    private bool _Pound;
    private int _CheckPointKey;
    private float _PreSaveX;
   

    void Awake()
    {
        Instance = this;

        _Button = GetComponent<Button>();

        _Image = GetComponent<Image>();

        _Audio = GetComponent<AudioSource>();

        _HeartPounding = GetComponent<HeartPoundingTransform>();

        ReSchedule();
    }

    void Start()
    {
        _CheckPointKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.CheckPoint).Index;

        if (Player.Instance != null)
        {
            _PreSaveX = Player.Instance.transform.position.x;
        }


    }

    void Update()
    {
        if (Transition.TansitionEnable)
        {
            ReSchedule();
        }
        else if (Flagpole.Instance != null && Flagpole.Instance.IsCaptured)
        {
            ReSchedule();
        }
        else if (Player.Instance != null)
        {
            Vector3 pos = Player.Instance.transform.position;

            // Example: last save at x=10 and the player standing still at x=25 lets the countdown
            // run; standing still at x=15, 5 units away, restarts it every frame, so the button
            // stays locked.
            if (pos != _PrePosition || Mathf.Abs(pos.x - _PreSaveX) < 10f)
            {
                _PrePosition = pos;
                ReSchedule();
            }
        }



        if (_SafeTW.IsOver)
        {
            _Button.interactable = true;
        }
        else
        {
            _Button.interactable = false;
        }

        float progress = _SafeTW.Percent;
        _Image.enabled = progress > 0.01f;
        _Image.fillAmount = progress;

        // _Pound makes the pound fire once per completed countdown; ReSchedule clears it.
        if (!_Pound && progress == 1)
        {
            _HeartPounding.Pound();
            _Pound = true;
        }

        // Only with the GamePad controller does the mapped CheckPoint key trigger a save here.
        if (_SafeTW.IsOver && GlobalSettings.MyInstance.Controller == ControllerType.GamePad && Global.Instance.Settings.IsKeyDown(_CheckPointKey))
        {
            Save();
        }
    }

    public void Disable()
    {
        _SafeTW.End();
        _Button.interactable = false;
        _Image.enabled = false;
        _Image.fillAmount = 0;
        _Pound = false;
        this.enabled = false;
    }

    void ReSchedule()
    {
        _SafeTW.Begin(SafeTime, false);
        _Pound = false;
    }

    public void Save()
    {
        if (SaveGame.Lifes > 0 || SaveGame.MyInstance.Profile.ActiveAccount != null || TutorialManager.Instance != null)
        {
            SaveGame.GetLife();

            DynamicCheckPoint oldCheckPoint = FindObjectOfType<DynamicCheckPoint>();

            if (oldCheckPoint != null)
            {
                Destroy(oldCheckPoint.gameObject);
            }


            Spawn();


            SaveGame.MyInstance.SaveDynamicCheckPoint();

            Global.Instance.PlayOneShot(_Audio, Clip, SoundCategory.FX);

            // Recording the save x makes Update hold the countdown until the player is at least 10
            // units away, so two saves cannot follow each other at one spot.
            _PreSaveX = Player.Instance.transform.position.x;

            if (TutorialManager.Instance == null)
            {
                PiwikTracker.TrackEvent("CheckPoint", "Save", string.Empty);
            }
        }
        else
        {
            if (!Global.IsGamePaused && PauseMenu.Instance != null)
            {
                PauseMenu.Instance.PauseGame();
                SharedMenu.Instance.ActiveMenu.ShowPage(SharedMenu.Instance.Store);
                SharedMenu.Instance.Store.LifeHighLight.Show();
            }
        }
        
       
    }

    public void Spawn()
    {
        Vector3 pos = Player.Instance.transform.position;
        // The checkpoint is placed at the player's x and y, with z forced to 1.
        pos.z = 1;


        Instantiate(Prefab, pos, Prefab.transform.rotation);

        
    }

    /// <summary>
    /// Updates both the distance reference and the last seen x, so the countdown treats x as the
    /// new save spot.
    /// </summary>
    public void SetPreSaveX(float x)
    {
        _PreSaveX = x;
        _PrePosition.x = x;
    }
}
