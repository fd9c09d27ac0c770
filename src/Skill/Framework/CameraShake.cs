using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Shakes the camera it sits on when a shake is raised near it. The shake is added on top of
    /// wherever the camera's own code places it, after that code ran (LateUpdate).
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        private static readonly List<CameraShake> _Instances = new List<CameraShake>();

        private CameraShakeParams _Params;
        private float _Factor;
        private TimeWatch _ShakeTW;
        private Vector3 _Offset;
        private Vector3 _ShakenPosition;

        /// <summary>
        /// Shake every active CameraShake, more the closer it is to position.
        /// </summary>
        /// <param name="sender">the source of the shake</param>
        /// <param name="parameters">how to shake</param>
        /// <param name="position">where the shake comes from</param>
        public static void RaiseShakeAll(object sender, CameraShakeParams parameters, Vector3 position)
        {
            if (parameters == null) return;
            for (int i = 0; i < _Instances.Count; i++)
                _Instances[i].Shake(parameters, position);
        }

        private void Shake(CameraShakeParams parameters, Vector3 position)
        {
            // Distance on the screen plane; the camera's own z does not count.
            Vector3 delta = transform.position - position;
            delta.z = 0;
            float factor = parameters.Range > 0 ? 1f - delta.magnitude / parameters.Range : 1f;
            if (factor <= 0) return;
            _Params = parameters;
            _Factor = factor;
            _ShakeTW.Begin(parameters.Duration);
        }

        void OnEnable()
        {
            _Instances.Add(this);
        }

        void OnDisable()
        {
            _Instances.Remove(this);
            RemoveOffset();
        }

        void LateUpdate()
        {
            RemoveOffset();
            if (_ShakeTW.IsEnabled)
            {
                if (_ShakeTW.IsOver)
                {
                    _ShakeTW.End();
                    return;
                }
                // Fades out over the duration.
                float t = Time.time * _Params.Frequency * 2f * Mathf.PI;
                float amount = _Params.Intensity * _Factor * (1f - _ShakeTW.Percent);
                _Offset = new Vector3(Mathf.Sin(t), Mathf.Cos(t * 1.3f), 0) * amount;
                _ShakenPosition = transform.position + _Offset;
                transform.position = _ShakenPosition;
            }
        }

        /// <summary>
        /// Take back the last offset, unless the camera was moved since (then it is already gone).
        /// </summary>
        private void RemoveOffset()
        {
            if (_Offset != Vector3.zero && transform.position == _ShakenPosition)
                transform.position -= _Offset;
            _Offset = Vector3.zero;
        }
    }
}
