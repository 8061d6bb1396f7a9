/*
 * Runs one current state object at a time. Assigning state, or a non-null return from the current
 * state's Update, exits the old state and enters the new one, calling the state's own Exit or
 * Enter before the matching listener action. Callers drive the machine by calling Update each
 * frame or tick.
 */
using UnityEngine;
using System;

namespace Utils
{
	/// <summary>
	/// A simple finite state machine
	/// </summary>
	public class FSM
	{
        //public fields listened to by the controller
        public Action<State> OnStateEnter;
        public Action<State> OnStateExit;

        //private fields
        private State _state;

		/// <summary>
		/// Simple Finite State Machine constructor
		/// </summary>
		/// <param name="startState">Initial state for the state machine</param>
		public FSM(State startState = null)
		{
			// This goes through the setter, so a non-null start state gets Enter called, but
			// OnStateEnter is still unassigned here and no listener hears it.
			state = startState;
		}

		/// <summary>
		/// The current state, if one exists. Setting this will cause the
		/// pervious state to be exited, and the new state entered (if non-null).
		/// </summary>
		public State state
		{
			get { return _state; }

			// Assigning the current state again exits and re-enters it, and assigning null exits
			// the current state and leaves the machine idle.
			set
			{
				//exit the current state
				if (_state != null)
				{
					_state.Exit();

                    if (OnStateExit != null)
                    {
                        OnStateExit(_state);
                    }
				}

				//transition to the next state
				_state = value;

				//enter the new state
				if (_state != null)
				{
					_state.Enter();

                    if (OnStateEnter != null)
                    {
                        OnStateEnter(_state);
                    }
                }
			}
		}

		/// <summary>
		/// Call when the fsm needs to transition its state.
		/// Ok to call if there is no state.
		/// </summary>
		public void Update()
		{
			if (_state != null)
			{
				//get next state, return type from Update() determines this next state.
				State next = _state.Update();

                //transition to the next state?
                if (next != null)
                {
                    // Call the phase exit event
                    _state.Exit();

                    if (OnStateExit != null)
                    {
                        OnStateExit(_state);
                    }

                    // Transition to
                    _state = next;

                    // Call the next phase's enter event.
                    _state.Enter();
                    
                    if (OnStateEnter != null)
                    {
                        OnStateEnter(_state);
                    }
                }
			}
		}

        /// <summary>
        /// Only FSMs can instantiate States
        /// </summary>
        public abstract class State
        {
            //state constructor
            protected State()
            { }

            //empty virtual methods that can be overridden by derived States
            public virtual void Enter()
            { }
            /// <summary>
            /// The default returns null, so a state that does not override Update never moves on by
            /// itself.
            /// </summary>
            public virtual State Update()
            { return null; }
            public virtual void Exit()
            { }
        }
    }
}
