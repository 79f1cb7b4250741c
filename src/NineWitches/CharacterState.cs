using Microsoft.Xna.Framework;
using System;

namespace NineWitches
{
    /// <summary>
    /// Represents the state of a character.
    /// </summary>
    public abstract class CharacterState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterState"/> class.
        /// </summary>
        /// <param name="character">The character.</param>
        /// <param name="capabilities">The capabilities while in this state.</param>
        protected CharacterState(Character character, CharacterStateCapabilities capabilities)
        {
            // A null character is rejected right away, so every state can use Character without
            // checking.
            this.Character = character ?? throw new ArgumentNullException(nameof(character));
            this.capabilities = capabilities;
        }

        /// <summary>
        /// Performs transition into a completed state.
        /// </summary>
        protected void Done()
        {
            this.IsCompleted = true;
        }

        /// <summary>
        /// Called after the game state has been entered.
        /// </summary>
        protected virtual void OnEnter()
        {
        }

        /// <summary>
        /// Called after the game state has been exited.
        /// </summary>
        protected virtual void OnExit()
        {
        }

        /// <summary>
        /// Called when the game state is updating.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        protected virtual void OnUpdate(GameTime gameTime)
        {
        }

        /// <summary>
        /// Gets the arms visibility while in this <see cref="CharacterState"/> instance.
        /// </summary>
        public ArmsVisibility ArmsVisibility
        {
            // Arms count as visible only if CanRenderArms was among the capabilities passed to the
            // constructor.
            get { return this.capabilities.HasFlag(CharacterStateCapabilities.CanRenderArms) ? ArmsVisibility.Visible : ArmsVisibility.Hidden; }
        }

        /// <summary>
        /// Gets a value indicating whether the character can draw arms.
        /// </summary>
        public virtual bool CanDrawArms
        {
            get { return this.ArmsVisibility == ArmsVisibility.Visible; }
        }

        /// <summary>
        /// Gets a value indicating whether the character can draw its shadow.
        /// </summary>
        public virtual bool CanDrawShadow
        {
            // NoShadow is an opt-out flag: shadows are drawn unless a state sets it.
            get { return !this.capabilities.HasFlag(CharacterStateCapabilities.NoShadow); }
        }

        /// <summary>
        /// Gets a value indicating whether the character can move.
        /// </summary>
        public virtual bool CanMove
        {
            get { return this.capabilities.HasFlag(CharacterStateCapabilities.CanMove); }
        }

        /// <summary>
        /// Gets a value indicating whether the character can render its arms.
        /// </summary>
        public virtual bool CanRenderArms
        {
            get { return this.capabilities.HasFlag(CharacterStateCapabilities.CanRenderArms); }
        }
    
        /// <summary>
        /// Gets a value indicating whether the character can take damage.
        /// </summary>
        public bool CanTakeDamage
        {
            get { return this.capabilities.HasFlag(CharacterStateCapabilities.CanTakeDamage); }
        }
    
        /// <summary>
        /// Gets the character whom this state belongs.
        /// </summary>
        public Character Character { get; private set; }

        /// <summary>
        /// Invokes the <see cref="OnEnter"/> method.
        /// </summary>
        public void Enter()
        {
            // The completion flag is cleared on each entry so one state instance can be entered
            // again after it finished.
            this.IsCompleted = false;
            this.OnEnter();
        }

        /// <summary>
        /// Invokes the <see cref="OnExit"/> method.
        /// </summary>
        public void Exit()
        {
            this.OnExit();
        }

        /// <summary>
        /// Forces a completion of the state.
        /// </summary>
        public void ForceCompletion()
        {
            // Completion only sets the flag; OnExit still runs only when the owner calls Exit.
            this.Done();
        }

        /// <summary>
        /// Gets a flag indicating whether this state has been completed.
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// Invokes the <see cref="OnUpdate(GameTime)"/> method.
        /// </summary>
        /// <param name="gameTime">The <see cref="GameTime"/> object.</param>
        public void Update(GameTime gameTime)
        {
            this.OnUpdate(gameTime);
        }

        /// <summary>
        /// Gets a value indicating whether the character should be waiting for the completion of the animation associated with this state.
        /// </summary>
        public bool WaitForCompletion
        {
            // When set, the owner is expected to keep this state until IsCompleted becomes true.
            get { return this.capabilities.HasFlag(CharacterStateCapabilities.WaitForCompletion); }
        }

        // Privates
        private readonly CharacterStateCapabilities capabilities;
    }
}
