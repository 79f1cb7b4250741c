/*
 * Runs a chicken's melee attack. It starts by charging, pecks when it gets in reach while moving,
 * and rests briefly in idle when a move ends without a peck. Each state is built once and reused.
 * PauseStateTransition holds the current state for a set time before the next decision.
 */
using Microsoft.Xna.Framework;
using NineWitches.Characters;
using SylaTo;
using TinyEngine;

namespace NineWitches.AI.Controllers
{
    public sealed class CreatureChickenAttackController : CombatController<CreatureChicken>
    {
        private readonly IdleState idleState;
        private readonly PeckState peckState;
        private readonly ChargeState chargeState;

        public CreatureChickenAttackController(CreatureChicken host) : base(host)
        {
            this.chargeState = new ChargeState(this);
            this.peckState = new PeckState(this);
            this.idleState = new IdleState(this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ChangeState(this.chargeState);
        }

        private sealed class IdleState : ThingControllerState<CreatureChickenAttackController>
        {
            public IdleState(CreatureChickenAttackController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                this.Host.StopMoving();
                this.Controller.Host.FaceToEnemy();
                // Holds the idle for 1000 ms. After that it always charges again.
                this.Controller.PauseStateTransition(1000);
            }

            public override IThingControllerState ShouldTransitionTo() => this.Controller.chargeState;
        }
        
        private sealed class PeckState : ThingControllerState<CreatureChickenAttackController>
        {
            private bool peckCompleted;

            public PeckState(CreatureChickenAttackController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                // Reset on every entry because the state object is reused.
                this.peckCompleted = false;
                this.Host.StopMoving();
                this.Controller.Host.FaceToEnemy();
                this.Host.Peck();
            }

            public override IThingControllerState ShouldTransitionTo()
            {
                if (this.peckCompleted)
                    return this.Controller.chargeState;

                // On the first check the peck lands on the enemy and an 800 ms pause starts. The
                // next check returns to charging, so each entry applies the peck once.
                Host.ApplyPeck(Host.Enemy);
                peckCompleted = true;                
                this.Controller.PauseStateTransition(800);
                return null;
            }
        }
        
        private sealed class ChargeState : ThingControllerState<CreatureChickenAttackController>
        {
            /// <summary>
            /// Limits each charge to one movement order per entry.
            /// </summary>
            private bool moved;

            public ChargeState(CreatureChickenAttackController controller) : base(controller)
            {
            }

            protected override void OnEnter()
            {
                base.OnEnter();
                this.moved = false;
            }

            protected override void OnExit()
            {
                base.OnExit();
                this.Host.FaceToEnemy();
            }

            protected override void OnUpdate(GameTime gameTime)
            {
                if (!this.moved && !this.Host.IsMoving)
                {
                    // When farther than 20 units it heads for a melee position. If none is
                    // available, moved stays false and the next update tries again.
                    if (this.Host.EnemyDistance > 20)
                    {
                        Vector2? target = this.Controller.GetMeleeAttackPosition();

                        if (target.HasValue)
                        {
                            this.Host.MoveWithinWalkArea(target.Value);
                            this.moved = true;
                        }
                    }
                    else
                    {
                        // When already within 20 units it moves to a random point in the walk area
                        // instead.
                        this.Host.MoveRandomlyWithinWalkArea();
                        this.moved = true;
                    }
                }
            }

            public override IThingControllerState ShouldTransitionTo()
            {
                // Reaching melee range while still moving leads to a peck. A stopped chicken goes
                // to idle.
                if (this.Host.IsMoving)
                {
                    if (Host.CanPerformMeleeAttack())
                        return this.Controller.peckState;
                }
                else return this.Controller.idleState;

                return null;
            }
        }
    }
}
