// Stand-in for the Unity engine: Animator as a parameter store that records the state asked for. No rendering and no physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Bool parameters by name or hash (triggers are bools that stay set); float and int parameters are not kept; Play/CrossFade record the state.
    /// </summary>
    public partial class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<int, bool> _Bools = new Dictionary<int, bool>();
        [NonSerialized] private AnimatorStateInfo _State;

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { _Bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { _Bools[id] = value; }

        public bool GetBool(string name)
        {
            bool b;
            return _Bools.TryGetValue(StringToHash(name), out b) && b;
        }

        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }

        public void SetFloat(int id, float value)
        {
        }

        public void SetInteger(int id, int value)
        {
        }

        public void Play(string stateName) { _State = new AnimatorStateInfo(stateName, StringToHash(stateName)); }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        /// <summary>
        /// The state last asked for by Play or CrossFade.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _State; }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
        }

        /// <summary>
        /// The CRC-32 of the name, as Unity computes it.
        /// </summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name != null ? name : string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
    }

    public partial struct AnimatorStateInfo
    {
        private readonly string _Name;
        private readonly int _Hash;

        internal AnimatorStateInfo(string name, int hash)
        {
            _Name = name;
            _Hash = hash;
        }

        public int shortNameHash { get { return _Hash; } }
    }
}
