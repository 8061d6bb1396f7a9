/*
 * An animator state behaviour that forwards enter, update and exit callbacks to assignable
 * delegates. It also raises an end event once per visit when the state's normalized time reaches
 * 1. Other code finds a particular listener on an animator by its serialized name with Find, then
 * assigns the delegates.
 */
using System;
using UnityEngine;

namespace Filament.Util {
    /// <summary>
    /// A simple state machine event that binds actions.
    /// </summary>
    [AddComponentMenu("Filament/Util/State Listener")]
    public class StateListener : StateMachineBehaviour {
        [SerializeField]
        private string _name;
        public Action<StateListener> onStateEnter;
        public Action<StateListener> onStateUpdate;
        public Action<StateListener> onStateExit;
        public Action<StateListener> onStateEnd;
        /// <summary>
        /// Set once onStateEnd has fired for the current visit, and cleared on entry.
        /// </summary>
        private bool _finished;

        /// <summary>
        /// Finds the behaviors associated with an animator.
        /// </summary>
        /// <returns>The behavior found.</returns>
        /// <param name="animator">An animator.</param>
        /// <param name="name">Name of the behavior path.</param>
        public static StateListener Find(Animator animator, string name) {
            StateListener[] list = animator.GetBehaviours<StateListener> ();
            if (list.Length == 0) {
                return null;
            }
            // Returns the first behaviour whose name matches, or null when none does.
            foreach (StateListener behavior in list) {
                if (behavior._name == name) {
                    return behavior;
                }
            }
            return null;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (onStateEnter != null) {
                onStateEnter (this);
            }
            // Cleared after onStateEnter runs, so the end event can fire again on this new visit.
            _finished = false;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (onStateUpdate != null) {
                onStateUpdate (this);
            }
            // A looping state's normalized time keeps rising past 1, and the flag limits the end
            // event to the first crossing per visit. The flag isn't set while onStateEnd is null,
            // so a handler assigned later still receives the event.
            if (onStateEnd != null && !_finished && stateInfo.normalizedTime >= 1) {
                onStateEnd (this);
                _finished = true;
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            // Catches a state whose end is reached only at exit, and onStateEnd runs before
            // onStateExit. If the state exits before normalized time 1, no end event is raised for
            // that visit.
            if (onStateEnd != null && !_finished && stateInfo.normalizedTime >= 1) {
                onStateEnd (this);
                _finished = true;
            }
            if (onStateExit != null) {
                onStateExit (this);
            }
        }
    }
}
