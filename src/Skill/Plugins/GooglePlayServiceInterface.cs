/*
 * Keeps one persistent instance that carries inspector options for logging, saved games,
 * invitations, match and scopes. This class itself reads none of them, and its Start does nothing.
 */
using Skill.Framework;
using UnityEngine;

namespace Skill.Plugins
{
    public class GooglePlayServiceInterface : MonoBehaviour
    {
        public static GooglePlayServiceInterface Instance { get; private set; }

        public bool DebugLogEnabled = true;
        public bool SaveGames = true;
        public bool Invitation;
        public bool Match;

        public string[] Scopes;

        protected virtual void Awake()
        {
            // A later copy destroys itself, so only the first instance's options are kept.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;            
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void OnDestroy()
        {
            if(Instance == this)
            {
                Instance = null;
            }
        }

        protected virtual void Start()
        {            
        }
    }
}
