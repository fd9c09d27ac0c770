using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Wraps the parameters of an Animator by name and tells whether the current state of a layer
    /// belongs to a named group of states. Subclasses create their parameters and groups in
    /// CreateParameters and CreateStates, which run in Awake.
    /// </summary>
    public abstract class AnimatorManager : MonoBehaviour
    {
        private List<AnimatorStateGroup> _Groups = new List<AnimatorStateGroup>();

        /// <summary>
        /// Animator of this object (or of a child); null when there is none
        /// </summary>
        public Animator Animator { get; private set; }

        protected virtual void Awake()
        {
            Animator = GetComponent<Animator>();
            if (Animator == null)
                Animator = GetComponentInChildren<Animator>();
            CreateParameters();
            CreateStates();
        }

        /// <summary>
        /// Create the parameters (call base first)
        /// </summary>
        protected virtual void CreateParameters() { }

        /// <summary>
        /// Create the state groups (call base first)
        /// </summary>
        protected virtual void CreateStates() { }

        protected virtual void Update()
        {
            if (Animator == null) return;
            foreach (var group in _Groups)
                group.UpdateState(Animator);
        }

        protected IntegerParameter CreateIntegerParameter(string name) { return new IntegerParameter(this, name); }
        protected FloatParameter CreateFloatParameter(string name) { return new FloatParameter(this, name); }
        protected BooleanParameter CreateBooleanParameter(string name) { return new BooleanParameter(this, name); }
        protected TriggerParameter CreateTriggerParameter(string name) { return new TriggerParameter(this, name); }

        protected AnimatorStateGroup CreateStateGroup(string name, int layer = 0)
        {
            var group = new AnimatorStateGroup(name, layer);
            _Groups.Add(group);
            return group;
        }

        /// <summary>
        /// Base of the parameters: owner and hash of the name
        /// </summary>
        public abstract class Parameter
        {
            protected readonly AnimatorManager _Owner;
            protected readonly int _Hash;

            protected Parameter(AnimatorManager owner, string name)
            {
                _Owner = owner;
                _Hash = Animator.StringToHash(name);
            }

            protected Animator Target { get { return _Owner.Animator; } }
        }

        public class IntegerParameter : Parameter
        {
            private int _Value;
            public IntegerParameter(AnimatorManager owner, string name) : base(owner, name) { }
            public int Value
            {
                get { return _Value; }
                set { _Value = value; if (Target != null) Target.SetInteger(_Hash, value); }
            }
        }

        public class FloatParameter : Parameter
        {
            private float _Value;
            public FloatParameter(AnimatorManager owner, string name) : base(owner, name) { }
            public float Value
            {
                get { return _Value; }
                set { _Value = value; if (Target != null) Target.SetFloat(_Hash, value); }
            }
        }

        public class BooleanParameter : Parameter
        {
            private bool _Value;
            public BooleanParameter(AnimatorManager owner, string name) : base(owner, name) { }
            public bool Value
            {
                get { return _Value; }
                set { _Value = value; if (Target != null) Target.SetBool(_Hash, value); }
            }
        }

        public class TriggerParameter : Parameter
        {
            public TriggerParameter(AnimatorManager owner, string name) : base(owner, name) { }
            public void Set()
            {
                if (Target != null) Target.SetTrigger(_Hash);
            }
        }

        /// <summary>
        /// A named group of states of one layer; relevant while the layer's current state is one of
        /// them.
        /// </summary>
        public class AnimatorStateGroup
        {
            private List<int> _States = new List<int>();

            public string Name { get; private set; }
            public int Layer { get; private set; }
            public bool IsRelevant { get; private set; }
            /// <summary>
            /// Raised when the layer enters a state of this group
            /// </summary>
            public event EventHandler BecameRelevant;

            public AnimatorStateGroup(string name, int layer)
            {
                Name = name;
                Layer = layer;
            }

            public void AddState(string stateName)
            {
                _States.Add(Animator.StringToHash(stateName));
            }

            internal void UpdateState(Animator animator)
            {
                bool relevant = _States.Contains(animator.GetCurrentAnimatorStateInfo(Layer).shortNameHash);
                bool became = relevant && !IsRelevant;
                IsRelevant = relevant;
                if (became && BecameRelevant != null)
                    BecameRelevant(this, EventArgs.Empty);
            }
        }
    }
}
