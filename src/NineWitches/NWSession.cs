/*
 * Runs one play session on top of GameSession. It registers drawing layers and script macros,
 * builds effect pools and the HUD at boot, and resolves the fixed cast of entities once they
 * exist. Each frame it then goes through input, combat bookkeeping and effect updates. Combat
 * state lives in enemyList and IsCombatInProgress: BeginCombat, AddEnemy, RemoveEnemy,
 * RemoveDeadEnemies and EndCombat keep the two in step, and Satan is called or dismissed according
 * to CombatDifficulty. OnRead and OnWrite round-trip the settings and goals as attributes of one
 * XML node, with the avatar and walk area applied later by name. A restart carries difficulty and
 * AllowHellGag across sessions in static fields, and an active-user change becomes Exit(1) in
 * OnUpdate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.Characters;
using NineWitches.Environment;
using NineWitches.Input;
using NineWitches.InventoryObjects;
using NineWitches.VisualEffects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches
{
    public sealed class NWSession : GameSession
    {
        #region Constructors
        
        /// <summary>
        /// Runs once before the first use of NWSession, so the menu binding and the six layers are
        /// shared by every session. Each layer is registered under the name of its LayerName
        /// member; for example, LayerName.Foreground is registered as "Foreground".
        /// </summary>
        static NWSession()
        {
            menuBinding = NWGame.GetInputBinding(GameInputBinding.Menu);
            LandscapeLayer = Layer.RegisterLayer(Enum.GetName(typeof(LayerName), LayerName.Landscape), true);
            BackgroundMergedLayer = Layer.RegisterLayer(Enum.GetName(typeof(LayerName), LayerName.BackgroundMerged), false);
            BackgroundThingsLayer = Layer.RegisterLayer(Enum.GetName(typeof(LayerName), LayerName.BackgroundThings), false);
            ForegroundLayer = Layer.RegisterLayer(Enum.GetName(typeof(LayerName), LayerName.Foreground), true);
            OverForegroundLayer = Layer.RegisterLayer(Enum.GetName(typeof(LayerName), LayerName.OverForeground), false);
            OverlayLayer = Layer.RegisterLayer(Enum.GetName(typeof(LayerName), LayerName.Overlay), false);
        }

        /// <summary>
        /// Registers this assembly and the entity macros with TinyScript so scripts can refer to
        /// session objects. Each macro is a lambda read when a script evaluates it, so $Avatar
        /// yields whatever Avatar is at that moment, not its value during construction.
        /// </summary>
        public NWSession()
            : base(PathInfo.System, "MITETRA")
        {
            var assembly = GetType().GetTypeInfo().Assembly;

            TinyScript.RegisterAssembly(assembly);
            TinyScript.RegisterEntityMacro("$Attacker", typeof(Character), GetAttacker);
            TinyScript.RegisterEntityMacro("$Avatar", typeof(PlayerCharacter), () => Avatar);
            // The OutcomeTarget macros use as-casts, so $Door, for example, yields null whenever
            // the current outcome target is not a Door.
            TinyScript.RegisterEntityMacro("$Connection", typeof(Connection), () => OutcomeTarget as Connection);
            TinyScript.RegisterEntityMacro("$Door", typeof(Door), () => OutcomeTarget as Door);
            TinyScript.RegisterEntityMacro("$Location", typeof(Location), () => Location);
            TinyScript.RegisterEntityMacro("$OutcomeCharacter", typeof(Character), () => OutcomeTarget as Character);
            TinyScript.RegisterEntityMacro("$OutcomeTarget", typeof(InteractiveThing), () => OutcomeTarget as InteractiveThing);
            TinyScript.RegisterEntityMacro("$Partner", typeof(PlayerCharacter), () => AvatarPartner);
            TinyScript.RegisterVerb(SupportedVerb.LookAt.ToString());
            TinyScript.RegisterVerb(SupportedVerb.Refuse.ToString());

            ScreenTransition = new FadeTransition();
            RoomCamera.FollowSpeedFactor = 0.075f;
            SoundEngine.Reset();
            // Starts the session without a pending quit, so the first update does not exit.
            quitToSplash = false;
        }

        #endregion

        #region Constants

        /// <summary>
        /// Checked in HandleMenuInput for the player given by NWGame.PlayerIndex.
        /// </summary>
        static readonly InputBinding menuBinding;
        
        #endregion

        #region Fields
        
        private readonly CharacterSwitchManager characterSwitchManager = new CharacterSwitchManager();
        /// <summary>
        /// Things currently fighting the player. AddEnemy is the only method that adds to it, and
        /// removals go through RemoveEnemy. Order matters because GetAttacker returns the first
        /// living in-room Character in it.
        /// </summary>
        private readonly List<DamageableThing> enemyList = new List<DamageableThing>();
        /// <summary>
        /// Kept in insertion order; AddGoal refuses a second goal with the same Id, while OnRead
        /// appends deserialized goals as they were saved.
        /// </summary>
        private readonly List<Goal> goals = new List<Goal>();
        private readonly PauseMenuScene pauseMenu = new PauseMenuScene();

        /// <summary>
        /// Held from OnRead until OnSetFirstRoom applies it to the first Location.
        /// </summary>
        private string activeWalkAreaName;
        /// <summary>
        /// Name read from the save; OnBootCompleted turns it into an entity once all entities
        /// exist.
        /// </summary>
        private string avatarName;
        /// <summary>
        /// Cleared at the start of every outcome in OnOutcome, so a suppression lasts only until
        /// the next outcome begins.
        /// </summary>
        private bool suppressSpeechBubble;
        private int teamUpLevel;
        /// <summary>
        /// Static so that it survives from OnRestart into the next boot, where OnBootCompleted
        /// copies it back while IsRestarting is true.
        /// </summary>
        private static bool transientAllowHellGag;
        private static CombatDifficulty transientCombatDifficulty;
        /// <summary>
        /// Set by ActiveUserChangedEventHandler and acted on at the end of OnUpdate, so the exit
        /// happens inside the frame update rather than inside the event handler.
        /// </summary>
        private bool quitToSplash;

        private CurseState curseState;
        private GameplayOptions gameplayOptions;

        #endregion

        #region Private Methods

        private void ActiveUserChangedEventHandler(object sender, EventArgs e)
        {
            quitToSplash = true;
        }

        /// <summary>
        /// Puts Satan into the current room beside the Professor when the Professor is present and
        /// in Group team mode, otherwise beside Akiro, and then starts its combat. The 20-unit
        /// offset goes against the facing: a character at x 300 facing left puts Satan at 320,
        /// facing right at 280, and Satan is then turned toward that character.
        /// </summary>
        private void CallSatan()
        {
            PlayerCharacter character;

            if (Professor.IsInRoom && Professor.TeamMode == TeamMode.Group)
                character = Professor;
            else
                character = Akiro;

            Room.Inventory.Add(Satan);
            Satan.Position = character.Position;

            if (character.IsFacingLeft)
                Satan.PositionX += 20;
            else
                Satan.PositionX -= 20;

            Satan.FaceTo(character);
            Satan.Appear();
            Satan.BeginCombat();
        }

        /// <summary>
        /// The pause menu is allowed only while the Menu option flag is set and the game is not
        /// over; otherwise HandleMenuInput shows the prohibition icon.
        /// </summary>
        private bool CanShowMenu => GameplayOptions.HasFlag(GameplayOptions.Menu) && !IsGameOver;

        /// <summary>
        /// Does nothing when Satan is not in the room, so EndCombat and OnUpdate can call it
        /// without checking first.
        /// </summary>
        private void DismissSatan()
        {
            if (Satan.IsInRoom)
            {
                Satan.EndCombat();
                Satan.Disappear();
                UnparentThingOnExitRoom(Satan);
            }
        }

        /// <summary>
        /// True when the flag differs between the two values, in either direction. With old =
        /// Pillarbox|Menu and new = Menu, it returns true for Pillarbox and false for Menu.
        /// </summary>
        private static bool GameplayOptionsFlagChanged(GameplayOptions flag, GameplayOptions oldValue, GameplayOptions newValue)
        {
            return oldValue.HasFlag(flag) && !newValue.HasFlag(flag) || !oldValue.HasFlag(flag) && newValue.HasFlag(flag);
        }

        /// <summary>
        /// Backs the $Attacker macro. It first returns the killer of any dead avatar, if that
        /// killer is alive and in the room. Failing that, it returns the first living in-room
        /// Character in enemyList, else null. Enemies that are not Characters are never returned.
        /// </summary>
        private Character GetAttacker()
        {
            foreach (var avatar in Avatars)
            {
                if (avatar.IsDead && avatar.KilledBy != null)
                {
                    if (avatar.KilledBy.IsAlive && avatar.KilledBy.IsInRoom)
                        return avatar.KilledBy;
                }
            }

            foreach (var enemy in enemyList.OfType<Character>())
            {
                if (!enemy.IsDead && enemy.IsInRoom)
                    return enemy;
            }

            return null;
        }

        /// <summary>
        /// Walks backward because RemoveEnemy deletes from enemyList; walking forward would skip
        /// the element after each removal. Outside combat, dead enemies stay listed.
        /// </summary>
        private void RemoveDeadEnemies()
        {
            if (IsCombatInProgress)
            {
                for (int index = enemyList.Count - 1; index >= 0; index--)
                {
                    if (enemyList[index].IsDead)
                        RemoveEnemy(enemyList[index]);
                }
            }
        }

        #endregion
        
        #region GameSession Overrides

        /// <summary>
        /// Saving is refused while a character is being suggested, during combat, or while the
        /// avatar's interactive target triggers its outcome automatically. A null avatar or a null
        /// target does not block saving.
        /// </summary>
        protected override bool CanSaveCore => SuggestedCharacter == null && !IsCombatInProgress && (Avatar?.InteractiveTarget == null || !Avatar.InteractiveTarget.AutoTriggerOutcome);

        /// <summary>
        /// Stops the avatar so it does not keep walking during a scripted wait. It shows the
        /// pillarbox only when the room is a Location and the game is not over; OnAwaitCompleted
        /// hides it again.
        /// </summary>
        protected override void OnAwait()
        {
            if (Avatar != null)
            {
                if (Avatar.IsMoving)
                    Avatar.StopMoving();
            }

            if (Location != null && !IsGameOver)
                HUD.Pillarbox.Show();
        }

        protected override void OnAwaitCompleted()
        {
            HUD.Pillarbox.Hide();
        }

        /// <summary>
        /// Refocuses the camera only when the scene left behind was a background scene.
        /// </summary>
        protected override void OnActivate()
        {
            var previousScene = TinyGame.Instance.PreviousScene;

            if (previousScene != null && previousScene.IsBackground)
                RoomCamera.FocusTarget();
        }

        /// <summary>
        /// Creates the effect pools, frame, HUD and environment that the rest of the class reads
        /// without null checks.
        /// </summary>
        protected override void OnBoot()
        {
            NWGame.StopMenuSounds();

            AstralParticleEmitters = new GameObjectPool<AstralParticleEmitter>();
            BloodSplashes = new GameObjectPool<BloodSplashEffect>();
            BloodStains = new GameObjectPool<BloodStainEffect>();
            HitImpacts = new GameObjectPool<HitImpactEffect>();
            HitPoints = new GameObjectPool<HitPointEffect>();
            Explosions = new GameObjectPool<ExplosionEffect>();
            BulletShells = new GameObjectPool<BulletShellEffect>();
            PerceptionTargetParticles = new GameObjectPool<PerceptionTargetEffect>();
            Projectiles = new ProjectilePool();
            TerrainParticles = new GameObjectPool<TerrainParticleEffect>();

            Frame = new Environment.UIFrame();
            HUD = new UI.HUD();
            this.Environment = new Environment.LocationEnvironment();
        }

        /// <summary>
        /// Resolves the fixed cast after all entities are loaded. Avatars is a read-only snapshot
        /// of the PlayerCharacter entities in AllEntities order, and SelectNextAvatar and
        /// SelectPreviousAvatar cycle through it. Soul is fetched with GetEntity rather than
        /// AssertEntity.
        /// </summary>
        protected override void OnBootCompleted()
        {
            var list = new List<PlayerCharacter>(AllEntities.OfType<PlayerCharacter>());
            Avatars = new ReadOnlyCollection<PlayerCharacter>(list);

            Akiro = AssertEntity<Akiro>("Akiro");
            Professor = AssertEntity<Professor>("Professor");
            ReliquaryKey = AssertEntity<InventoryObject>("ReliquaryKey");
            Coin = AssertEntity<InventoryObject>("Coin");
            Journal = AssertEntity<InventoryObject>("Journal");
            Map = AssertEntity<NineWitches.Locations.Map>("Map");
            Passports = AssertEntity<Passports>("Passports");
            Reliquary = AssertEntity<Reliquary>("Reliquary");
            Satan = AssertEntity<Satan>("Satan");
            Soul = GetEntity<ProfessorSoul>("ProfessorSoul");

            // The saved avatar name is applied only now, because it needs the entity to exist; a
            // missing or blank name leaves no avatar selected.
            if (!string.IsNullOrWhiteSpace(avatarName))
                SelectAvatar(GetEntity<PlayerCharacter>(avatarName));

            Environment.Prepare();

            // Restores the astral view for a game saved while the avatar was on the astral plane.
            if (Avatar != null && Avatar.Plane == Plane.Astral)
                AstralPlane.Enter(true);

            HUD.Invalidate();

            AnimationData.Load(Akiro);

            NWGame.ActiveUserChanged += ActiveUserChangedEventHandler;

            // Values captured in OnRestart override whatever OnRead loaded. The flag is then
            // cleared so that a later ordinary boot does not reuse them.
            if (IsRestarting)
            {
                CombatDifficulty = transientCombatDifficulty;
                AllowHellGag = transientAllowHellGag;
            }

            IsRestarting = false;
        }

        /// <summary>
        /// Stops the avatar only when the scene now current is a background scene that is not a
        /// menu.
        /// </summary>
        protected override void OnDeactivate()
        {
            var currentScene = TinyGame.Instance.CurrentScene;

            if (currentScene != null)
            {
                if (currentScene.IsBackground && !currentScene.IsMenu)
                    Avatar?.StopMoving();
            }
        }

        /// <summary>
        /// Removes the subscription made in OnBootCompleted; otherwise the event would keep
        /// referencing this session and could still set its quitToSplash flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                NWGame.ActiveUserChanged -= ActiveUserChangedEventHandler;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the transition with point sampling, then draws the overlay texts in their own
        /// batch with linear sampling, so the texts land on top of the transition. The second batch
        /// is skipped when there are no overlay texts.
        /// </summary>
        protected override void OnDrawScreenTransition(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            ScreenTransition.Draw(gameTime);
            SpriteBatchHelper.End();

            if (NWGame.Session.OverlayTexts.Count > 0)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
                NWGame.Session.OverlayTexts.Draw(gameTime);
                SpriteBatchHelper.End();
            }
        }

        /// <summary>
        /// Returns every live blood, explosion, hit and projectile effect to its pool so none of
        /// them carries into the next room.
        /// </summary>
        protected override void OnEnterRoom(Room room)
        {
            BloodSplashes.ReleaseAll();
            BloodStains.ReleaseAll();
            Explosions.ReleaseAll();
            HitImpacts.ReleaseAll();
            HitPoints.ReleaseAll();
            Projectiles.ReleaseAll();
        }

        /// <summary>
        /// The camera follows the avatar in the new room. A forced garbage collection runs only
        /// when no screen transition is running.
        /// </summary>
        protected override void OnEnterRoomCompleted(Room room)
        {
            if (Avatar != null)
                RoomCamera.Target = Avatar;

            if (!ScreenTransition.IsRunning)
                GC.Collect();
        }

        /// <summary>
        /// Exit codes pass straight to NWGame.ReturnToMainMenu; OnUpdate calls Exit(1) after an
        /// active-user change.
        /// </summary>
        protected override void OnExit(int exitCode)
        {
            NWGame.ReturnToMainMenu(exitCode);
        }

        /// <summary>
        /// Clears per-room UI state before leaving: the prompt target, any suggestion (ended
        /// without the lost feedback), the message and the pickup message.
        /// </summary>
        protected override void OnExitRoom(Room currentRoom, Room nextRoom)
        {
            HUD.Prompt.Target = null;
            EndSuggestion(false);
            HUD.Message.Hide(true);
            HUD.HidePickupMessage(true);
        }

        /// <summary>
        /// EndCombat also dismisses Satan and clears the enemy list, and it does nothing when no
        /// combat is running.
        /// </summary>
        protected override void OnGameOver()
        {
            EndCombat();
        }

        /// <summary>
        /// Input goes to the first handler that takes it. The menu binding comes first. Character
        /// switching comes next, but only when not awaiting and with the SwitchCharacter option
        /// set. The avatar's own input handler is last.
        /// </summary>
        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            if (HandleMenuInput())
                return InputHandleResult.Handled;

            if (!IsAwaiting && GameplayOptions.HasFlag(GameplayOptions.SwitchCharacter))
            {
                if (characterSwitchManager.Test(gameTime))
                    return InputHandleResult.Handled;
            }
            
            if (Avatar != null)
                return Avatar.InputHandler.HandleInput(gameTime);

            return InputHandleResult.Unhandled;
        }

        protected override void OnOutcome(Thing target)
        {
            suppressSpeechBubble = false;
        }

        /// <summary>
        /// Each completed outcome resets TeamUpLevel to zero and redraws the HUD.
        /// </summary>
        protected override void OnOutcomeCompleted(Thing target)
        {
            TeamUpLevel = 0;
            HUD.Invalidate();
        }

        /// <summary>
        /// Restores settings from the attributes OnWrite produced. GameplayOptions and
        /// WindIntensity are read without a null check, so their attributes must be present. Each
        /// other attribute is optional and leaves the current value when missing. The avatar and
        /// walk area are only stored by name here.
        /// </summary>
        protected override void OnRead(XmlNode sessionNode)
        {
            avatarName = sessionNode.Attributes[AvatarAttribute]?.Value;
            // Stored as the integer value of the flags, matching OnWrite.
            GameplayOptions = (GameplayOptions)XmlConvert.ToInt32(sessionNode.Attributes[GameplayOptionsAttribute].Value);
            activeWalkAreaName = sessionNode.Attributes[ActiveWalkAreaNameAttribute]?.Value;

            string value = sessionNode.Attributes[IsAstralPlaneVisible]?.Value;

            if (value != null && XmlConvert.ToBoolean(value))
                AstralPlane.Enter(true);

            value = sessionNode.Attributes[ScreenBrightnessAttribute]?.Value;

            if (value != null)
                Environment.ScreenEffects.Brightness = XmlConvert.ToSingle(value);

            // The colour reduction is copied channel by channel only when the text parses;
            // otherwise the current reduction stays.
            if (GameHelper.TryParseColorAdjustmentRatio(sessionNode.Attributes[ScreenColorReductionAttribute]?.Value, out var colorReduction))
            {
                Environment.ScreenEffects.ColorReduction.R = colorReduction.R;
                Environment.ScreenEffects.ColorReduction.G = colorReduction.G;
                Environment.ScreenEffects.ColorReduction.B = colorReduction.B;
                Environment.ScreenEffects.ColorReduction.A = colorReduction.A;
            }

            value = sessionNode.Attributes[PillarboxDurationAttribute]?.Value;

            if (value != null)
                PillarboxDuration = XmlConvert.ToInt32(value);

            value = sessionNode.Attributes[CombatDifficultyAttribute]?.Value;

            // Enum.Parse takes the member name that OnWrite wrote with ToString, so an unknown
            // name throws.
            if (value != null)
                CombatDifficulty = (CombatDifficulty)Enum.Parse(typeof(CombatDifficulty), value);

            value = sessionNode.Attributes[CurseStateAttribute]?.Value;

            if (value != null)
                CurseState = (CurseState)Enum.Parse(typeof(CurseState), value);

            Environment.WindIntensity = (WindIntensity)Enum.Parse(typeof(WindIntensity), sessionNode.Attributes[WindIntensityAttribute].Value);
            value = sessionNode.Attributes[GoalsAttribute]?.Value;

            // OnWrite joins goals with ';'. For "A;B", Deserialize runs on "A" and then "B", and
            // any item for which it returns null is dropped. The empty attribute written when
            // there are no goals is skipped.
            if (value != null && value.Length > 0)
            {
                var items = value.Split(ItemDelimiter);

                foreach (var item in items)
                {
                    var goal = Goal.Deserialize(item);
                    
                    if (goal != null)
                        goals.Add(goal);
                }
            }
        }

        /// <summary>
        /// Copies difficulty and AllowHellGag into static fields and sets IsRestarting before
        /// NWGame.RestartSession reloads SaveFileName. OnBootCompleted then restores both over the
        /// loaded values.
        /// </summary>
        protected override void OnRestart(int restartCode)
        {
            IsRestarting = true;
            transientCombatDifficulty = CombatDifficulty;
            transientAllowHellGag = AllowHellGag;
            NWGame.RestartSession(SaveFileName);
        }

        protected override void OnRun()
        {
            base.OnRun();
            ScreenTransition.Start(TransitionMode.In, 0);
            ScreenTransition.Start(TransitionMode.Out, 500);
        }

        /// <summary>
        /// Refreshes the auto-save slot after every save, whether or not autoSave is set.
        /// </summary>
        protected override void OnSaveCompleted(bool autoSave)
        {
            SaveSlotsScene.ReloadAutoSaveSlot();
        }

        /// <summary>
        /// The saved walk area name is applied only after the base has set the first room, since
        /// SetWalkArea is called on Location.
        /// </summary>
        protected override void OnSetFirstRoom(Room room)
        {
            base.OnSetFirstRoom(room);

            if (activeWalkAreaName != null)
                Location.SetWalkArea(activeWalkAreaName);
        }

        /// <summary>
        /// Per-frame order: base update, the pending journal notice, HUD, dead-enemy cleanup, Satan
        /// reconciliation, effect pools and overlay texts, the astral plane, the suggestion range
        /// check, and finally the quit check.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // If base.OnUpdate leaves the session disposed, the method stops here, because
            // everything after this touches the HUD and the pools.
            if (IsDisposed)
                return;

            // The notice waits until no pickup message is showing and no script is awaiting, then
            // shows once and clears the flag.
            if (PendingJournalUpdatedNotification)
            {
                if (!HUD.IsPickupMessageVisible && !IsAwaiting)
                {
                    PendingJournalUpdatedNotification = false;
                    NWGame.Session.HUD.Message.Show("Messages.NotebookUpdated", 2000, NWGame.UIAtlas.JournalUpdatedIcon, new Vector2(0.8f));
                }
            }
            
            HUD.Update(gameTime);

            RemoveDeadEnemies();

            // CombatDifficulty can change during combat, so every frame brings Satan in line with
            // it. Challenging removes Satan, Easy calls Satan, and any other difficulty leaves
            // Satan as is.
            if (IsCombatInProgress)
            {
                if (Satan.IsInRoom && CombatDifficulty == CombatDifficulty.Challenging)
                {
                    DismissSatan();
                    Satan.Unparent();
                }
                else if (!Satan.IsInRoom && CombatDifficulty == CombatDifficulty.Easy)
                {
                    CallSatan();
                }
            }

            BloodStains.Update(gameTime);
            HitImpacts.Update(gameTime);
            HitPoints.Update(gameTime);
            Explosions.Update(gameTime);
            OverlayTexts.Update(gameTime);

            if (AstralPlane.IsVisible)
                AstralPlane.Update(gameTime);

            // A suggestion ends as lost once the suggested character is more than 190 units from
            // the avatar: 191 ends it, 190 does not. The check is skipped while awaiting.
            if (Avatar != null && SuggestedCharacter != null && !NWGame.Session.IsAwaiting)
            {
                if (SuggestedCharacter.DistanceTo(Avatar) > 190)
                    EndSuggestion(true);
            }

            // Runs last so the rest of the frame finishes before Exit(1) reaches OnExit.
            if (quitToSplash)
                Exit(1);
        }

        /// <summary>
        /// Writes the attributes that OnRead reads. Enums are written as member names,
        /// GameplayOptions as an int, and goals as one ';'-joined string, which is empty when there
        /// are no goals.
        /// </summary>
        protected override void OnWrite(XmlWriter output)
        {
            if (Avatar != null)
                output.WriteAttributeString(AvatarAttribute, Avatar.Name);

            if (Location.WalkArea?.Name != null)
                output.WriteAttributeString(ActiveWalkAreaNameAttribute, Location.WalkArea.Name);

            output.WriteAttributeString(ScreenBrightnessAttribute, XmlConvert.ToString(Environment.ScreenEffects.Brightness));
            output.WriteAttributeString(CombatDifficultyAttribute, CombatDifficulty.ToString());
            output.WriteAttributeString(ScreenColorReductionAttribute, Environment.ScreenEffects.ColorReduction.ToString());
            output.WriteAttributeString(GameplayOptionsAttribute, XmlConvert.ToString((int)GameplayOptions));
            output.WriteAttributeString(CurseStateAttribute, CurseState.ToString());
            // Saved as true in every state except Inactive and Exiting, so a plane that is still
            // leaving is saved as not visible.
            output.WriteAttributeString(IsAstralPlaneVisible, XmlConvert.ToString(AstralPlane.State != AstralPlaneState.Inactive && AstralPlane.State != AstralPlaneState.Exiting));
            output.WriteAttributeString(PillarboxDurationAttribute, XmlConvert.ToString(PillarboxDuration));
            output.WriteAttributeString(WindIntensityAttribute, Environment.WindIntensity.ToString());

            var serializedItems = new string[goals.Count];

            for (int n = 0; n < goals.Count; n++)
                serializedItems[n] = Goal.Serialize(goals[n]);

            output.WriteAttributeString(GoalsAttribute, string.Join(ItemDelimiter.ToString(CultureInfo.InvariantCulture), serializedItems));
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns true only when the pause menu was pushed. A press while the menu is not allowed
        /// shows the prohibition icon and still returns false, so OnHandleInput goes on to its
        /// other handlers.
        /// </summary>
        internal bool HandleMenuInput()
        {
            if (menuBinding.IsPressed(NWGame.PlayerIndex))
            {
                if (CanShowMenu)
                {
                    pauseMenu.PushScene();
                    return true;
                }

                NWGame.Instance.ShowProhibitionIcon();
            }

            return false;
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// The six layers are set only in the static constructor.
        /// </summary>
        internal static Layer BackgroundMergedLayer { get; private set; }
        internal static Layer BackgroundThingsLayer { get; private set; }
        internal static Layer ForegroundLayer { get; private set; }
        internal static Layer LandscapeLayer { get; private set; }
        internal static Layer OverForegroundLayer { get; private set; }
        internal static Layer OverlayLayer { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rejects null, player characters, things without a positive maximum health, and things
        /// already listed, returning false for each. A new enemy is revived before it is listed and
        /// then begins combat. Nothing here requires IsCombatInProgress to be set.
        /// </summary>
        public bool AddEnemy(DamageableThing enemy)
        {
            if (enemy == null || enemy is PlayerCharacter || enemy.MaximumHealth <= 0)
                return false;

            if (!enemyList.Contains(enemy))
            {
                enemy.Revive();
                enemyList.Add(enemy);
                enemy.BeginCombat();
                return true;
            }

            return false;
        }

        /// <summary>
        /// On a duplicate Id, returns null and leaves the journal alone; otherwise it appends the
        /// goal and sets the journal shaking.
        /// </summary>
        public Goal AddGoal(GoalId goalId, int steps, bool isSubGoal)
        {
            // Only one goal per ID!
            if (GetGoal(goalId) != null)
                return null;

            var goal = new Goal(goalId, steps, isSubGoal);
            goals.Add(goal);
            Journal.IsShaking = true;
            return goal;
        }

        /// <summary>
        /// Hands control to the soul and puts the Professor into a trance; returns false when the
        /// soul is already the avatar. IsAppearingFromBody is set before SelectAvatar runs.
        /// </summary>
        public bool BeginAstralProjection()
        {
            if (Soul.IsCurrentAvatar)
                return false;

            Soul.IsAppearingFromBody = true;
            SelectAvatar(Soul);
            Professor.IsInTrance = true;
            return true;
        }

        /// <summary>
        /// A second call during combat is ignored. Every avatar in the room is healed, armed and
        /// shows its health meter. On Easy, Satan is called. The current avatar then equips its
        /// weapon, and IsCombatInProgress is set only after all of this.
        /// </summary>
        public void BeginCombat()
        {
            if (IsCombatInProgress)
                return;

            foreach (var character in Avatars)
            {
                if (character.IsInRoom)
                {
                    character.Reheal();
                    character.EquipDefaultWeapon();
                    character.ShowHealthMeter();
                }
            }

            if (CombatDifficulty == CombatDifficulty.Easy)
                CallSatan();

            Avatar?.EquipWeapon();

            IsCombatInProgress = true;

            HUD.AvatarMenu.Invalidate();
        }

        /// <summary>
        /// The Suggestion option is checked first, so with it off the method returns false even for
        /// null arguments. With it on, null or blank-named characters throw. Suggesting oneself, a
        /// non-suggestible character, or the one already suggested returns false.
        /// </summary>
        public bool BeginSuggestion(Character suggestionEmitter, Character suggestedCharacter)
        {
            if (!NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.Suggestion))
                return false;

            if (suggestionEmitter == null)
                throw new ArgumentNullException(nameof(suggestionEmitter));

            if (string.IsNullOrWhiteSpace(suggestionEmitter.Name))
                throw new InvalidOperationException();

            if (suggestedCharacter == null)
                throw new ArgumentNullException(nameof(suggestedCharacter));

            if (string.IsNullOrWhiteSpace(suggestedCharacter.Name))
                throw new InvalidOperationException();

            if (suggestionEmitter == suggestedCharacter)
                return false;

            if (!suggestedCharacter.IsSuggestible || SuggestedCharacter == suggestedCharacter)
                return false;

            SuggestionEmitter = suggestionEmitter;
            SuggestedCharacter = suggestedCharacter;
            return true;
        }

        /// <summary>
        /// Hands control back to the Professor, ends the trance and exits the astral plane; returns
        /// false when the soul is not the avatar.
        /// </summary>
        public bool EndAstralProjection()
        {
            if (!Soul.IsCurrentAvatar)
                return false;

            SelectAvatar(NWGame.Session.Professor);
            Professor.IsInTrance = false;
            AstralPlane.Exit();
            return true;
        }

        /// <summary>
        /// IsCombatInProgress is cleared first so that RemoveEnemy, which runs
        /// OnEnemiesClearedEvent only during combat, does not fire it while the list is emptied.
        /// Enemies are removed from the front until EnemyCount reaches zero. Every avatar then
        /// drops its health meter and weapons, and every PickableWeapon entity is unparented.
        /// </summary>
        public void EndCombat()
        {
            if (!IsCombatInProgress)
                return;

            IsCombatInProgress = false;
            DismissSatan();
            
            while (EnemyCount > 0)
                RemoveEnemy(enemyList[0]);

            foreach (var character in Avatars)
            {
                character.HideHealthMeter();
                character.RemoveWeaponsFromInventory();
            }

            foreach (var weapon in AllEntities.OfType<PickableWeapon>())
            {
                weapon.Unparent();
            }
        }

        /// <summary>
        /// Returns false when no character is being suggested. When lost is true, it also vibrates
        /// the controller, plays the lost sound and shows the lost message.
        /// </summary>
        public bool EndSuggestion(bool lost)
        {
            if (SuggestedCharacter == null)
                return false;

            SuggestionEmitter = null;
            SuggestedCharacter = null;
            HUD.ControlHelp.Hide();

            if (lost)
            {
                InputEngine.Vibrate(NWGame.PlayerIndex, 250, 0.2f, 0.2f);
                SoundHelper.Play(SoundCueName.MindConnectionLost);
                HUD.Message.Show("Messages.MindConnectionLost", 5000);
            }

            return true;
        }

        /// <summary>
        /// Fades out the dark moon.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void FadeOutDarkMoon()
        {
            Environment.Sky.FadeOutDarkMoon();
        }

        /// <summary>
        /// Returns a copy, so callers can remove enemies while iterating over it.
        /// </summary>
        public DamageableThing[] GetEnemies()
        {
            return enemyList.ToArray();
        }

        public Goal GetGoal(GoalId goalId)
        {
            foreach (var goal in goals)
            {
                if (goal.Id == goalId)
                    return goal;
            }

            return null;
        }

        /// <summary>
        /// Returns a copy; changes to the array do not reach the session's goals.
        /// </summary>
        public Goal[] GetGoals()
        {
            return goals.ToArray();
        }

        /// <summary>
        /// Throws on null even outside combat. Outside combat nothing counts as hostile, even if
        /// enemyList still holds it.
        /// </summary>
        public bool IsHostile(DamageableThing thing)
        {
            if (thing == null)
                throw new ArgumentNullException(nameof(thing));

            if (!IsCombatInProgress)
                return false;

            return enemyList.Contains(thing);
        }

        /// <summary>
        /// Shows the journal.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public bool ShowJournal()
        {
            // Returns false when the journal has no parent. Otherwise it returns true whether or
            // not a LookAt outcome script exists for the journal, and starts that script only if
            // one is found.
            if (Journal.Parent == null)
                return false;

            var script = ScriptLibrary.GetOutcome(Journal.Name, null, SupportedVerb.LookAt.ToString());

            if (script != null)
                BeginOutcome(script, Journal);

            return true;
        }

        [TinyProperty(CodingContext.Any)]
        public bool SkipHellGag { get; set; }

        /// <summary>
        /// Besides setting the flag, closes a speech bubble that is currently the top scene.
        /// </summary>
        public void SuppressSpeechBubble()
        {
            suppressSpeechBubble = true;

            if (TinyGame.Instance.CurrentScene is NineWitches.UI.UISpeechBubble)
                TinyGame.Instance.CurrentScene.PopScene();
        }

        #endregion

        #region Public Properties
        
        [TinyProperty(CodingContext.Any)]
        public bool AllowHellGag { get; set; } = true;

        /// <summary>
        /// Interactions are blocked while the pillarbox animates and while a script is awaiting.
        /// </summary>
        public bool AllowInteractions => !HUD.Pillarbox.IsAnimationRunning && !IsAwaiting;

        public GameObjectPool<AstralParticleEmitter> AstralParticleEmitters { get; private set; }
        public AstralPlane AstralPlane { get; } = new AstralPlane();
        public Akiro Akiro { get; private set; }
        public PlayerCharacter Avatar { get; private set; }
        public ReadOnlyCollection<PlayerCharacter> Avatars { get; private set; }
        public GameObjectPool<BloodSplashEffect> BloodSplashes { get; private set; }
        public GameObjectPool<BloodStainEffect> BloodStains { get; private set; }
        public GameObjectPool<BulletShellEffect> BulletShells { get; private set; }
        
        /// <summary>
        /// Specifies whether a speech bubble with help of an NPC can be displayed.
        /// This is intended to display a speech bubble only once during a game, not for every NPC (e.g. Rosa).
        /// </summary>
        public bool CanShowSpeechBubble => !suppressSpeechBubble;
        
        public InventoryObject Coin { get; private set; }

        /// <summary>
        /// Gets or sets the combat difficulty of the current session.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public CombatDifficulty CombatDifficulty { get; set; }

        [TinyProperty(CodingContext.Any)]
        public CurseState CurseState
        {
            get => curseState;
            set
            {
                // The change test runs before the stored state is replaced. Only a change away
                // from Inactive made while awaiting fades in the dark moon; other changes just
                // store the value.
                if (value != CurseState)
                {
                    bool inactive = curseState == CurseState.Inactive;
                    curseState = value;

                    if (IsAwaiting && inactive)
                        Environment.Sky.FadeInDarkMoon();
                }
            }
        }

        /// <summary>
        /// Gets the plane of the avatar.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public Plane CurrentPlane => (Avatar == null) ? AstralPlane.IsVisible ? Plane.Astral : Plane.Earth : Avatar.Plane;
        
        /// <summary>
        /// Gets the number of enemies.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public int EnemyCount => enemyList.Count;

        public Environment.LocationEnvironment Environment { get; private set; }
        public GameObjectPool<ExplosionEffect> Explosions { get; private set; }
        public Environment.UIFrame Frame { get; private set; }
        
        /// <summary>
        /// The pillarbox is synced only when the Pillarbox flag actually flips and the session is
        /// not booting: it is shown when the flag is set and hidden when cleared. Clearing
        /// Suggestion also drops the suggested character, which makes IsSuggestionInProgress false.
        /// </summary>
        public GameplayOptions GameplayOptions
        {
            get => gameplayOptions;
            set
            {
                if (value != gameplayOptions)
                {
                    var oldFlags = gameplayOptions;
                    gameplayOptions = value;

                    if (!IsBooting && GameplayOptionsFlagChanged(GameplayOptions.Pillarbox, oldFlags, value))
                    {
                        if (gameplayOptions.HasFlag(GameplayOptions.Pillarbox))
                        {
                            if (!HUD.Pillarbox.IsVisible)
                                HUD.Pillarbox.Show();
                        }
                        else
                        {
                            if (HUD.Pillarbox.IsVisible)
                                HUD.Pillarbox.Hide();
                        }
                    }

                    if (!gameplayOptions.HasFlag(GameplayOptions.Suggestion))
                        SuggestedCharacter = null;
                }
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the session contains goals.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool HasGoals => goals.Count > 0;

        public GameObjectPool<HitImpactEffect> HitImpacts { get; private set; }
        public GameObjectPool<HitPointEffect> HitPoints { get; private set; }
        public UI.HUD HUD { get; private set; }

        /// <summary>
        /// Gets a value indicating whether combat is in progress.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsCombatInProgress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the player has activated the 'group' option.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsGroupOptionActive => GameplayOptions.HasFlag(GameplayOptions.Group);

        /// <summary>
        /// Gets a value indicating whether the option menu block is empty.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsOptionBlockEmpty => HUD.OptionMenu.CurrentBlock == null || HUD.OptionMenu.CurrentBlock.IsEmpty;

        /// <summary>
        /// Gets a value indicating whether the session is restarting after death or restart.
        /// </summary>
        public static bool IsRestarting { get; private set; } = false;

        /// <summary>
        /// Specifies whether a suggestion is in progress.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsSuggestionInProgress => SuggestedCharacter != null && SuggestionEmitter != null;

        public InventoryObject Journal { get; private set; }

        /// <summary>
        /// Gets the leader of the player's team.
        /// </summary>
        public PlayerCharacter Leader
        {
            // Returns the avatar only when the Group option is set and the avatar is not in
            // Separate team mode, is not a soul and is in the room; otherwise null.
            get
            {
                if (!(GameplayOptions.HasFlag(GameplayOptions.Group) && Avatar != null))
                    return null;

                if (Avatar.TeamMode == TeamMode.Separate || Avatar.IsSoul || !Avatar.IsInRoom)
                    return null;

                return NWGame.Session.Avatar;
            }
        }

        /// <summary>
        /// Null whenever the current room is not a Location.
        /// </summary>
        public Location Location => Room as Location;

        /// <summary>
        /// The other one of Akiro and the Professor, when that one is in the room. Null when the
        /// avatar is anyone else, such as the soul.
        /// </summary>
        public PlayerCharacter AvatarPartner
        {
            get
            {
                if (Avatar == Akiro && Professor.IsInRoom)
                    return Professor;

                if (Avatar == Professor && Akiro.IsInRoom)
                    return Akiro;

                return null;
            }
        }

        public NineWitches.Locations.Map Map { get; private set; }

        /// <summary>
        /// Gets or sets an event to be executed when all enemies are cleared.
        /// If 'OnEnemiesCleared' is set more than once, the last script will override the previous one.
        /// </summary>
        [TinyProperty(CodingContext.Execution)]
        public SylaTo.Scripting.Script OnEnemiesClearedEvent { get; set; }

        /// <summary>
        /// Gets the cursor hit count of an option block.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public int OptionBlockHitCount => HUD.OptionMenu.IsSceneActive ? HUD.OptionMenu.CurrentBlock == null ? 0 : HUD.OptionMenu.CurrentBlock.HitCount : 0;

        /// <summary>
        /// Gets the ID of the last selected option.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public int OptionId => HUD.OptionMenu.IsPushed ? HUD.OptionMenu.SelectedOption.Id : 0;

        /// <summary>
        /// Updated in OnUpdate and drawn over the screen transition in OnDrawScreenTransition.
        /// </summary>
        public OverlayTextManager OverlayTexts { get; } = new OverlayTextManager();

        public Passports Passports { get; private set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether a notification 'Notebook Updated' should be shown.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool PendingJournalUpdatedNotification { get; set; }

        public GameObjectPool<PerceptionTargetEffect> PerceptionTargetParticles { get; private set; }

        [TinyProperty(CodingContext.Any)]
        public int PillarboxDuration { get; set; } = 350;

        public Professor Professor { get; private set; }
        public ProjectilePool Projectiles { get; private set; }
        public Reliquary Reliquary { get; private set; }
        public InventoryObject ReliquaryKey { get; private set; }

        /// <summary>
        /// Repositions the player team.
        /// </summary>
        /// <param name="position">The position of the team leader.</param>
        /// <param name="orientation">The orientation of the team leader.</param>
        /// <returns>A value indicating whether the operation succeeded.</returns>
        public bool RelocateTeam(Vector2 position, LocationOrientation orientation)
        {
            // Puts the avatar into the current room at the given position, turns it by orientation
            // (Default lets it orientate itself) and centres the camera on it. With Group set on
            // the earth plane, every avatar then relocates too. With no avatar, nothing changes
            // and false is returned.
            if (Avatar != null)
            {
                Room.Inventory.Add(Avatar);
                Avatar.Position = position;

                if (orientation == LocationOrientation.Default)
                    Avatar.Orientate();
                else if (orientation == LocationOrientation.Left)
                    Avatar.FaceLeft();
                else
                    Avatar.FaceRight();

                RoomCamera.Position = Avatar.Position;

                if (GameplayOptions.HasFlag(GameplayOptions.Group) && Avatar.Plane == Plane.Earth)
                {
                    foreach (var character in Avatars)
                        character.Relocate();
                }
            }

            return Avatar != null;
        }

        /// <summary>
        /// Ignores null and things that are not listed. When the last enemy goes during combat,
        /// OnEnemiesClearedEvent is awaited and then cleared, so a script set once runs at most
        /// once.
        /// </summary>
        public void RemoveEnemy(DamageableThing enemy)
        {
            if (enemy == null)
                return;

            int index = enemyList.IndexOf(enemy);

            if (index != -1)
            {
                enemy.EndCombat();
                enemyList.RemoveAt(index);

                if (enemyList.Count == 0 && IsCombatInProgress && OnEnemiesClearedEvent != null)
                {
                    AwaitScript(OnEnemiesClearedEvent);
                    OnEnemiesClearedEvent = null;
                }
            }
        }

        public Satan Satan { get; private set; }

        public void SelectAvatar(PlayerCharacter avatar) => SelectAvatar(avatar, true);

        /// <summary>
        /// Does nothing when this avatar is already selected. Avatar stays null while the old
        /// avatar unselects, so code run by Unselect sees no current avatar. Input is then
        /// suspended, the new avatar is selected, and the prompt target and suggestion are cleared.
        /// Passing null leaves no avatar.
        /// </summary>
        public void SelectAvatar(PlayerCharacter avatar, bool follow)
        {
            if (avatar == Avatar)
                return;

            var currentAvatar = Avatar;
            Avatar = null;
            currentAvatar?.Unselect();
            Avatar = avatar;

            InputEngine.Suspend(100);
            Avatar?.Select(follow);
            HUD.Invalidate();
            HUD.Prompt.Target = null;
            SuggestedCharacter = null;
        }

        /// <summary>
        /// Cycles forward from the current avatar, wrapping around, and takes the first one that
        /// CanBeSelected. With three avatars and the current at index 2, it checks 0, 1, then 2.
        /// The last check is the current avatar itself; there SelectAvatar does nothing, yet true
        /// is returned. With no current avatar, the result is false.
        /// </summary>
        public bool SelectNextAvatar()
        {
            if (Avatars.Count == 0)
                return false;

            var index = Avatars.IndexOf(Avatar);

            if (index != -1)
            {
                for (int n = 0; n < Avatars.Count; n++)
                {
                    index++;

                    if (index == Avatars.Count)
                        index = 0;

                    if (Avatars[index].CanBeSelected)
                    {
                        SelectAvatar(Avatars[index]);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Mirrors SelectNextAvatar, moving backward: from index 0 of three avatars it checks 2, 1,
        /// then 0.
        /// </summary>
        public bool SelectPreviousAvatar()
        {
            if (Avatars.Count == 0)
                return false;

            var index = Avatars.IndexOf(Avatar);

            if (index != -1)
            {
                for (int n = 0; n < Avatars.Count; n++)
                {
                    index--;

                    if (index == -1)
                        index = Avatars.Count - 1;

                    if (Avatars[index].CanBeSelected)
                    {
                        SelectAvatar(Avatars[index]);
                        return true;
                    }
                }
            }

            return false;
        }

        public ProfessorSoul Soul { get; private set; }

        [TinyProperty(CodingContext.Execution)]
        public Character SuggestedCharacter { get; private set; }

        [TinyProperty(CodingContext.Execution)]
        public Character SuggestionEmitter { get; private set; }

        public GameObjectPool<TerrainParticleEffect> TerrainParticles { get; private set; }

        /// <summary>
        /// Gets the version kind of the game.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public VersionKind VersionKind => VersionKind.Full;

        /// <summary>
        /// With no frame, the base viewport is used. Otherwise it is the frame area shifted by the
        /// camera offset: an area at (40, 20) sized 560 by 360 with offset (100, 0) gives (140, 20,
        /// 560, 360).
        /// </summary>
        public override RectangleF Viewport => Frame.Size == FrameSize.None ? base.Viewport : new RectangleF(Frame.FrameArea.Left + RoomCamera.Offset.X, Frame.FrameArea.Top + RoomCamera.Offset.Y, Frame.FrameArea.Width, Frame.FrameArea.Height);

        /// <summary>
        /// Gets or sets the Team Up level, where Akiro and Professor share the same identity.
        /// </summary>
        public int TeamUpLevel
        {
            get => teamUpLevel;
            // Negative values clamp to zero: setting -2 stores 0.
            set => teamUpLevel = Math.Max(0, value);
        }

        #endregion

        /// <summary>
        /// Several names come from nameof, so renaming Avatar, CombatDifficulty, CurseState,
        /// GameplayOptions or PillarboxDuration also renames the saved attribute that OnRead looks
        /// up.
        /// </summary>
        private const string ActiveWalkAreaNameAttribute = "ActiveWalkAreaName";
        private const string AvatarAttribute = nameof(Avatar);
        private const string CombatDifficultyAttribute = nameof(CombatDifficulty);
        private const string CurseStateAttribute = nameof(CurseState);
        private const string IsAstralPlaneVisible = nameof(IsAstralPlaneVisible);
        /// <summary>
        /// A serialized goal must not contain ';', since OnRead splits the goals attribute on it.
        /// </summary>
        private const char ItemDelimiter = ';';
        private const string GameplayOptionsAttribute = nameof(GameplayOptions);
        private const string GoalsAttribute = "Goals";
        private const string PillarboxDurationAttribute = nameof(PillarboxDuration);
        private const string ScreenBrightnessAttribute = "ScreenBrightness";
        private const string ScreenColorReductionAttribute = "ScreenColorReduction";
        private const string WindIntensityAttribute = "WindIntensity";
    }
}
