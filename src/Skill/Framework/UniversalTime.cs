using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Clock of the game in UTC. The game has no time server, so Now is the device's UTC time
    /// and IsSynced stays false. The first instance is kept across scene loads.
    /// </summary>
    public class UniversalTime : MonoBehaviour
    {
        public static UniversalTime Instance { get; private set; }

        /// <summary>
        /// Whether Now has been synchronized with a server (never, in this game)
        /// </summary>
        public bool IsSynced { get; private set; }

        /// <summary>
        /// Current time in UTC
        /// </summary>
        public System.DateTime Now { get { return System.DateTime.UtcNow; } }

        protected virtual void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
