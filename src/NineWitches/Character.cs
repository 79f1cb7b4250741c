using System;
using System.Linq;
using Microsoft.Xna.Framework;
using NineWitches.Items;
using NineWitches.VisualEffects;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    /// <summary>
    /// Represents a person or creature that acts through a state machine: standing, talking,
    /// dodging, using the item in its hands, acting out or lying dead. It draws its arms and the
    /// held item over its body.
    /// </summary>
    [TinyEntity]
    public abstract class Character : DamageableThing
    {
        private readonly CharacterActingState actingState;
        private readonly CharacterArms arms;
        private ArmAnimation armAnimation = ArmAnimation.None;
        private readonly BurpEffect burpEffect = new BurpEffect();
        private readonly CharacterDeathState deathState;
        private readonly CharacterDodgeState dodgeState;
        private readonly FartEffect fartEffect = new FartEffect();
        private Item item;
        private readonly CharacterStandState standState;
        private Vector2 symbolPosition;
        private readonly CharacterTalkState talkState;
        private readonly CharacterUseItemState useItemState;

        /// <summary>
        /// Initializes a new instance of the <see cref="Character"/> class.
        /// </summary>
        /// <param name="name">The name of the character.</param>
        protected Character(string name) : base(name)
        {
            arms = new CharacterArms(this) { Atlas = Atlas, ImagePath = ImagePath };
            actingState = new CharacterActingState(this);
            deathState = new CharacterDeathState(this);
            dodgeState = new CharacterDodgeState(this);
            standState = new CharacterStandState(this);
            talkState = new CharacterTalkState(this);
            useItemState = new CharacterUseItemState(this);
            CharacterState = standState;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the soul may talk to the character to suggest
        /// something.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool AllowSuggestionAction { get; set; } = true;

        /// <summary>
        /// Gets the point, relative to the image, where the thoughts of the character sit.
        /// </summary>
        public Vector2 BrainPosition => SymbolPosition;

        /// <summary>
        /// Gets a value indicating whether the character can dodge now.
        /// </summary>
        public virtual bool CanDodge => CanMove && !IsDodging;

        public override bool CanDrawShadow => base.CanDrawShadow && CharacterState.CanDrawShadow;

        public override bool CanMove => base.CanMove && CharacterState.CanMove;

        public override bool CanTakeDamage => base.CanTakeDamage && CharacterState.CanTakeDamage;

        /// <summary>
        /// Gets the current state of the character.
        /// </summary>
        public CharacterState CharacterState { get; private set; }

        /// <summary>
        /// Gets or sets the factor by which the movement velocity is multiplied while dodging.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 DodgeSpeedFactor { get; set; } = new Vector2(2.5f);

        /// <summary>
        /// Gets a value indicating whether the character is dodging.
        /// </summary>
        public bool IsDodging => CharacterState == dodgeState && !dodgeState.IsCompleted;

        /// <summary>
        /// Gets a value indicating whether the character holds an item.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsEquipped => item != null;

        /// <summary>
        /// Gets a value indicating whether the character only stands (or walks) about.
        /// </summary>
        public override bool IsIdle => base.IsIdle && CharacterState == standState;

        /// <summary>
        /// Gets or sets a value indicating whether the soul can plant thoughts in the character.
        /// </summary>
        [PersistentProperty]
        [TinyProperty(CodingContext.Any)]
        public bool IsSuggestible { get; set; }

        /// <summary>
        /// Gets a value indicating whether the character is talking.
        /// </summary>
        public bool IsTalking => CharacterState == talkState;

        /// <summary>
        /// Gets a value indicating whether the character is using its item.
        /// </summary>
        public bool IsUsingItem => CharacterState == useItemState && !useItemState.IsCompleted;

        /// <summary>
        /// Gets or sets the item the character holds in its hands, or null. An item held is put in
        /// the inventory.
        /// </summary>
        public Item Item
        {
            get => item;
            set
            {
                if (value == item)
                {
                    return;
                }

                if (value != null && value.Parent != this)
                {
                    Inventory.Add(value);
                }

                item = value;
            }
        }

        /// <summary>
        /// Gets or sets the point, relative to the image, above which the suggestible symbol is
        /// drawn; by default the middle of the head.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public Vector2 SymbolPosition
        {
            get => symbolPosition != Vector2.Zero ? symbolPosition : new Vector2(Width / 2f, Height / 6f);
            set => symbolPosition = value;
        }

        /// <summary>
        /// Gets or sets the animation played while talking instead of the Talk animation.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public string TalkAnimationName { get; set; }

        /// <summary>
        /// Starts the talking state, if the current state can be left.
        /// </summary>
        public bool BeginTalking() => !IsTalking && ChangeState(talkState);

        /// <summary>
        /// Burps out puffs in front of the mouth for the given time in milliseconds.
        /// </summary>
        public void Burp(int duration)
        {
            burpEffect.Start(this, new Vector2(Width * 0.7f, Height * 0.25f), duration);
            AddVisualEffect(burpEffect);
        }

        /// <summary>
        /// Leaves the current state for the given one, unless the current state must complete
        /// first.
        /// </summary>
        /// <returns><see langword="true"/> if the state has been entered.</returns>
        public bool ChangeState(CharacterState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            if (CharacterState.WaitForCompletion && !CharacterState.IsCompleted)
            {
                return false;
            }

            EnterState(state);
            return true;
        }

        /// <summary>
        /// Adds a frame to the arm animation of the character.
        /// </summary>
        /// <param name="armAnimation">The arm animation.</param>
        /// <param name="duration">The frame duration, in milliseconds.</param>
        /// <param name="grip">Where the hands are in the frame.</param>
        public void DeclareArmFrame(ArmAnimation armAnimation, int duration, Vector2 grip)
        {
            arms.AddFrame(armAnimation, duration, grip);
        }

        /// <summary>
        /// Dodges toward the given direction; a zero direction dodges forward.
        /// </summary>
        /// <returns><see langword="true"/> if the character dodges.</returns>
        public bool Dodge(Vector2 direction)
        {
            if (!CanDodge)
            {
                return false;
            }

            dodgeState.Direction = TransformDodgeDirection(direction);
            if (!ChangeState(dodgeState))
            {
                return false;
            }

            OnDodge();
            return true;
        }

        /// <summary>
        /// Ends the talking state.
        /// </summary>
        public void EndTalking()
        {
            if (IsTalking)
            {
                ChangeState(standState);
            }
        }

        /// <summary>
        /// Takes the first weapon of the inventory in hand, unless a weapon is held already.
        /// </summary>
        public void EquipWeapon()
        {
            if (!(item is Weapon))
            {
                var weapon = Inventory.FindFirst<Weapon>();
                if (weapon != null)
                {
                    Item = weapon;
                }
            }
        }

        /// <summary>
        /// Breaks wind: plays the sound and blows particles from behind.
        /// </summary>
        /// <param name="longFart"><see langword="true"/> for two bursts instead of one.</param>
        /// <returns>The length of the sound in milliseconds, or zero when there is none.</returns>
        public int Fart(bool longFart)
        {
            var sound = PlaySoundCue(SoundCueName.Fart);
            fartEffect.Start(this, new Vector2(Width * 0.3f, Height * 0.6f), longFart);
            AddVisualEffect(fartEffect);
            return sound?.Duration ?? 0;
        }

        /// <summary>
        /// Refills every ranged weapon in the inventory.
        /// </summary>
        public void RechargeFirearms()
        {
            foreach (var weapon in Inventory.OfType<RangedWeapon>())
            {
                weapon.Recharge();
            }
        }

        /// <summary>
        /// Uses the held item.
        /// </summary>
        /// <returns><see langword="true"/> if the item has been used.</returns>
        public bool UseItem()
        {
            if (item == null || IsDead || IsUsingItem)
            {
                return false;
            }

            if (OnCustomUseItem())
            {
                return true;
            }

            useItemState.Item = item;
            // The state completes at once when the item refuses to be used.
            return ChangeState(useItemState) && !useItemState.IsCompleted;
        }

        /// <summary>
        /// Lets a character use its item its own way.
        /// </summary>
        /// <returns><see langword="true"/> if the use has been handled; otherwise the item is used as normal.</returns>
        protected virtual bool OnCustomUseItem() => false;

        /// <summary>
        /// Called after a dodge has begun.
        /// </summary>
        protected virtual void OnDodge()
        {
        }

        /// <summary>
        /// Turns the dodge input into the direction of the dodge.
        /// </summary>
        protected virtual Vector2 TransformDodgeDirection(Vector2 direction)
        {
            if (direction == Vector2.Zero)
            {
                return IsFacingRight ? Vector2.UnitX : -Vector2.UnitX;
            }

            return Vector2.Normalize(direction);
        }

        protected override void OnAtlasChanged()
        {
            base.OnAtlasChanged();
            if (arms != null)
            {
                arms.Atlas = Atlas;
            }
        }

        protected override void OnAtlasFolderChanged()
        {
            base.OnAtlasFolderChanged();
            // Raised by the base constructor before the arms exist.
            if (arms != null)
            {
                arms.ImagePath = ImagePath;
            }
        }

        protected override void OnBeginActing()
        {
            base.OnBeginActing();
            ChangeState(actingState);
        }

        protected override void OnDie(DamageStats damageStats)
        {
            base.OnDie(damageStats);
            // Death overrides any state, even one waiting for completion.
            EnterState(deathState);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            base.OnDraw(gameTime);

            if (CharacterState.CanDrawArms)
            {
                // The arms and the item bob with the body, as DamageableThing draws it.
                float offset = MovementStyle != MovementStyle.None ? MoveTweenOffset : 0;
                PositionY -= offset;
                arms.Color = OnGetDrawColor();
                if (item != null && item.DrawOrder == ItemDrawOrder.BehindArms)
                {
                    DrawItem(gameTime);
                }

                arms.Draw(gameTime);
                if (item != null && item.DrawOrder == ItemDrawOrder.OverArms)
                {
                    DrawItem(gameTime);
                }

                PositionY += offset;
            }

            // On the astral plane the soul sees who can take a suggestion.
            if (IsSuggestible && IsInRoom && NWGame.Session.CurrentPlane == Plane.Astral
                && NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.SuggestibleSymbol))
            {
                NWGame.Session.HUD.DrawSuggestibleSymbol(gameTime, GetRelativePoint(SymbolPosition));
            }
        }

        protected override void OnThingRemoved(Thing thing)
        {
            base.OnThingRemoved(thing);
            // An item that leaves the inventory leaves the hands too.
            if (thing == item)
            {
                item = null;
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            CharacterState.Update(gameTime);
            // A finished state gives way to standing.
            if (CharacterState.IsCompleted && CharacterState != standState)
            {
                EnterState(standState);
            }

            UpdateArms();
            arms.Update(gameTime);
            if (item != null)
            {
                item.Position = GetRelativePoint(arms.CurrentGrip);
                item.Update(gameTime);
            }
        }

        private void DrawItem(GameTime gameTime)
        {
            item.Position = GetRelativePoint(arms.CurrentGrip);
            item.Draw(gameTime);
        }

        private void EnterState(CharacterState state)
        {
            var previous = CharacterState;
            CharacterState = state;
            previous.Exit();
            state.Enter();
        }

        /// <summary>
        /// The arms show the use pose while the item is used, a holding pose while an item is in
        /// hand and the standing pose otherwise.
        /// </summary>
        private void UpdateArms()
        {
            ArmAnimation pose;
            if (item == null)
            {
                pose = ArmAnimation.Stand;
            }
            else if (IsUsingItem)
            {
                pose = item.ArmAnimation;
            }
            else
            {
                pose = item.ArmAnimation == ArmAnimation.ShootLarge ? ArmAnimation.HoldLarge : ArmAnimation.Hold;
            }

            if (pose != armAnimation)
            {
                armAnimation = pose;
                arms.Animate(pose);
            }
        }
    }
}
