using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Menu over a running level. PauseGame stops the game (Global.IsGamePaused, time scale 0) and
    /// shows StartPage; going back from the last page resumes it (OnExit). The menu button pauses the
    /// game, or goes back while it is paused.
    /// </summary>
    public class PauseMenu : MenuManager
    {
        /// <summary>
        /// The level's pause menu: the first PauseMenu that woke. A PauseMenu used as a dialog
        /// (PipeConfirmTrigger.Dialog) does not take its place.
        /// </summary>
        public static PauseMenu Instance { get; private set; }

        /// <summary>
        /// The page shown when the game pauses.
        /// </summary>
        public MenuPage StartPage;

        private bool _Paused;
        private float _TimeScale = 1f;

        protected override void Awake()
        {
            base.Awake();
            if (Instance == null)
                Instance = this;
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
            base.OnDestroy();
        }

        protected override void Start()
        {
            base.Start();

            //make sure all pages are deactivated at start
            for (int i = 0; i < transform.childCount; i++)
            {
                MenuPage page = transform.GetChild(i).GetComponent<MenuPage>();
                if (page != null && page.gameObject.activeSelf)
                {
                    page.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Stop the game and show StartPage. Ignored while the game is already paused.
        /// </summary>
        public virtual void PauseGame()
        {
            if (_Paused || Global.IsGamePaused)
                return;
            _Paused = true;
            _TimeScale = Time.timeScale;
            Time.timeScale = 0;
            Global.IsGamePaused = true;
            if (StartPage != null)
                ShowPage(StartPage);
        }

        /// <summary>
        /// The last page went back: the game goes on with the time scale it had when it paused.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            if (!_Paused)
                return;
            _Paused = false;
            Time.timeScale = _TimeScale;
            Global.IsGamePaused = false;
        }

        protected override void Update()
        {
            if (Instance == this && UserPressedMenuButton())
            {
                if (!_Paused)
                    PauseGame();
                else if (PageStackCount > 0)
                    Back();
            }

            base.Update();
        }

        /// <summary>
        /// Whether the menu button was pressed this frame
        /// </summary>
        protected virtual bool UserPressedMenuButton()
        {
            return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button7);
        }
    }
}
