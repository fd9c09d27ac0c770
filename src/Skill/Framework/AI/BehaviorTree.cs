using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.AI
{
    /// <summary>
    /// A set of named states; each Update runs the current state once. The tree is built by
    /// CreateTree on the first Update and starts in DefaultState.
    /// </summary>
    public abstract class BehaviorTree
    {
        private Dictionary<string, BehaviorTreeState> _States;
        private string _NextState;
        private bool _IsDone;

        /// <summary>
        /// Name of the state the tree starts in
        /// </summary>
        public abstract string DefaultState { get; }

        /// <summary>
        /// Every state of the tree (every state a ChangeState names)
        /// </summary>
        protected abstract BehaviorTreeState[] CreateTree();

        /// <summary>
        /// When true the current state runs on every Update. When false the tree stops once a
        /// state is done (succeeds or fails) without moving to another state.
        /// </summary>
        public bool ContinuousUpdate { get; set; }

        public BehaviorTreeState CurrentState { get; private set; }

        public void Update()
        {
            if (_States == null)
            {
                _States = new Dictionary<string, BehaviorTreeState>();
                foreach (var state in CreateTree())
                    _States[state.Name] = state;
                CurrentState = GetState(DefaultState);
            }

            if (CurrentState == null || (_IsDone && !ContinuousUpdate))
                return;

            _NextState = null;
            BehaviorResult result = CurrentState.Execute(this, null);

            if (_NextState != null)
            {
                BehaviorTreeState next = GetState(_NextState);
                _NextState = null;
                if (next != null)
                {
                    CurrentState.ResetBehavior();
                    CurrentState = next;
                }
                _IsDone = false;
            }
            else
            {
                _IsDone = result != BehaviorResult.Running;
            }
        }

        /// <summary>
        /// Move to the state of that name after the current update.
        /// </summary>
        internal void ChangeState(string stateName)
        {
            _NextState = stateName;
        }

        private BehaviorTreeState GetState(string name)
        {
            BehaviorTreeState state;
            if (name != null && _States.TryGetValue(name, out state))
                return state;
            Debug.LogError("BehaviorTree: no state named " + name);
            return null;
        }
    }
}
