using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Controls the behavior of a thing using states.
    /// </summary>
    /// <typeparam name="T">The type of the thing to control.</typeparam>
    public abstract class ThingController<T> : IThingController where T : Thing
    {
        /// <summary>
        /// Milliseconds left before transitions are allowed again; only ShouldTransitionTo is held
        /// back, and states still update.
        /// </summary>
        private int pauseStateTransitionCooldown;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThingController{T}"/> class.
        /// </summary>
        /// <param name="host">The host.</param>
        protected ThingController(T host)
        {
            // The host is fixed for the controller's lifetime; Start and Stop read it every time.
            Host = host ?? throw new ArgumentNullException(nameof(host));
        }

        Thing IThingController.Host => Host;

        /// <summary>
        /// Called when [start]? .
        /// </summary>
        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Called when [stop]? .
        /// </summary>
        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Called when [update]? .
        /// </summary>
        protected virtual void OnUpdate(GameTime gameTime)
        {
        }

        /// <summary>
        /// Gets a value indicating whether interactions are allowed to host in this instance.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance allows interactions; otherwise, <see langword="false" />.
        /// </value>
        public bool AllowInteractions
        {
            get
            {
                // With no current state, interactions with the host are allowed.
                if (CurrentState == null)
                {
                    return true;
                }
                else
                {
                    return CurrentState.AllowInteractions;
                }
            }
        }

        /// <summary>
        /// Performs a transition from the current state to the specified new state.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public void ChangeState(IThingControllerState newState)
        {
            // Exit on the old state runs before the new state is set, and Enter runs after, so
            // each sees the right CurrentState; null leaves no state.
            CurrentState?.Exit();
            CurrentState = newState;
            CurrentState?.Enter();
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        /// <value>
        /// The current state.
        /// </value>
        public IThingControllerState CurrentState { get; private set; }

        /// <summary>
        /// Gets the host of this controller.
        /// </summary>
        /// <value>
        /// The host.
        /// </value>
        public T Host { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if this instance is running; otherwise, <see langword="false" />.
        /// </value>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Pauses any state transition from occurring for the specified amount of milliseconds.
        /// </summary>
        /// <param name="milliseconds">The milliseconds.</param>
        public void PauseStateTransition(int milliseconds)
        {
            pauseStateTransitionCooldown = milliseconds;
        }

        /// <summary>
        /// Starts this instance behavior control.
        /// </summary>
        public bool Start()
        {
            // The controller only runs inside the current room and returns false otherwise, so
            // Thing starts it again on load.
            if (!Host.IsInRoom)
            {
                return false;
            }
            if (IsRunning)
            {
                return false;
            }
            OnStart();
            IsRunning = true;
            // A pause left over from an earlier run is cleared on each start.
            pauseStateTransitionCooldown = 0;
            return true;
        }

        /// <summary>
        /// Stops this instance behavior control.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning)
            {
                return;
            }
            // The flag is cleared before OnStop, so a nested Stop call returns at once.
            IsRunning = false;
            OnStop();
            // Stopping the controller always halts the host, including any walk it started.
            Host.StopMoving();
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string" /> that represents this instance.</returns>
        public override string ToString() =>
            GetType().Name + (CurrentState == null ? string.Empty : "-> " + CurrentState.GetType().Name);

        /// <summary>
        /// Updates the state of the current.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            if (!IsRunning)
            {
                return;
            }

            OnUpdate(gameTime);
            CurrentState?.Update(gameTime);
            // While the pause is counting down no transition happens; it can drop below zero, and
            // the next update then allows transitions.
            if (pauseStateTransitionCooldown > 0)
            {
                // Milliseconds is only the millisecond part of the elapsed time, so a frame of one
                // second or more subtracts less than it lasted.
                pauseStateTransitionCooldown -= gameTime.ElapsedGameTime.Milliseconds;
            }
            else if (CurrentState != null)
            {
                var newState = CurrentState?.ShouldTransitionTo();
                // Returning the current state, like returning null, keeps it without calling Exit
                // or Enter.
                if (newState != null && newState != CurrentState)
                {
                    ChangeState(newState);
                }
            }
        }

        /// <summary>
        /// Represents a state of a controller.
        /// </summary>
        /// <typeparam name="TController">The type of the controller this state uses.</typeparam>
        protected abstract class ThingControllerState<TController> : IThingControllerState where TController : ThingController<T>, IThingController
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ThingControllerState{TController}"/> class.
            /// </summary>
            /// <param name="controller">The controller.</param>
            protected ThingControllerState(TController controller)
            {
                Controller = controller ?? throw new ArgumentNullException(nameof(controller));
            }

            /// <summary>
            /// Called whenever this state is entered.
            /// </summary>
            protected virtual void OnEnter()
            {
            }

            /// <summary>
            /// Called whenver this state is exited.
            /// </summary>
            protected virtual void OnExit()
            {
            }

            /// <summary>
            /// Called when this state is updated.
            /// </summary>
            /// <param name="gameTime">The game time.</param>
            protected virtual void OnUpdate(GameTime gameTime)
            {
            }

            /// <summary>
            /// Gets a value indicating whether interactions are allowed to host in this instance.
            /// </summary>
            /// <value>
            ///   <see langword="true" /> if this instance allows interactions; otherwise, <see langword="false" />.
            /// </value>
            public virtual bool AllowInteractions => false;

            /// <summary>
            /// Gets the controller.
            /// </summary>
            public TController Controller { get; private set; }

            /// <summary>
            /// Called whenever this state is entered.
            /// </summary>
            public void Enter()
            {
                OnEnter();
            }

            /// <summary>
            /// Called whenver this state is exited.
            /// </summary>
            public void Exit()
            {
                OnExit();
            }

            /// <summary>
            /// Updates the specified gameTime.
            /// </summary>
            /// <param name="gameTime">The game time.</param>
            public void Update(GameTime gameTime)
            {
                OnUpdate(gameTime);
            }

            /// <summary>
            /// Gets the host of this controller.
            /// </summary>
            public T Host
            {
                get => ((ThingController<T>) Controller).Host;
            }

            /// <summary>
            /// Called after updating to determine whether this instance should change.
            /// </summary>
            /// <returns>
            /// <see langword="null"/> if this instance wants to keep its current state, or an existing instance
            /// representing the new state.
            /// </returns>
            public virtual IThingControllerState ShouldTransitionTo() => null;

            /// <summary>
            /// Returns a <see cref="string" /> that represents this instance.
            /// </summary>
            /// <returns>A <see cref="string" /> that represents this instance.</returns>
            public override string ToString() => GetType().Name;
        }
    }
}
