using System;

namespace Skill.ServerControl
{
    /// <summary>
    /// One video ad network (or the game's own videos) that InterstitialManager loads and shows ads through.
    /// A service reports the result of Load and Show through its events.
    /// </summary>
    public abstract class InterstitialService
    {
        /// <summary>
        /// Weight of the service when InterstitialManager picks one; 0 or less leaves it out
        /// </summary>
        public float Priority { get; set; }
        /// <summary>
        /// True after Initialize
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Name of the zone the next ad is for
        /// </summary>
        public string Zone { get; private set; }

        /// <summary>
        /// Name of the service (as the zone config XML names it)
        /// </summary>
        public abstract string Name { get; }
        /// <summary>
        /// Whether a shown ad counts toward the zone's daily limit
        /// </summary>
        public abstract bool DailyLimited { get; }
        /// <summary>
        /// Whether an ad is loaded and ready to show
        /// </summary>
        public abstract bool IsVideoAvailable { get; }

        public event Action<InterstitialService> LoadSuccess;
        public event Action<InterstitialService, InterstitialError, string> LoadFailed;
        public event Action<InterstitialService> ShowCompleted;
        public event Action<InterstitialService> ShowUncompleted;
        public event Action<InterstitialService, InterstitialError, string> ShowFailed;

        protected InterstitialService(int priority)
        {
            Priority = priority;
        }

        /// <summary>
        /// Prepares the service once, before its first load
        /// </summary>
        public virtual void Initialize()
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Sets the zone the next ad is for
        /// </summary>
        public virtual void SetZone(string zoneName)
        {
            Zone = zoneName;
        }

        /// <summary>
        /// Loads an ad; answers through LoadSuccess or LoadFailed
        /// </summary>
        public abstract void Load(bool isCached);
        /// <summary>
        /// Shows the loaded ad; answers through ShowCompleted, ShowUncompleted or ShowFailed
        /// </summary>
        public abstract void Show();

        protected void OnLoadSuccess()
        {
            if (LoadSuccess != null) LoadSuccess(this);
        }

        protected void OnLoadFailed(InterstitialError error, string message)
        {
            if (LoadFailed != null) LoadFailed(this, error, message);
        }

        protected void OnShowCompleted()
        {
            if (ShowCompleted != null) ShowCompleted(this);
        }

        protected void OnShowUncompleted()
        {
            if (ShowUncompleted != null) ShowUncompleted(this);
        }

        protected void OnShowFailed(InterstitialError error, string message)
        {
            if (ShowFailed != null) ShowFailed(this, error, message);
        }
    }
}
