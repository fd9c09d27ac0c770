using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Skill.Framework
{
    /// <summary>
    /// The loading screen: loads SceneLoadManager.NextScene in the background and activates it
    /// once loaded and AutoActiveScene allows, behind the Fading of this object if it has one.
    /// </summary>
    public class Loading : MonoBehaviour
    {
        private AsyncOperation _Operation;
        private Fading _Fading;
        private bool _AutoActiveScene = true;

        /// <summary>
        /// When false, the loaded scene waits until it is set true
        /// </summary>
        public bool AutoActiveScene
        {
            get { return _AutoActiveScene; }
            set { _AutoActiveScene = value; }
        }

        /// <summary>
        /// 0..1; 1 when the scene is loaded and waits to be activated
        /// </summary>
        public float Progress
        {
            get
            {
                if (_Operation == null) return 0f;
                if (_Operation.isDone) return 1f;
                return Mathf.Clamp01(_Operation.progress / 0.9f);
            }
        }

        protected virtual void Start()
        {
            _Fading = GetComponent<Fading>();
            if (_Fading != null)
            {
                _Fading.FadeToZero(true);
            }
            if (!string.IsNullOrEmpty(SceneLoadManager.NextScene))
            {
                StartCoroutine(LoadScene(SceneLoadManager.NextScene));
            }
        }

        private IEnumerator LoadScene(string sceneName)
        {
            _Operation = SceneManager.LoadSceneAsync(sceneName);
            _Operation.allowSceneActivation = false;
            while (Progress < 1f || !AutoActiveScene)
            {
                yield return null;
            }
            if (_Fading != null)
            {
                _Fading.FadeToOne(false);
                while (_Fading.IsFadeOut)
                {
                    yield return null;
                }
            }
            _Operation.allowSceneActivation = true;
        }
    }
}
