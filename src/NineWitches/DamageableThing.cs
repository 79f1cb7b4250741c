/*
 * Base type for in-game objects that have health, can be hit, bleed, die and walk with
 * terrain-dependent sounds, particles and a vertical bob. A hit goes through GetHit, which adjusts
 * the damage, starts the hit tint and hit animation, spawns blood and impact effects, lowers
 * Health and calls Die once Health reaches zero. OnUpdate runs the per-frame countdowns: bleeding,
 * hit tint, terrain lookup, movement sound, particles and, for creatures, the vanish sequence
 * after death. The terrainArea field is shared state: UpdateTerrain sets it while moving,
 * OnStopMoving clears it, and SpeedFactor, the movement sound and the particle spawner read it.
 * Acting is a nesting counter, so each BeginActing must be matched by EndActing, or everything
 * cleared at once by TerminateActing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;
using TinyEngine;
using SylaTo;
using Scripting = SylaTo.Scripting;

namespace NineWitches
{
    /// <summary>
    /// Subclasses react through the empty virtual On* hooks, which this class calls at fixed points
    /// in the hit, death, combat and acting flows.
    /// </summary>
    public abstract class DamageableThing : InteractiveThing
    {
        /// <summary>
        /// Nesting depth of BeginActing/EndActing calls; IsActing is true while it is above zero.
        /// </summary>
        private int actingCounter;
        /// <summary>
        /// Milliseconds of bleeding left, set to 3000 by each damaging hit and counted down by
        /// UpdateBleeding; zero or below means no bleeding.
        /// </summary>
        private int bleedInterval;
        /// <summary>
        /// Countdown to the next blood stain while bleeding; reset to 300 ms each time it runs out.
        /// </summary>
        private int bleedSubInterval;
        private int health;
        /// <summary>
        /// Created lazily by ShowHealthMeter, so it stays null until the first time the meter is
        /// shown; every other use goes through a null check.
        /// </summary>
        private HealthMeter healthMeter;
        /// <summary>
        /// Created on the first hit that can deal damage; whether it is running is what defines
        /// IsBeingHit.
        /// </summary>
        private ColorTween hitColorTween;
        /// <summary>
        /// Kept so GetHit does not start a new HitSound while the previous one is still playing;
        /// OnUpdate drops it once it has stopped.
        /// </summary>
        private SoundCueInstance hitSoundInstance;
        private bool isDead;
        private int maximumHealth;
        private string moveAnimationName;
        private MovementStyle movementStyle;
        private SoundCueInstance moveSoundInstance;
        private string standAnimationName;
        /// <summary>
        /// Terrain under the thing while it moves; null while standing because OnStopMoving clears
        /// it.
        /// </summary>
        private TerrainArea terrainArea;
        private TerrainParticleSpawner terrainParticleSpawner;
        /// <summary>
        /// Created on first use when a creature's vanish countdown ends; it calls Unparent after
        /// vanishCooldownDuration.
        /// </summary>
        private TinyTimer unparentTimer;
        private const int vanishCooldownDuration = 2000;
        /// <summary>
        /// Milliseconds left after a creature dies before the vanish effect starts; zero means no
        /// countdown is pending.
        /// </summary>
        private int vanishCooldown;
        /// <summary>
        /// Vertical offset tween: a looping step bob while walking, or a constant hover for
        /// MovementStyle.Floating. OnDraw subtracts its value from PositionY while drawing.
        /// </summary>
        private readonly FloatTween walkMovementTween = new FloatTween();

        protected DamageableThing(string name)
          : base(name)
        {
            // Things start light sensitive with their pivot at the bottom point of their
            // rectangle.
            IsLightSensitive = true;
            PivotOrigin = RectanglePoint.Bottom;
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public BloodKind BloodKind { get; set; } = BloodKind.Human;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public HealthMeterVisibility HealthMeterVisibility { get; set; } = HealthMeterVisibility.OnHit;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool IsHittable { get; set; } = true;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public bool IsTerrainSensitive { get; set; } = true;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public Material Material { get; set; } = Material.Flesh;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public float MoveSoundPitchFactor { get; set; } = 1F;
        public bool ShowTerrainParticlesWhenRunningOnly { get; set; } = true;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public BodySize Size { get; set; } = BodySize.Average;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public float StepDurationFactor { get; set; } = 1F;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public float StepHeight { get; set; } = 1.8F;
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public bool UseTerrainSounds { get; set; } = true;

        /// <summary>
        /// Outside combat, or once dead, Enemy is cleared. Otherwise GetCurrentEnemy picks it
        /// again: a living CustomEnemy first, then the avatar. Runs at the start of each update and
        /// after each damaging hit.
        /// </summary>
        private void InvalidateEnemy()
        {
            if (IsCombating)
            {
                Enemy = (!IsDead ? GetCurrentEnemy() : null);
            }
            else
            { 
                Enemy = null;
            }
        }

        /// <summary>
        /// Maps Material to an impact cue. Materials other than the four listed, such as
        /// Material.None, leave the cue null, and that null is passed to PlaySoundCue.
        /// </summary>
        private void PlayHitSound()
        {
            SoundCue soundCue = null;
            if (Material == Material.Flesh)
            {
                soundCue = SoundHelper.GetSoundCue(SoundCueName.FleshImpact);
            }
            else if (Material == Material.Wood)
            {
                soundCue = SoundHelper.GetSoundCue(SoundCueName.WoodImpact);
            }
            else if (Material == Material.Metal)
            {
                soundCue = SoundHelper.GetSoundCue(SoundCueName.MetalImpact);
            }
            else if (Material == Material.Leaf)
            {
                soundCue = SoundHelper.GetSoundCue(SoundCueName.LeafImpact);
            }
            PlaySoundCue(soundCue);
        }

        /// <summary>
        /// Skipped while acting, so the stand pose does not replace an acting animation. A blank
        /// StandAnimationName falls back to DefaultAnimationName. Nothing changes if the thing is
        /// dead or the animation is not in its set.
        /// </summary>
        private void PlayStandAnimation()
        {
            if (IsActing)
            {
                return;
            }

            string name = string.IsNullOrWhiteSpace(StandAnimationName) ? DefaultAnimationName : StandAnimationName;
            if (!IsDead && Animations.Contains(name))
            {
                PlayAnimation(name);
            }
        }

        /// <summary>
        /// Only refills Health; it does not touch IsDead or call OnRevive. It is shared by Revive
        /// and by the first instantiation.
        /// </summary>
        private void ReviveCore()
        {
            Health = MaximumHealth;
        }

        private void StopMovementSound()
        {
            moveSoundInstance?.Stop();
            moveSoundInstance = null;
        }

        /// <summary>
        /// Uses the Milliseconds component of the elapsed time. Example: after a hit, bleedInterval
        /// is 3000. bleedSubInterval starts at zero on the first hit, so the first frame drops a
        /// stain of radius 5 and resets it to 300. That gives about one stain every 300 ms until
        /// the 3000 ms run out, roughly ten stains.
        /// </summary>
        private void UpdateBleeding(GameTime gameTime)
        {
            if (bleedInterval > 0)
            {
                bleedInterval = bleedInterval - gameTime.ElapsedGameTime.Milliseconds;
                if (bleedInterval > 0)
                {
                    bleedSubInterval = bleedSubInterval - gameTime.ElapsedGameTime.Milliseconds;
                    if (bleedSubInterval <= 0)
                    {
                        bleedSubInterval = 300;
                        DropBloodStainCore(5);
                    }
                }
            }
        }

        /// <summary>
        /// Skipped on map locations. The sound instance is fetched lazily, from the terrain's cue
        /// when UseTerrainSounds is set, otherwise from MoveSound. It is then played each frame
        /// with its pitch scaled by speed, location and terrain. UpdateTerrain drops the instance
        /// when the terrain changes, so the next call fetches the new terrain's cue.
        /// </summary>
        private void UpdateMovementSound()
        {
            if (IsMoving)
            {
                if (Location != null && !Location.IsMap)
                {
                    if (moveSoundInstance == null)
                    {
                        moveSoundInstance = UseTerrainSounds ? terrainArea?.SoundCue?.PopInstance() : MoveSound?.PopInstance();
                    }

                    if (moveSoundInstance != null)
                    {
                        OnUpdatePositionalSound(moveSoundInstance);
                        moveSoundInstance.Play();
                        // Only applies when a faster gait exists. Example: CurrentSpeed 2,
                        // FastSpeed 4 and MoveSoundPitchFactor 1 give a multiplier of 0.5.
                        if (FastSpeed > Speed && FastSpeed > 0f)
                        {
                            moveSoundInstance.Pitch *= CurrentSpeed / FastSpeed * MoveSoundPitchFactor;
                        }

                        if (Location != null)
                        {
                            moveSoundInstance.Pitch *= Location.SpeedFactor;
                        }

                        if (IsTerrainSensitive && terrainArea != null)
                        {
                            moveSoundInstance.Pitch *= terrainArea.MoveSpeedFactor;
                        }
                    }
                }
            }
            else
            {
                StopMovementSound();
            }
        }

        /// <summary>
        /// Looks up the terrain area containing Position, falling back to the location's default
        /// area. OnUpdate calls this before UpdateMovementSound and UpdateTerrainParticleSpawner,
        /// which read the result.
        /// </summary>
        private void UpdateTerrain()
        {
            if (!IsTerrainSensitive || !IsMoving || Location == null || Location.IsMap)
            {
                return;
            }

            TerrainArea terrain = Location.TerrainAreas.Find(Position);
            if (terrain == null)
            {
                terrain = Location.TerrainArea;
            }

            // A different terrain stops the current movement sound, so a cue from the old terrain
            // does not keep playing.
            if (terrain != terrainArea)
            {
                terrainArea = terrain;
                moveSoundInstance?.Stop();
                moveSoundInstance = null;
            }
        }

        /// <summary>
        /// Only runs on terrain with a non-transparent particle color. The spawner is created on
        /// first movement and retargeted to the current terrain each frame. When terrainArea is
        /// null this does nothing, so OnStopMoving stops the spawner itself.
        /// </summary>
        private void UpdateTerrainParticleSpawner()
        {
            if (terrainArea != null && terrainArea.ParticleColor != Color.Transparent)
            {
                if (IsMoving)
                {
                    if (terrainParticleSpawner == null)
                    { 
                        terrainParticleSpawner = new TerrainParticleSpawner(this);
                    }
                    terrainParticleSpawner.TerrainArea = terrainArea;
                    terrainParticleSpawner.Start();
                }
                else
                { 
                    terrainParticleSpawner?.Stop();
                }
            }
        }

        /// <summary>
        /// Priority order: an explicit MoveAnimationName, then MoveFast at fast speed, then Move.
        /// If none of these exist in Animations, whatever animation is current keeps playing.
        /// </summary>
        private void PlayMoveAnimation()
        {
            if (!string.IsNullOrWhiteSpace(moveAnimationName))
            {
                PlayAnimation(moveAnimationName);
                return;
            }

            if (IsAtFastSpeed)
            {
                if (Animations.Contains(AnimationNames.MoveFast))
                {
                    PlayAnimation(AnimationNames.MoveFast);
                    return;
                }
                if (Animations.Contains(AnimationNames.Move))
                {
                    PlayAnimation(AnimationNames.Move);
                    return;
                }
            }
            else if (Animations.Contains(AnimationNames.Move))
            {
                PlayAnimation(AnimationNames.Move);
                return;
            }
        }


        /// <summary>
        /// Dead things cast no shadow; subclasses can add conditions, and CanDrawShadow also
        /// requires the base check.
        /// </summary>
        protected virtual bool CanDrawShadowCore
        {
            get { return !IsDead; }
        }

        /// <summary>
        /// Particle count: Light impacts give 6, High impacts 12, any other type 0, and damage
        /// above 10 overrides this to 20. Example: a High hit for 8 gives 12; a Light hit for 15
        /// gives 20. No splash appears if the pool returns nothing.
        /// </summary>
        protected virtual void DropBloodSplashCore(DamageStats damageStats)
        {
            if (damageStats == null)
            {
                throw new ArgumentNullException(nameof(damageStats));
            }
            if (BloodKind == BloodKind.None)
            {
                return;
            }

            var effect = NWGame.Session.BloodSplashes.Pop();
            if (effect != null)
            {
                int count = 0;
                if (damageStats.ImpactType == ImpactType.Light)
                {
                    count = 6;
                }
                else if (damageStats.ImpactType == ImpactType.High)
                {
                    count = 12;
                }
                if (damageStats.Amount > 10)
                {
                    count = 20;
                }

                effect.Start(this, BloodKind, count, BoundingBox.Center);
                AddVisualEffect(effect);
            }
        }

        /// <summary>
        /// A radius of zero or less stains exactly at Position; otherwise a random point within the
        /// radius is used. The stain is only started when that point lies inside the walk area
        /// polygon, so none are drawn when there is no WalkArea.
        /// </summary>
        protected virtual void DropBloodStainCore(int radius)
        {
            if (BloodKind == BloodKind.None)
            {
                return;
            }

            var effect = NWGame.Session.BloodStains.Pop();
            if (effect != null)
            {
                var position = radius <= 0 ? Position : GameHelper.Random(Position, radius);
                if (WalkArea != null && WalkArea.Polygon.Contains(position))
                {
                    effect.Start(position, BloodKind);
                }
            }
        }

        /// <summary>
        /// A CustomEnemy that has died is cleared here, so it is not chosen again. The fallback is
        /// the session avatar; IsEnemyOf is not consulted.
        /// </summary>
        protected virtual DamageableThing GetCurrentEnemy()
        {
            if (Location == null)
            {
                return null;
            }

            if (CustomEnemy != null)
            {
                if (CustomEnemy.IsAlive)
                {
                    return CustomEnemy;
                }
                CustomEnemy = null;
            }

            var player = NWGame.Session.Avatar;
            if (player != null && player.IsAlive)
            {
                return player;
            }

            return null;
        }

        protected virtual void OnBeginActing()
        { }

        protected virtual void OnBeginCombat()
        {
        }

        protected virtual void OnDie(DamageStats damageStats)
        {
        }

        /// <summary>
        /// Shifts the sprite up by the bob offset for drawing, then restores it. Both shifts read
        /// MoveTweenOffset, which only changes in OnUpdate, so PositionY comes back to its original
        /// value. The health meter is hidden while dead or while a speech bubble is showing.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            if (MovementStyle != MovementStyle.None)
            {
                PositionY = PositionY - MoveTweenOffset; 
            }

            base.OnDraw(gameTime);

            if (!IsDead && !HasSpeechBubble)
            {
                healthMeter?.Draw(gameTime);
            }

            if (MovementStyle != MovementStyle.None)
            {
                PositionY = PositionY + MoveTweenOffset;
            }
        }

        protected virtual void OnEndActing()
        {
        }

        /// <summary>
        /// The base behavior clears Controller; overrides need to call it to keep that.
        /// </summary>
        protected virtual void OnEndCombat()
        {
            Controller = null;
        }

        protected override void OnFastSpeedReached()
        {
            base.OnFastSpeedReached();
            PlayMoveAnimation();
        }

        /// <summary>
        /// While the hit tween runs, the tint moves from ColorPalette.HitColor toward white.
        /// </summary>
        protected override Color OnGetDrawColor()
        {
            return IsBeingHit ? hitColorTween.CurrentValue : base.OnGetDrawColor();     
        }

        protected virtual void OnGetHit(DamageStats damageStats)
        {
        }

        protected virtual void OnHeal(int amount)
        {
        }

        protected virtual void OnHealthChanged() 
        { }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            vanishCooldown = 0;
        }

        /// <summary>
        /// New instances start at full health. Instances loaded from a save keep the stored health.
        /// </summary>
        protected override void OnInstantiated(bool fromSaveFile)
        {
            base.OnInstantiated(fromSaveFile);
            if (!fromSaveFile)
            {
                ReviveCore();
            }
        }

        /// <summary>
        /// A thing loaded already dead shows the last frame of its death animation, frozen, instead
        /// of replaying it.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();

            if (IsDead && Animations.Contains(AnimationNames.Death))
            {
                PlayAnimation(AnimationNames.Death, false);
                CurrentAnimation?.GoTo(FramePosition.LastFrame);
                StopAnimation();
            }
        }

        protected virtual void OnMaximumHealthChanged()
        { }

        /// <summary>
        /// Step length is the animation's duration per frame times StepDurationFactor. Example: an
        /// 800 ms animation of 8 frames with factor 1 bobs from 0 to StepHeight over 100 ms. This
        /// requires CurrentAnimation to be set and to have at least one frame; otherwise the
        /// integer division by zero throws.
        /// </summary>
        protected override void OnMove()
        {
            base.OnMove();
            PlayMoveAnimation();

            if (MovementStyle == MovementStyle.Walk)
            {
                int duration = CurrentAnimation.Duration;
                walkMovementTween.Start(TweenStyle.QuarticEaseInOut, 0, StepHeight, (int)((duration / CurrentAnimation.Frames.Count) * StepDurationFactor), -1);  
            }
        }

        /// <summary>
        /// The sound is fetched again by UpdateMovementSound once the thing moves.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            StopMovementSound();
        }

        protected virtual void OnRevive()
        { }

        /// <summary>
        /// Clearing terrainArea removes the terrain factor from SpeedFactor and forces a fresh
        /// lookup on the next move. The stand animation is skipped while being hit, so the GetHit
        /// animation finishes. Only the walk bob stops; a floating hover keeps running.
        /// </summary>
        protected override void OnStopMoving()
        {
            terrainParticleSpawner?.Stop();
            terrainArea = null;
            if (!IsBeingHit)
            {
                PlayStandAnimation();
            }
            if (MovementStyle == MovementStyle.Walk)
            {
                walkMovementTween.Stop();
            }
            moveSoundInstance?.Stop();
            moveSoundInstance = null;
            base.OnStopMoving();
        }

        protected virtual void OnTakeDamage(DamageStats damageStats)
        {
        }

        protected virtual void OnTakeDamageCompleted(DamageStats damageStats)
        {
        }

        /// <summary>
        /// TerminateActing ends all nested acting at once. For creatures, tweens, color and scale
        /// are reset so a vanish fade does not carry over into the next load.
        /// </summary>
        protected override void OnUnloadContent()
        {
            if (IsActing)
            {
                TerminateActing();
            }

            ClearVisualEffects();
            unparentTimer?.Stop();

            moveSoundInstance?.Stop();
            moveSoundInstance = null;
            vanishCooldown = 0;

            if (IsCreature)
            {
                Tweens.Clear();
                Color = Color.White;
                Scale = Vector2.One;
            }
            base.OnUnloadContent();
        }

        /// <summary>
        /// Enemy is refreshed before the base update runs.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            InvalidateEnemy();
            base.OnUpdate(gameTime);

            if (hitSoundInstance != null && hitSoundInstance.State == SoundState.Stopped)
            {
                hitSoundInstance = null;
            }

            // Bleeding
            UpdateBleeding(gameTime);
           
            // terrain particle spawner
            if (terrainParticleSpawner != null && terrainParticleSpawner.IsRunning)
            { 
                terrainParticleSpawner.Update(gameTime);
            }

            // Health meter
            healthMeter?.Update(gameTime);

            // Hit color tween
            if (IsBeingHit)
            {
                hitColorTween.Update(gameTime);
                Color = hitColorTween.CurrentValue;
                if (!hitColorTween.IsRunning && !IgnoreHitAnimation)
                { 
                    StopMoving();
                }
            }

            walkMovementTween?.Update(gameTime);
            UpdateTerrain();
            UpdateMovementSound();
            UpdateTerrainParticleSpawner();
            unparentTimer?.Update(gameTime);

            // Only creatures get a countdown, because Die sets it only for them. When it expires:
            // vanish effect, a 700 ms fade to transparent, Unparent 2000 ms later, and two worms
            // spawned at the body.
            if (IsCreature && vanishCooldown > 0)
            {
                vanishCooldown = vanishCooldown - gameTime.ElapsedGameTime.Milliseconds;
                if (vanishCooldown <= 0)
                {
                    ShowVanishEffect();
                    Tweens.ColorTween = ColorTween.StartNew(TweenStyle.Linear, Color, Color.Transparent, 700);
                    if (unparentTimer == null)
                    { 
                        unparentTimer = new TinyTimer();
                    }
                    unparentTimer.Start(vanishCooldownDuration, new Action(Unparent));
                    Location?.SpawnWormsFromCreature(Position, 2);
                }
            }

            // At a quarter of health or less during combat, the meter is shown again every frame.
            // ShowHealthMeter itself ignores things whose Health is exactly 0.
            if (HealthRatio <= 0.25F && NWGame.Session.IsCombatInProgress)
            {
                ShowHealthMeter();
            }
        }

        /// <summary>
        /// Nested calls only count; OnBeginActing fires on the transition from 0 to 1.
        /// </summary>
        public void BeginActing()
        {
            actingCounter++;
            if (actingCounter == 1)
            {
                OnBeginActing();
            }
        }

        /// <summary>
        /// Repeated calls are ignored; a new combat resets HitCount.
        /// </summary>
        public void BeginCombat()
        {
            if (IsCombating)
            { 
                return;
            }

            IsCombating = true;
            HitCount = 0;
            OnBeginCombat();
        }

        /// <summary>
        /// relativePosition is converted through GetRelativePoint before it is used. One splash is
        /// spawned, followed by stainCount stains, each at its own random point within stainRadius.
        /// </summary>
        public void Bleed(int particlesPerBurst, Vector2 relativePosition, int stainRadius, int stainCount)
        { 
            if (BloodKind == BloodKind.None)
            {
                return;
            }

            relativePosition = GetRelativePoint(relativePosition);
            var effect = NWGame.Session.BloodSplashes.Pop();
            if (effect != null)
            {
                effect.Start(this, BloodKind, particlesPerBurst, relativePosition);
                AddVisualEffect(effect);
            }

            for(int i = 0; i < stainCount;i++)
            { 
                DropBloodStainCore(stainRadius);
            }
        }

        /// <summary>
        /// Damage is rolled once per call. The source is stored as given; only the descriptor is
        /// checked for null.
        /// </summary>
        public static DamageStats CalculateDamage(DamageableThing source, IAttackDescriptor attackDescriptor)
        {
            if (attackDescriptor == null)
            {
                throw new ArgumentNullException(nameof(attackDescriptor));
            }

            return new DamageStats(source, attackDescriptor.ImpactType, attackDescriptor.Damage.Roll(), attackDescriptor.Melee);
        }

        /// <summary>
        /// Example: MaximumHealth 0 without IsCannonFodder cannot be hit at all. A cannon fodder
        /// with MaximumHealth 0 can be hit, but CanTakeDamage is false, so GetHit zeroes its
        /// damage.
        /// </summary>
        public virtual bool CanBeHit
        {
            get 
            {
                if (NWGame.Session.IsGameOver || IsDead || Plane != Plane.Earth || !IsHittable)
                {
                    return false;
                }

                return MaximumHealth > 0 || IsCannonFodder;
            }
        }

        public override bool CanDrawShadow
        {
            get { return CanDrawShadowCore && base.CanDrawShadow; }
        }

        /// <summary>
        /// A dead thing stays interactive only if it declares a DeadInteractionArea.
        /// </summary>
        public override bool CanInteract
        {
            get { return (!IsDead || !DeadInteractionArea.IsEmpty) && base.CanInteract; }
        }

        public override bool CanMove
        {
            get { return !IsDead && !IsBeingHit && base.CanMove; }
        }

        /// <summary>
        /// Inflate(-2, 0) narrows the hit box by 2 px on each side, so hit boxes that only touch at
        /// the edges do not count as a melee reach.
        /// </summary>
        public virtual bool CanPerformMeleeAttack()
        {
            if (Enemy == null)
            {
                return false;
            }

            RectangleF hitBox = HitBox;
            hitBox.Inflate(-2, 0);

            return IsAdjacentTo(Enemy) && hitBox.Intersects(Enemy.HitBox);
        }

        public bool CanPerformRangedAttack
        {
            get { return IsIdle && IsAdjacentToEnemy && IsInViewport && IsFacingToEnemy; }
        }

        public override bool CanShowSpeechBubble
        {
            get { return base.CanShowSpeechBubble && !IsDead && !IsBeingHit; }
        }

        public virtual bool CanTakeDamage
        {
            get { return CanBeHit && MaximumHealth > 0; }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public DamageableThing CustomEnemy { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public Rectangle DeadInteractionArea { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public SoundCue DeathSound { get; set; }
        
        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public int DeathDepthOffset { get; set; }

        public override string DefaultAnimationName
        {
            get { return AnimationNames.Stand; }
        }

        /// <summary>
        /// DeathDepthOffset only applies once the death animation has stopped; while it plays,
        /// depth is unchanged.
        /// </summary>
        public override float Depth
        {
            get { return base.Depth + ((IsDead && !IsPlayingAnimation) ? DeathDepthOffset : 0); }
        }
        
        [SylaTo.Scripting.TinyMethod(SylaTo.Scripting.CodingContext.Execution)]
        public void Die(DamageStats damageStats)
        {
            Controller?.Stop();
            Controller = null;

            StopMoving();

            Health = 0;
            IsDead = true;
            Enemy = null;

            DeathSound?.Play();

            if (Animations.Contains(AnimationNames.Death))
            {
                Position = GameHelper.Round(Position, 0);
                PlayAnimation(AnimationNames.Death, false);
            }

            HideSpeechBubble();

            OnDie(damageStats);

            // Starts the countdown that OnUpdate turns into the vanish sequence.
            if (IsCreature)
            {
                vanishCooldown = vanishCooldownDuration;
            }
            // The event is cleared before it is awaited, so it runs at most once per assignment.
            SylaTo.Scripting.Script onDieEvent = OnDieEvent;
            if (onDieEvent != null)
            {
                OnDieEvent = null;
                NWGame.Session.AwaitScript(onDieEvent);
            }
        }

        /// <summary>
        /// Unmatched calls are ignored, so the counter never goes below zero; OnEndActing fires on
        /// the transition from 1 to 0.
        /// </summary>
        public void EndActing()
        {
            if (actingCounter > 0)
            {
                actingCounter--;
                if (actingCounter == 0)
                {
                    OnEndActing();
                }
            }
        }

        /// <summary>
        /// Repeated calls are ignored. Enemy is cleared before OnEndCombat runs.
        /// </summary>
        public void EndCombat()
        {
            if (!IsCombating)
            { 
                return;
            }

            Enemy = null;
            IsCombating = false;
            OnEndCombat();
        }

        public DamageableThing Enemy
        { get; private set; }

        public float EnemyDistance
        {
            // Returns -1 when there is no enemy.
            get { return Enemy != null ? DistanceTo((Sprite)Enemy) : -1; }
        }

        public void FaceToEnemy()
        { 
            if (Enemy != null)
            {
                FaceTo((Thing)Enemy);
            }
        }

        /// <summary>
        /// Thresholds: 0.85, 0.7, 0.5 and above zero map to icons 0 to 3; zero or less maps to icon
        /// 4. Example: 60 of 100 gives 0.6, which is icon 2. MaximumHealth 0 counts as full, giving
        /// icon 0.
        /// </summary>
        public static AtlasImage GetHealthIcon(DamageableThing thing)
        { 
            if (thing == null)
            {
                throw new ArgumentNullException(nameof(thing));
            }

            float ratio = thing.MaximumHealth == 0 ? 1f : (float)thing.Health / (float)thing.MaximumHealth;
            if (ratio >= 0.85F)
            {
                return NWGame.UIAtlas.HealthIcons[0];
            }
            if (ratio >= 0.7F)
            {
                return NWGame.UIAtlas.HealthIcons[1];
            }
            if (ratio >= 0.5F)
            {
                return NWGame.UIAtlas.HealthIcons[2];
            }
            if (ratio > 0F)
            {
                return NWGame.UIAtlas.HealthIcons[3];
            }
            return NWGame.UIAtlas.HealthIcons[4];
        }

        /// <summary>
        /// Vector2.Zero means no impact point, so no impact effect is spawned.
        /// </summary>
        public void GetHit(DamageStats damageStats)
        {
            GetHit(damageStats, Vector2.Zero, false);
        }

        public void GetHit(DamageStats damageStats, Vector2 impactPosition)
        {
            GetHit(damageStats, impactPosition, false);
        }

        /// <summary>
        /// Runs in this order: gate, adjust the damage, hit feedback, blood and damage numbers,
        /// health loss, death, then enemy refresh.
        /// </summary>
        public void GetHit(DamageStats damageStats, Vector2 impactPosition, bool allowRicochets)
        {
            if (damageStats == null)
            {
                throw new ArgumentNullException(nameof(damageStats));
            }

            if (!CanBeHit)
            {
                return;
            }

            // Hittable things that cannot take damage still get the hit sound, tint-free feedback
            // and target change, but with zero damage.
            if (damageStats != null && !CanTakeDamage)
            {
                damageStats.Amount = 0;
            }

            // Make easy mode a bit easier for the player.
            if (NWGame.Session.CombatDifficulty == CombatDifficulty.Easy && this is PlayerCharacter)
            { 
                damageStats.Amount = 1;
            }

            OnGetHit(damageStats);

            // The attacker becomes the preferred enemy unless KeepTarget is set; a null attacker
            // clears CustomEnemy.
            if (!KeepTarget)
            { 
                CustomEnemy = damageStats.Attacker;
            }

            if (CanTakeDamage)
            { 
                if (hitColorTween == null)
                {
                    hitColorTween = new ColorTween();
                }
                // The tint lasts 150 ms by default. Hits above 2 damage also stop movement and
                // play GetHit, stretching the tint to that animation's duration so IsBeingHit
                // covers the whole animation.
                int hitColorTweenDuration = 150;
                if (damageStats.Amount > 2 && !IgnoreHitAnimation)
                {
                    StopMoving();
                    SpriteAnimation animation = PlayAnimation(AnimationNames.GetHit);
                    if (animation != null)
                    {
                        hitColorTweenDuration = animation.Duration;
                    }
                }
                hitColorTween?.Start(TweenStyle.CubicEaseIn, ColorPalette.HitColor, Color.White, hitColorTweenDuration);
            }

            PlayHitSound();

            // A ricochet sound needs allowRicochets, a Dice10 roll of 3 or less, and a material
            // other than flesh or none.
            if (allowRicochets && DiceBag.Dice10.Roll() <= 3 && Material != Material.Flesh && Material != Material.None)
            {
                PlaySoundCue(SoundCueName.Ricochet);
            }

            if (impactPosition != Vector2.Zero && Material != Material.None)
            {
                var effect = NWGame.Session.HitImpacts.Pop();
                if (effect != null)
                {
                    effect.Start(this, damageStats, impactPosition, Material);
                    AddVisualEffect(effect);
                }
            }

            // Everything below only happens for positive damage.
            if (damageStats != null && damageStats.Amount > 0)
            {
                ShowHealthMeter();
                DropBloodSplashCore(damageStats);
                DropBloodStainCore(10);

                // Each damaging hit restarts the 3000 ms bleeding window.
                bleedInterval = 3000;

                // The damage number appears at the top of the bounding box: 8 units above it when
                // a meter may be shown, 1 when the meter is hidden. It is skipped while the
                // session is awaiting.
                if (!NWGame.Session.IsAwaiting)
                {
                    var effect = NWGame.Session.HitPoints.Pop();
                    if (effect != null)
                    {
                        effect.Start(BoundingBox.GetPoint(RectanglePoint.Top, 0f, HealthMeterVisibility == HealthMeterVisibility.Hidden ? -1 : -8), BloodKind, damageStats.Amount);
                        AddVisualEffect(effect);
                    }
                }

                // OnTakeDamage sees the health from before the hit and OnTakeDamageCompleted the
                // health after it; both run before Die.
                HitCount++;
                OnTakeDamage(damageStats);

                Health = Health - damageStats.Amount;
                OnTakeDamageCompleted(damageStats);

                if (Health <= 0)
                {
                    Die(damageStats);
                }

                // A new hit sound starts only when none is playing, so rapid hits do not stack.
                if (hitSoundInstance == null || hitSoundInstance.State == SoundState.Stopped)
                {
                    hitSoundInstance = PlaySoundCue(HitSound);
                }

                // Re-evaluates Enemy right away, which clears it if this hit was fatal.
                InvalidateEnemy();
            }
        }

        public bool HasEnemy
        {
            get { return Enemy != null; }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public int Health
        {
            get { return health; }
            // Only clamped from above, so negative values are kept. Example: with MaximumHealth
            // 10, setting 15 stores 10. Setting the current value skips OnHealthChanged and the
            // meter update.
            set
            {
                if (value != health)
                {
                    health = value;
                    if (health > MaximumHealth)
                    {
                        health = maximumHealth;
                    }
                    OnHealthChanged();
                    if (healthMeter != null)
                    { 
                        healthMeter.Amount = health;
                    } 
                }
            }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public Vector2 HealthMeterOffset { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public float HealthRatio
        {
            // Returns 0 when MaximumHealth is 0, rather than dividing by zero.
            get { return maximumHealth != 0 ? (float)health / (float)maximumHealth : 0; }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public bool HellImmunity { get; set; }

        [SylaTo.Scripting.TinyMethod(SylaTo.Scripting.CodingContext.Execution)]
        public void HideHealthMeter()
        {
            healthMeter?.Hide();
        }

        public int HitCount { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public SoundCue HitSound { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool IgnoreHitAnimation { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool KeepTarget { get; set; }

        public override RectangleF InteractionBox
        {
            get
            {
                return (IsDead && !DeadInteractionArea.IsEmpty) ? GetRelativeBox((RectangleF)DeadInteractionArea) : base.InteractionBox;
            }
        }

        public override RectangleF InteractionFrameBox
        {
            get { return (IsDead && !DeadInteractionArea.IsEmpty) ? GetRelativeBox((RectangleF)DeadInteractionArea) : base.InteractionFrameBox; }
        }

        public bool IsActing
        {
            get { return actingCounter > 0; }
        }

        public bool IsAdjacentToEnemy
        {
            get { return Enemy != null && IsAdjacentTo(Enemy); }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool IsAlive
        {
            get { return !IsDead; }
        }

        public bool IsBeingHit
        {
            get { return hitColorTween != null && hitColorTween.IsRunning; }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool IsCannonFodder { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool IsCombating { get; private set; }

        public virtual bool IsCreature
        {
            get { return false; }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        [PersistentProperty(null, null, false)]
        public bool IsDead
        {
            get { return isDead; }
            // Changing IsDead to false once the session is initialized calls Revive, which refills
            // health and calls OnRevive. Before initialization, such as while loading saved state,
            // the flag changes without reviving.
            set
            {
                if (value != isDead)
                {
                    isDead = value;
                    if (NWGame.Session.IsInitialized && !isDead)
                    {
                        Revive();
                    }
                }
            }
        }

        /// <summary>
        /// A cannon fodder treats every other thing as an enemy. Otherwise the two must differ in
        /// hostility or in being a creature. Example: two hostile non-creatures are not enemies.
        /// </summary>
        public virtual bool IsEnemyOf(DamageableThing thing)
        {
            if (thing == null)
            {
                throw new ArgumentNullException(nameof(thing));
            }

            return thing != this && (IsCannonFodder || thing.IsHostile != IsHostile || thing.IsCreature != IsCreature);
        }

        public bool IsFacingToEnemy
        {
            get { return Enemy != null && IsFacingTo(Enemy); }
        }

        public bool IsHealthMeterVisible
        {
            get { return healthMeter != null && healthMeter.IsVisible; }
        }

        public bool IsHostile
        {
            get { return NWGame.Session.IsHostile(this); }
        }

        public override bool IsIdle
        {
            get { return !IsDead && !IsBeingHit && base.IsIdle; }
        }

        /// <summary>
        /// Requires more than 5 units of horizontal hit-box overlap as well as adjacency.
        /// </summary>
        public bool IsOverlappingEnemy
        {
            get
            {
                return Enemy != null 
                    && RectangleF.Intersect(HitBox, Enemy.HitBox).Width > 5 
                    && IsAdjacentTo(Enemy);
            }
        }

        public bool IsSolidMaterial
        {
            get { return Material != Material.Leaf; }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public int MaximumHealth
        {
            get { return maximumHealth; }
            // Floored at -1. A dead thing raised to a positive maximum gets its health field
            // refilled directly, bypassing the Health setter, so neither OnHealthChanged nor the
            // meter is updated.
            set
            {
                if (value != maximumHealth)
                {
                    maximumHealth = MathHelper.Max(-1, value);
                    if (IsDead && maximumHealth > 0)
                    {
                        health = maximumHealth;
                    }
                    OnMaximumHealthChanged();
                }
            }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public string MoveAnimationName
        {
            get { return moveAnimationName; }
            // A new name is applied at once through PlayMoveAnimation, even when the thing is
            // standing.
            set
            {
                if (value != moveAnimationName)
                {
                    moveAnimationName = value;
                    PlayMoveAnimation();
                }
            }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public MovementStyle MovementStyle 
        {
            get { return movementStyle; }
            // Floating starts a looping hover from 0 to 3 units over a random 900 to 1200 ms. Any
            // other new style calls StopMoving instead.
            set
            {
                if (value != movementStyle)
                {
                    movementStyle = value;
                    if (movementStyle == MovementStyle.Floating)
                    {
                        walkMovementTween.Start(TweenStyle.QuadraticEaseInOut, 0, 3, GameHelper.RandomNext(900, 1200), -1);
                    }
                    else
                    {
                        StopMoving();
                    }
                }
            }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.ThingDeclaration)]
        public SoundCue MoveSound { get; set; }

        public float MoveTweenOffset
        { get { return walkMovementTween.IsRunning && !IsDead ? walkMovementTween.CurrentValue : 0; } }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Execution)]
        [PersistentProperty(null, null, false)]
        public SylaTo.Scripting.Script OnDieEvent { get; set; }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public bool ProjectileImmunity { get; set; }

        /// <summary>
        /// Returns whether health actually changed; dead or already full things are left alone.
        /// </summary>
        [SylaTo.Scripting.TinyMethod(SylaTo.Scripting.CodingContext.Any)]
        public bool Reheal()
        {
            if (!IsDead && Health < MaximumHealth)
            {
                Health = MaximumHealth;
                return true;
            }
            return false;
        }

        [SylaTo.Scripting.TinyMethod(SylaTo.Scripting.CodingContext.Execution)]
        public void Revive()
        {
            ReviveCore();
            OnRevive();
            IsDead = false;
        }

        [SylaTo.Scripting.TinyMethod(SylaTo.Scripting.CodingContext.Execution)]
        public void ShowHealthMeter()
        {
            if (Health == 0 || HealthMeterVisibility == HealthMeterVisibility.Hidden)
            {
                return;
            }
            
            if (healthMeter == null)
            {
                healthMeter = new HealthMeter(this);
            }
            healthMeter.Show(vanishCooldownDuration);
        }

        [SylaTo.Scripting.TinyMethod(SylaTo.Scripting.CodingContext.Execution)]
        public void ShowVanishEffect()
        {
            var effect = new VisualEffects.CreatureVanishEffect();
            var bb = BoundingBox.ToRectangle();
            effect.Start((RectangleF)new Rectangle(bb.Center.X - 12, bb.Bottom - 5, 24, 5));
            AddVisualEffect(effect);
            PlaySoundCue(SoundCueName.Vanish);
        }

        /// <summary>
        /// Multiplies the factors together. Example: a base of 1, a location factor of 0.8 and a
        /// terrain factor of 0.5 give 0.4. The terrain part only applies while moving, since
        /// terrainArea is null otherwise.
        /// </summary>
        public override float SpeedFactor
        {
            get 
            { 
                float result = base.SpeedFactor;

                if (Location != null)
                { 
                    result *= Location.SpeedFactor;
                }
                if (IsTerrainSensitive && terrainArea != null)
                { 
                    result *= terrainArea.MoveSpeedFactor;
                }
                return result;
            }
        }

        [SylaTo.Scripting.TinyProperty(SylaTo.Scripting.CodingContext.Any)]
        public string StandAnimationName
        {
            get { return standAnimationName; }
            set
            {
                if (value != standAnimationName)
                {
                    standAnimationName = value;
                    PlayStandAnimation();
                }
            }
        }

        /// <summary>
        /// Forcing the counter to 1 makes EndActing fire OnEndActing exactly once, whatever the
        /// nesting depth, including when no acting was in progress.
        /// </summary>
        public void TerminateActing()
        {
            actingCounter = 1;
            EndActing();
        }

        public TerrainParticleOrigin TerrainParticleOrigin { get; set; }

        /// <summary>
        /// Things with health use their HitBox for viewport checks.
        /// </summary>
        public override RectangleF ViewportBox 
        {
            get { return MaximumHealth > 0 ? HitBox : base.ViewportBox; }
        }
    }
}
