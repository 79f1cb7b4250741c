/*
 * Runs one game session: it boots new or from a save file, keeps a registry of named entities,
 * moves the player between rooms, drives scripts each frame and writes saves in the background.
 * New or Load calls Boot, which compiles the script library (registering entities) and may read a
 * save through ReadCore; Run then enters the starting room and awaits the entry point routine, and
 * it refuses to start before Boot has set canRun. OnUpdate ticks the room, camera, music timer,
 * inactivity timer and ScriptMachine, and ends an outcome or performs a pending autosave once the
 * stack of awaited scripts empties. Save serializes the session to XML through WriteCore on the
 * calling thread, then hands that stream to a Task that writes it and a screenshot; OnUpdate
 * collects the finished task. Only one instance may exist at a time, tracked by the static
 * Current.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using SylaTo.Scripting;
using TinyEngine;

namespace SylaTo
{
    /// <summary>
    /// Abstract base: subclasses react to boot, rooms, outcomes, reads, writes and saves by
    /// overriding the empty On* virtuals, while the core order of steps stays here.
    /// </summary>
    public abstract class GameSession : Scene, IDisposable
    {
        /// <summary>
        /// Element name of each entity record inside the Entities element; ReadCore finds records
        /// by this tag anywhere in the document.
        /// </summary>
        private const string EntityElement = "E";

        /// <summary>
        /// Attribute holding an entity's inventory as item names joined by ';', with transient
        /// items left out.
        /// </summary>
        private const string InventoryAttribute = "I";

        /// <summary>
        /// Milliseconds used for music fade-outs when leaving a room or when the background song
        /// changes.
        /// </summary>
        private const int MusicFadeOutDuration = 500;

        /// <summary>
        /// Attribute holding the entity's registry name, the key ReadCore uses to find the live
        /// entity.
        /// </summary>
        private const string NameAttribute = "N";

        /// <summary>
        /// Key given to XOREncryptor when saves are encrypted on write, and on read when the file
        /// does not look like plain XML.
        /// </summary>
        internal const string XORKey = "XOR_KEY_PLACEHOLDER";

        /// <summary>
        /// Counter behind NextAnonymousId; the first call returns 1.
        /// </summary>
        private long anonymousId;

        /// <summary>
        /// Milliseconds left before EndOutcome may request an autosave; OnUpdate counts it down
        /// while the scene is active and ResetAutoSaveCooldown refills it from AutoSaveInterval.
        /// </summary>
        private int autoSaveCooldown;

        /// <summary>
        /// Static, so the interval is shared by every session; the default of 0 disables autosave,
        /// because EndOutcome and the countdown in OnUpdate both require a positive value.
        /// </summary>
        private static int autoSaveInterval;

        /// <summary>
        /// Script to await right after the next Save; its name is written into that save as
        /// EntryPoint so loading it resumes the same routine.
        /// </summary>
        private Script autoSaveEntryPoint;

        /// <summary>
        /// Set only at the very end of Boot; Run throws while it is false.
        /// </summary>
        private bool canRun;

        /// <summary>
        /// Milliseconds of play since the last ResetInactivityTimer, counted only while nothing is
        /// awaited.
        /// </summary>
        private long inactiveInterval;

        /// <summary>
        /// Script of the outcome in progress; set by BeginOutcome and cleared by EndOutcome.
        /// </summary>
        private Script outcomeScript;

        /// <summary>
        /// Data and options of the save that saveTask is writing; OnUpdate disposes it once the
        /// task has finished.
        /// </summary>
        private SaveTaskInfo saveTaskInfo;

        /// <summary>
        /// Background write of the last save, or null when none is outstanding; while it is not
        /// null CanSave is false, so only one save runs at a time.
        /// </summary>
        private Task saveTask;

        /// <summary>
        /// Song and play position read from a save; Run resumes that song.
        /// </summary>
        private SongStateInfo songStateInfo;

        /// <summary>
        /// Room named in a loaded save, which Run enters; stays null for a new session.
        /// </summary>
        private Room startingRoom;

        /// <summary>
        /// Declared achievements; each one's position in this list is the index it was created
        /// with.
        /// </summary>
        private readonly List<AdventureAchievement> achievements = new List<AdventureAchievement>();

        /// <summary>
        /// Backing field of AllowSaving; saving is allowed until a script or a loaded save turns it
        /// off.
        /// </summary>
        private bool allowSaving = true;

        private string backgroundSongName = string.Empty;

        /// <summary>
        /// Delays the start of the background song by one second; see UpdateBackgroundSong.
        /// </summary>
        private readonly TinyTimer backgroundSongTimer = new TinyTimer();

        /// <summary>
        /// Name lookup for entities; RegisterEntity fills it together with entityList, and
        /// Dictionary.Add throws on a duplicate name.
        /// </summary>
        private readonly Dictionary<string, Entity> entities = new Dictionary<string, Entity>();

        /// <summary>
        /// The same entities in registration order, used where order matters, such as
        /// GetFirstEntity and EntityCount.
        /// </summary>
        private readonly List<Entity> entityList = new List<Entity>();

        /// <summary>
        /// Routines bound to the current room; ExitRoom stops those that are not being awaited and
        /// then clears the list.
        /// </summary>
        private readonly List<Script> roomLocalRoutines = new List<Script>();

        /// <summary>
        /// Reused buffer for the JPEG screenshot of each save; it is filled from the save task's
        /// thread.
        /// </summary>
        private readonly MemoryStream screenshot = new MemoryStream();

        /// <summary>
        /// Scripts the session is waiting on, most recent on top; while any is here IsAwaiting is
        /// true, CanSave is false and the inactivity timer stops counting.
        /// </summary>
        private readonly Stack<Script> synchronicScripts = new Stack<Script>();

        /// <summary>
        /// Things to unparent when the player next leaves a room; persisted in saves under
        /// UnparentList.
        /// </summary>
        private readonly List<Thing> unparentList = new List<Thing>();

        /// <summary>
        /// Session-wide switch; the background song starts on its own only if this and the current
        /// room's own flag are both true.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool AutoPlayBackgroundSong { get; set; } = true;

        public ContentLibrary ContentLibrary { get; } = new ContentLibrary();

        /// <summary>
        /// Idle time after which IsInactive is set and PlayTime stops growing.
        /// </summary>
        public TimeSpan InactivityTimeout { get; set; } = TimeSpan.FromSeconds(12);

        /// <summary>
        /// When false, SaveCore does not ask the room to capture a screenshot.
        /// </summary>
        public bool SaveScreenshot { get; set; } = true;

        public ScriptMachine ScriptMachine { get; private set; } = new ScriptMachine();

        /// <summary>
        /// Validates the arguments, then wires up the script engine: the TinyScript assembly is
        /// registered and $NextRoom, $PreviousRoom and $Room are bound to lambdas, so scripts read
        /// these properties' values at the moment they run. Current is not set here; Initialize
        /// sets it during Boot.
        /// </summary>
        protected GameSession(string systemPath, string encryptionKey)
            : base(SceneSettings.Background | SceneSettings.Gameplay)
        {
            // Dispose clears Current, so a new session can be created only after the previous one
            // is disposed.
            if (Current is not null)
            {
                throw new InvalidOperationException("Only one session can be active at a time. Please dispose the current session before creating a new one.");
            }

            if (string.IsNullOrWhiteSpace(systemPath))
            {
                throw new ArgumentException("Path is null, empty or contains whitespace only.", nameof(systemPath));
            }

            SystemPath = systemPath;
            AnimationData = new AnimationData(Path.Combine(systemPath, "AnimationData.xml"));
            EncryptionKey = encryptionKey;

            TinyScript = new TinyScript(this);
            var assembly = typeof(TinyScript).GetTypeInfo().Assembly;
            TinyScript.RegisterAssembly(assembly);
            TinyScript.RegisterEntityMacro("$NextRoom", typeof(Room), () => NextRoom);
            TinyScript.RegisterEntityMacro("$PreviousRoom", typeof(Room), () => PreviousRoom);
            TinyScript.RegisterEntityMacro("$Room", typeof(Room), () => Room);
            RoomCamera = new Camera();
        }

        /// <summary>
        /// Applies saved values to an entity in two passes: first the properties named by
        /// PersistentInheritedPropertyAttribute on its type, skipping names that don't resolve to a
        /// property, then every property carrying PersistentPropertyAttribute. The passes mirror
        /// SerializeProperties, so what was written is read back by the same attribute.
        /// </summary>
        private static void DeserializeProperties(Entity entity, System.Xml.XmlNode input)
        {
            foreach (var item in entity.GetType().GetTypeInfo().GetCustomAttributesSafely<PersistentInheritedPropertyAttribute>())
            {
                var property = entity.GetType().GetRuntimeProperty(item.PropertyName);
                if (property is not null)
                {
                    PropertySerializer.Deserialize(property, entity, item, input);
                }
            }

            foreach (var property in entity.GetType().GetRuntimeProperties())
            {
                var attribute = property.GetCustomAttribute<PersistentPropertyAttribute>();
                if (attribute is not null)
                {
                    PropertySerializer.Deserialize(property, entity, attribute, input);
                }
            }
        }

        /// <summary>
        /// Writes the persistent properties of one entity inside its E element, in the same two
        /// passes DeserializeProperties reads.
        /// </summary>
        private static void SerializeProperties(Entity entity, XmlWriter output)
        {
            foreach (var item in entity.GetType().GetTypeInfo().GetCustomAttributesSafely<PersistentInheritedPropertyAttribute>())
            {
                var property = entity.GetType().GetRuntimeProperty(item.PropertyName);
                if (property is not null)
                {
                    PropertySerializer.Serialize(property, entity, item, output);
                }
            }

            foreach (var property in entity.GetType().GetRuntimeProperties())
            {
                var attribute = property.GetCustomAttribute<PersistentPropertyAttribute>();
                if (attribute is not null)
                {
                    PropertySerializer.Serialize(property, entity, attribute, output);
                }
            }
        }

        /// <summary>
        /// Guards members that need the compiled script library; IsInitialized is set at the start
        /// of Initialize.
        /// </summary>
        private void AssertInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("Session not initialized.");
            }
        }

        /// <summary>
        /// Guards public entry points once Dispose has run.
        /// </summary>
        private void AssertNotDisposed()
        {
            if (IsDisposed)
            {
                var typeName = GetType().Name;
                throw new ObjectDisposedException(typeName, "The " + typeName + " object was used after being disposed.");
            }
        }

        /// <summary>
        /// Points the outcome script at the target when the script allows it, counts the outcome,
        /// switches to DoingOutcome and awaits the script; UpdateScriptMachine calls EndOutcome
        /// when the script completes.
        /// </summary>
        private void BeginOutcomeCore()
        {
            if (outcomeScript.CanSetTargetEntity)
            {
                outcomeScript.SetTargetEntity(OutcomeTarget.Name);
            }

            // ElapsedOutcomeCount goes back to 0 after each written save, while TotalOutcomeCount
            // is saved and restored.
            ElapsedOutcomeCount++;
            TotalOutcomeCount++;
            State = GameSessionState.DoingOutcome;
            OnOutcome(OutcomeTarget);
            AwaitScript(outcomeScript);
        }

        /// <summary>
        /// Shared by New and Load. A save whose info can't be read, or whose major version differs
        /// from SaveFile.CurrentVersion, turns the load into a new session without an error. The
        /// script library is compiled before the save is read because ReadCore only restores
        /// entities already registered by name; entities are notified of instantiation after
        /// reading so they see restored state; canRun is set last.
        /// </summary>
        private void Boot(bool isNewSession, string saveFileName)
        {
            AssertNotDisposed();
            // Boot runs once per instance; a second New or Load throws.
            if (IsInitialized || IsBooting)
            {
                throw new InvalidOperationException();
            }

            if (!isNewSession)
            {
                var fileVersion = PlatformBridge.IOBridge.GetSaveFileInfo(saveFileName)?.Version;
                if (fileVersion is null || fileVersion.Major != SaveFile.CurrentVersion.Major)
                {
                    isNewSession = true;
                    saveFileName = null;
                }
            }

            // Sound is reset before any script or saved state can start music.
            SoundEngine.Reset();
            IsBooting = true;
            IsNewSession = isNewSession;
            OnBoot();
            Initialize(Path.Combine(SystemPath, "Scripts.tsl"));
            startingRoom = null;
            if (!isNewSession)
            {
                State = GameSessionState.Loading;
                // A file that can't be read leaves startingRoom null, with the compiled defaults
                // as the session state.
                var input = PlatformBridge.IOBridge.ReadFile(saveFileName);
                if (input is not null)
                {
                    using (input)
                    using (Stream stream = XOREncryptor.IsXmlContent(input) ? input : XOREncryptor.AsStream(input, XORKey))
                    {
                        startingRoom = ReadCore(stream);
                    }
                }

                State = GameSessionState.Idle;
            }

            // Iterates a snapshot, so entities registered by a notification are not visited and do
            // not disturb the loop.
            var entityList = new List<Entity>(AllEntities);
            for (int i = 0; i < entityList.Count; i++)
            {
                entityList[i].NotifyInstantiation(!IsNewSession);
            }

            // Achievements are synchronized only after a load, once script state has been
            // restored.
            if (!IsNewSession)
            {
                SynchronizeAchievements();
            }

            IsBooting = false;
            // IsFirstRoom makes the next EnterRoom call OnSetFirstRoom and skip resetting the
            // game's elapsed time.
            IsFirstRoom = true;
            // The autosave countdown starts full at the beginning of each session.
            ResetAutoSaveCooldown();
            SaveFileName = saveFileName;
            OnBootCompleted();
            canRun = true;
        }

        /// <summary>
        /// The background song may start on its own only when no music is playing at all, a name is
        /// set, and both the session and the current room allow it.
        /// </summary>
        private bool CanPlayBackgroundSong => SoundEngine.MusicState == MediaState.Stopped && HasBackgroundSong && AutoPlayBackgroundSong && Room.AutoPlayBackgroundSong;

        /// <summary>
        /// Returns the first free name of the form type*N__, counting N from 1: with Box*1__ and
        /// Box*2__ taken it returns Box*3__. Goes through GetEntity, so the session must be
        /// initialized.
        /// </summary>
        private string CreateInternalEntityName(string typeName)
        {
            var index = 1;
            while (true)
            {
                var name = typeName + "*" + index.ToString(CultureInfo.InvariantCulture) + "__";
                if (GetEntity(name) is null)
                {
                    return name;
                }

                index++;
            }
        }

        /// <summary>
        /// Runs the type's declaration script against the new instance name: the script creates the
        /// entity, is compiled and then executed so its statements set the entity up. A transient
        /// type can only be created as transient. IsCreatingDynamicEntity is raised meanwhile so
        /// RegisterEntity accepts the entity outside the Initializing state.
        /// </summary>
        private Thing CreateDynamicThingCore(string typeName, string instanceName, bool transient)
        {
            AssertInitialized();
            AssertNotDisposed();
            IsCreatingDynamicEntity = true;
            var script = ScriptLibrary.GetScript(ScriptType.Thing, typeName);
            if (script is null)
            {
                throw new InvalidOperationException("There is no declaration script for '" + typeName + "'.");
            }

            if (!script.IsInstantiable)
            {
                throw new InvalidOperationException("'" + typeName + "' is not instantiable.");
            }

            if (script.IsTransient && !transient)
            {
                throw new InvalidOperationException("Cannot create a persistent entity from a transient entity.");
            }

            script.SetTargetEntity(instanceName);
            var entity = script.CreateEntity() as Thing;
            script.Compile();
            ScriptMachine.DoScript(script);
            if (transient)
            {
                entity.MakeTransient();
            }

            IsCreatingDynamicEntity = false;
            return entity;
        }

        /// <summary>
        /// Returns to Idle and clears the outcome, then requests an autosave when one is enabled,
        /// the cooldown has run out, none is already pending and saving is possible; the save
        /// itself waits in UpdateScriptMachine until nothing is awaited.
        /// </summary>
        private void EndOutcome()
        {
            State = GameSessionState.Idle;
            OnOutcomeCompleted(OutcomeTarget);
            outcomeScript = null;
            OutcomeTarget = null;
            OutcomeVerb = null;
            if (AutoSaveInterval > 0 && autoSaveCooldown <= 0 && !IsAutoSavePending && CanSave)
            {
                EnsureSave(null);
            }
        }

        /// <summary>
        /// NextRoom is set first so exit scripts can read $NextRoom; then the ExitRoom script runs,
        /// music may fade, room routines stop, transient things not marked KeepParented leave the
        /// room's inventory and queued unparents run. Only then is the room unloaded and moved to
        /// PreviousRoom, leaving Room null until EnterRoom sets the next one.
        /// </summary>
        private void ExitRoom(Room nextRoom, bool keepMusic)
        {
            NextRoom = nextRoom;
            OnExitRoom(Room, nextRoom);
            var script = ScriptLibrary.GetScript(ScriptType.ExitRoom, Room.Name);
            if (script is not null)
            {
                ScriptMachine.DoScript(script);
            }

            // With a background song set but other music playing, that music fades out; a
            // background song already playing continues across the room change, as does any music
            // when keepMusic is true.
            if (!keepMusic && !IsPlayingBackgroundSong && HasBackgroundSong)
            {
                SoundEngine.FadeOut(MasterVolume.Music, MusicFadeOutDuration);
            }

            StopRoomLocalRoutines();
            // Collected first because removing from the inventory while the foreach enumerates it
            // would break the enumeration.
            var transientList = new List<Thing>();
            foreach (var item in Room.Inventory)
            {
                if (item.IsTransient && !item.KeepParented)
                {
                    transientList.Add(item);
                }
            }

            foreach (var item in transientList)
            {
                Room.Inventory.Remove(item);
            }

            for (int i = 0; i < unparentList.Count; i++)
            {
                unparentList[i]?.Unparent();
            }

            // The queue applies to one room exit only.
            unparentList.Clear();
            OnExitRoomCompleted(Room, nextRoom);
            NextRoom = null;
            PreviousRoom = Room;
            Room.UnloadContent();
            Room = null;
        }

        /// <summary>
        /// Sets Current before compiling, and holds State at Initializing during compilation so
        /// RegisterEntity accepts the entities the scripts declare.
        /// </summary>
        private void Initialize(string scriptLibraryPath)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("The session is already initialized.");
            }

            IsInitialized = true;
            Current = this;
            State = GameSessionState.Initializing;
            ScriptLibrary = new ScriptLibrary(this, scriptLibraryPath);
            ScriptLibrary.Compile();
            State = GameSessionState.Idle;
        }

        /// <summary>
        /// Splits a ';'-joined list into things, dropping names that no longer resolve or are not
        /// Things: "a;b;x" with x unknown yields two things.
        /// </summary>
        private Thing[] ParseThingNames(string names)
        {
            var things = new List<Thing>();
            var parts = names.Split(';');
            for (int i = 0; i < parts.Length; i++)
            {
                var thing = GetEntity<Thing>(parts[i]);
                if (thing is not null)
                {
                    things.Add(thing);
                }
            }

            return things.ToArray();
        }

        /// <summary>
        /// Restores session attributes and then entities from save XML. No entity is created here:
        /// only records whose names are already registered are restored and the rest are skipped.
        /// Inventories are rebuilt in two passes, first removing from every saved entity any item
        /// that is itself a saved entity, then adding the saved items, so items land with their
        /// saved owners without duplicates; properties are applied only after all inventories
        /// exist.
        /// </summary>
        private Room ReadCore(Stream input)
        {
            var document = new XmlDocument();
            document.Load(input);
            var sessionNode = document.DocumentElement;
            var attributes = sessionNode.Attributes;
            var versionAttributeValue = attributes[GameSessionAttributeName.Version.ToString()]?.Value;
            // A missing version attribute is accepted; a present one must share the current major
            // version, or the load throws.
            if (!string.IsNullOrWhiteSpace(versionAttributeValue))
            {
                var version = new Version(versionAttributeValue);
                if (version.Major != SaveFile.CurrentVersion.Major)
                {
                    throw new InvalidOperationException("Incompatible save file.");
                }
            }

            var tagsAttributeValue = sessionNode.Attributes[GameSessionAttributeName.Tags.ToString()]?.Value;
            if (tagsAttributeValue is not null)
            {
                // Tags are stored as name=bool pairs joined by commas, such as "a=true,b=false";
                // tags TinyScript no longer knows are ignored.
                var sessionTagDefinitions = tagsAttributeValue.Split(',');
                foreach (var sessionTagDefinition in sessionTagDefinitions)
                {
                    var tagParts = sessionTagDefinition.Split('=');
                    var tagName = tagParts[0];
                    var tagValue = XmlConvert.ToBoolean(tagParts[1]);
                    var liveTag = TinyScript.GetTag(tagName);
                    if (liveTag is not null)
                    {
                        liveTag.Value = tagValue;
                    }
                }
            }

            var allowSavingAttributeValue = sessionNode.Attributes[GameSessionAttributeName.AllowSaving.ToString()]?.Value;
            if (allowSavingAttributeValue is not null)
            {
                AllowSaving = XmlConvert.ToBoolean(allowSavingAttributeValue);
            }

            var autoPlayBackgroundSongAttributeValue = sessionNode.Attributes[GameSessionAttributeName.AutoPlayBackgroundSong.ToString()]?.Value;
            if (autoPlayBackgroundSongAttributeValue is not null)
            {
                AutoPlayBackgroundSong = XmlConvert.ToBoolean(autoPlayBackgroundSongAttributeValue);
            }

            var backgroundSongNameAttributeValue = sessionNode.Attributes[GameSessionAttributeName.BackgroundSongName.ToString()]?.Value;
            if (backgroundSongNameAttributeValue is not null)
            {
                // A song name no longer registered is mapped through
                // SoundEngine.GetSongNameFromFormerName; without a mapping the current name stays.
                if (SoundEngine.IsSongNameRegistered(backgroundSongNameAttributeValue))
                {
                    BackgroundSongName = backgroundSongNameAttributeValue;
                }
                else
                {
                    var newSongName = SoundEngine.GetSongNameFromFormerName(backgroundSongNameAttributeValue);
                    if (newSongName is not null)
                    {
                        BackgroundSongName = newSongName;
                    }
                }
            }

            var songNameAttributeValue = sessionNode.Attributes[GameSessionAttributeName.SongName.ToString()]?.Value;
            if (songNameAttributeValue is not null)
            {
                // WriteCore writes SongPlayPosition and SongIsRepeating together with SongName, so
                // they are read here without null checks.
                var songPlayPositionAttributeValue = sessionNode.Attributes[GameSessionAttributeName.SongPlayPosition.ToString()].Value;
                var songPlayPosition = XmlConvert.ToInt64(songPlayPositionAttributeValue);
                var songIsRepeatingAttributeValue = sessionNode.Attributes[GameSessionAttributeName.SongIsRepeating.ToString()].Value;
                var songIsRepeating = XmlConvert.ToBoolean(songIsRepeatingAttributeValue);
                // The position is stored in ticks: 600000000 becomes a TimeSpan of 60 seconds.
                songStateInfo = new SongStateInfo(songNameAttributeValue, songIsRepeating, new TimeSpan(songPlayPosition));
            }

            var roomAttributeValue = sessionNode.Attributes[GameSessionAttributeName.Room.ToString()]?.Value;
            // Null when the attribute is missing or names no room; that value becomes
            // startingRoom.
            var room = GetEntity<Room>(roomAttributeValue);
            var entryPointAttributeValue = sessionNode.Attributes[GameSessionAttributeName.EntryPoint.ToString()]?.Value;
            // Run awaits the routine with this name after entering the room.
            EntryPoint = entryPointAttributeValue;
            var previousRoomAttributeValue = sessionNode.Attributes[GameSessionAttributeName.PreviousRoom.ToString()]?.Value;
            if (previousRoomAttributeValue is not null)
            {
                PreviousRoom = GetEntity<Room>(previousRoomAttributeValue);
            }

            var playTimeAttributeValue = sessionNode.Attributes[GameSessionAttributeName.PlayTime.ToString()]?.Value;
            if (playTimeAttributeValue is not null)
            {
                PlayTime = XmlConvert.ToTimeSpan(playTimeAttributeValue);
            }

            var chapterNumberAttributeValue = sessionNode.Attributes[GameSessionAttributeName.Chapter.ToString()]?.Value;
            if (chapterNumberAttributeValue is not null)
            {
                Chapter = XmlConvert.ToInt32(chapterNumberAttributeValue);
            }

            var totalOutcomeCountAttributeValue = sessionNode.Attributes[GameSessionAttributeName.TotalOutcomeCount.ToString()]?.Value;
            if (totalOutcomeCountAttributeValue is not null)
            {
                TotalOutcomeCount = XmlConvert.ToInt32(totalOutcomeCountAttributeValue);
            }

            var unparentListValue = sessionNode.Attributes[GameSessionAttributeName.UnparentList.ToString()]?.Value;
            if (unparentListValue is not null)
            {
                unparentList.Clear();
                unparentList.AddRange(ParseThingNames(unparentListValue));
            }

            OnRead(sessionNode);
            // entitySet holds the saved entities that still exist; inventories maps each of their
            // names to the saved ';'-joined item list, only for records that have one.
            var entitySet = new HashSet<Entity>();
            var inventories = new Dictionary<string, string>();
            var entityNodes = document.GetElementsByTagName(EntityElement);
            foreach (System.Xml.XmlNode entityNode in entityNodes)
            {
                var entityName = entityNode.Attributes[NameAttribute].Value;
                var inventoryNames = entityNode.Attributes[InventoryAttribute]?.Value;
                var entity = GetEntity(entityName);
                if (entity is null)
                {
                    continue;
                }

                entitySet.Add(entity);
                if (inventoryNames is null)
                {
                    continue;
                }

                // Dictionary.Add throws if two records share a name.
                inventories.Add(entityName, inventoryNames);
            }

            foreach (Entity entity in entitySet)
            {
                // Runs backwards so removing an item does not shift the next one into the current
                // index. Items that are not saved entities, such as transient ones, stay where the
                // compiled scripts put them.
                for (int i = entity.Inventory.Count - 1; i >= 0; i--)
                {
                    if (entitySet.Contains(entity.Inventory[i]))
                    {
                        entity.Inventory.Remove(entity.Inventory[i]);
                    }
                }
            }

            foreach (var item in inventories)
            {
                var entity = GetEntity(item.Key);
                if (entity is not null)
                {
                    var names = item.Value.Split(';');
                    for (int i = 0; i < names.Length; i++)
                    {
                        var entityInInventory = GetEntity(names[i]);
                        if (entityInInventory is not null)
                        {
                            // An entity that is not a Thing becomes null through the as cast.
                            entity.Inventory.Add(entityInInventory as Thing);
                        }
                    }
                }
            }

            // Transient entities keep their current values even if a record names them.
            foreach (System.Xml.XmlNode entityNode in entityNodes)
            {
                var entityName = entityNode.Attributes[NameAttribute].Value;
                var entity = GetEntity(entityName);
                if (entity is not null && !entity.IsTransient)
                {
                    DeserializeProperties(entity, entityNode);
                }
            }

            OnReadCompleted(sessionNode);
            return room;
        }

        private void ResetAutoSaveCooldown()
        {
            autoSaveCooldown = AutoSaveInterval;
        }

        /// <summary>
        /// Runs on the game thread: subclasses react, the room captures its screenshot, and only
        /// then does writing move to a pool thread. The XML is already in sessionData, so the task
        /// does not serialize the session, though it still reads Room.Screenshot for the image.
        /// </summary>
        private void SaveCore()
        {
            OnSave(saveTaskInfo.IsAutoSave);
            if (SaveScreenshot && saveTaskInfo.CaptureScreenshot)
            {
                Room?.CaptureScreenshot();
            }

            saveTask = Task.Run(() => WriteSaveFileTask());
        }

        /// <summary>
        /// Empties the buffer first, so a target with empty bounds leaves its length at 0 and
        /// WriteScreenshot writes no file.
        /// </summary>
        private static void SaveScreenshotToStream(Stream output, Microsoft.Xna.Framework.Graphics.RenderTarget2D renderTarget)
        {
            if (output is null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            if (renderTarget is null)
            {
                throw new ArgumentNullException(nameof(renderTarget));
            }

            output.SetLength(0L);
            if (renderTarget.Bounds != Microsoft.Xna.Framework.Rectangle.Empty)
            {
                renderTarget.SaveAsJpeg(output, renderTarget.Width, renderTarget.Height);
            }
        }

        /// <summary>
        /// Awaited routines keep running so their awaits can complete; every entry is dropped from
        /// the list either way.
        /// </summary>
        private void StopRoomLocalRoutines()
        {
            for (int i = 0; i < roomLocalRoutines.Count; i++)
            {
                if (!synchronicScripts.Contains(roomLocalRoutines[i]))
                {
                    ScriptMachine.StopScript(roomLocalRoutines[i]);
                }
            }

            roomLocalRoutines.Clear();
        }

        /// <summary>
        /// Joins the names of non-transient things with ';': a, b (transient) and c give "a;c".
        /// </summary>
        private static string ThingListToString(IList<Thing> list)
        {
            if (list is null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            var names = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].IsTransient)
                {
                    names.Add(list[i].Name);
                }
            }

            if (list.Count > 0)
            {
                return string.Join(";", names);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts a one-second timer rather than playing at once; the callback checks
        /// CanPlayBackgroundSong again, so music started meanwhile cancels the start. Checking the
        /// timer's IsRunning keeps it from restarting every frame while it waits.
        /// </summary>
        private void UpdateBackgroundSong()
        {
            if (CanPlayBackgroundSong && !IsPlayingBackgroundSong && !backgroundSongTimer.IsRunning)
            {
                backgroundSongTimer.Start(1000, () =>
                {
                    if (CanPlayBackgroundSong)
                    {
                        SoundEngine.PlaySong(BackgroundSongName, looped: true);
                    }
                });
            }
        }

        /// <summary>
        /// Once the count passes InactivityTimeout (12000 ms by default) the session stays inactive
        /// until ResetInactivityTimer, which AwaitScript calls.
        /// </summary>
        private void UpdateInactivityTimer(GameTime gameTime)
        {
            if (!IsInactive && !IsAwaiting)
            {
                inactiveInterval += gameTime.ElapsedGameTime.Milliseconds;
                if (inactiveInterval > InactivityTimeout.TotalMilliseconds)
                {
                    IsInactive = true;
                }
            }
        }

        /// <summary>
        /// After the machine steps, finished scripts are popped from the top of the await stack
        /// until one still executing is found, so a finished script below a running one stays until
        /// the one above it ends. OnAwaitCompleted fires when the stack empties; then a finished
        /// outcome ends, which may request an autosave, and a pending autosave goes to slot 0 once
        /// nothing is awaited.
        /// </summary>
        private void UpdateScriptMachine(GameTime gameTime)
        {
            ScriptMachine.Update(gameTime);
            // A script may have disposed, exited or restarted the session during Update.
            if (IsDisposed || !IsRunning)
            {
                return;
            }

            if (synchronicScripts.Count > 0)
            {
                while (synchronicScripts.Count > 0)
                {
                    if (ScriptMachine.IsExecuting(synchronicScripts.Peek()))
                    {
                        break;
                    }

                    synchronicScripts.Pop();
                }

                if (synchronicScripts.Count == 0)
                {
                    OnAwaitCompleted();
                }
            }

            if (State == GameSessionState.DoingOutcome && outcomeScript.IsCompleted)
            {
                EndOutcome();
            }

            if (IsAutoSavePending && synchronicScripts.Count == 0)
            {
                // Slot 0 is where autosaves go; when Save returns false it leaves
                // IsAutoSavePending set, so the attempt repeats on a later frame.
                Save(SaveFile.EncodeName(0));
            }
        }

        /// <summary>
        /// Writes a GameSession root holding the session attributes, then an Entities element with
        /// one E record per non-transient entity, sorted by name so the output order is stable.
        /// ReadCore reads the same attribute names, so a new attribute written here needs a
        /// matching read there.
        /// </summary>
        private void WriteCore(XmlWriter output)
        {
            output.WriteStartDocument();
            output.WriteStartElement("GameSession");
            output.WriteAttributeString(GameSessionAttributeName.Version.ToString(), SaveFile.CurrentVersion.ToString());
            var tags = TinyScript.GetTags();
            if (tags.Length > 0)
            {
                var tagDefinitions = new List<string>();
                foreach (var tag in tags)
                {
                    tagDefinitions.Add(tag.Name + "=" + XmlConvert.ToString(tag.Value));
                }

                output.WriteAttributeString(GameSessionAttributeName.Tags.ToString(), string.Join(",", tagDefinitions));
            }

            output.WriteAttributeString(GameSessionAttributeName.AllowSaving.ToString(), XmlConvert.ToString(AllowSaving));
            output.WriteAttributeString(GameSessionAttributeName.AutoPlayBackgroundSong.ToString(), XmlConvert.ToString(AutoPlayBackgroundSong));
            if (!string.IsNullOrWhiteSpace(BackgroundSongName))
            {
                output.WriteAttributeString(GameSessionAttributeName.BackgroundSongName.ToString(), BackgroundSongName);
            }

            if (Room.AutoPlayBackgroundSong)
            {
                var stateInfo = SoundEngine.GetCurrentSongStateInfo();
                if (stateInfo is not null)
                {
                    var songPlayPosition = stateInfo.PlayPosition.Ticks;
                    // A song within 10 seconds of its end is stored at position 0, so loading
                    // restarts it rather than resuming at the very end: 175 s into a 180 s song
                    // stores 0.
                    if (Math.Abs(SoundEngine.CurrentSong.Duration.TotalSeconds - stateInfo.PlayPosition.TotalSeconds) < 10d)
                    {
                        songPlayPosition = 0L;
                    }

                    output.WriteAttributeString(GameSessionAttributeName.SongName.ToString(), stateInfo.SongName);
                    output.WriteAttributeString(GameSessionAttributeName.SongPlayPosition.ToString(), XmlConvert.ToString(songPlayPosition));
                    output.WriteAttributeString(GameSessionAttributeName.SongIsRepeating.ToString(), XmlConvert.ToString(stateInfo.IsRepeating));
                }
            }

            if (Room is not null)
            {
                output.WriteAttributeString(GameSessionAttributeName.Room.ToString(), Room.Name);
            }

            if (PreviousRoom is not null)
            {
                output.WriteAttributeString(GameSessionAttributeName.PreviousRoom.ToString(), PreviousRoom.Name);
            }

            if (!string.IsNullOrWhiteSpace(EntryPoint))
            {
                output.WriteAttributeString(GameSessionAttributeName.EntryPoint.ToString(), EntryPoint);
            }

            // Local time of the save, written with its offset.
            output.WriteAttributeString(GameSessionAttributeName.LastSaved.ToString(), XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local));
            output.WriteAttributeString(GameSessionAttributeName.PlayTime.ToString(), XmlConvert.ToString(PlayTime));
            output.WriteAttributeString(GameSessionAttributeName.Chapter.ToString(), XmlConvert.ToString(Chapter));
            output.WriteAttributeString(GameSessionAttributeName.TotalOutcomeCount.ToString(), XmlConvert.ToString(TotalOutcomeCount));
            if (unparentList.Count > 0)
            {
                output.WriteAttributeString(GameSessionAttributeName.UnparentList.ToString(), ThingListToString(unparentList));
            }

            OnWrite(output);
            // Transient entities are left out of the save entirely.
            var storedEntities = AllEntities
                .OrderBy(entity => entity.Name)
                .Where(entity => !entity.IsTransient);
            var names = new List<string>();
            output.WriteStartElement("Entities");
            foreach (var entity in storedEntities)
            {
                output.WriteStartElement(EntityElement);
                output.WriteAttributeString(NameAttribute, entity.Name);
                if (entity.Inventory.Count > 0)
                {
                    names.Clear();
                    for (int i = 0; i < entity.Inventory.Count; i++)
                    {
                        if (!entity.Inventory[i].IsTransient)
                        {
                            names.Add(entity.Inventory[i].Name);
                        }
                    }

                    if (names.Count > 0)
                    {
                        output.WriteAttributeString(InventoryAttribute, string.Join(";", names));
                    }
                }

                SerializeProperties(entity, output);
                output.WriteEndElement();
            }

            output.WriteEndElement();
            output.WriteEndElement();
            OnWriteCompleted(output);
        }

        /// <summary>
        /// Runs on a pool thread; whether the file is encrypted depends on the platform's
        /// EncryptSaveFiles. A screenshot failure is only logged and does not fail the save, while
        /// a failure writing the file faults the task, which OnUpdate logs. The screenshot shares
        /// the save's name with SaveFile.ScreenshotExtension and is skipped when the platform
        /// supplies default screenshots.
        /// </summary>
        private void WriteSaveFileTask()
        {
            using (Stream output = PlatformBridge.IOBridge.EncryptSaveFiles ? XOREncryptor.AsStream(saveTaskInfo.SessionData, XORKey) : saveTaskInfo.SessionData)
            {
                PlatformBridge.IOBridge.WriteFile(saveTaskInfo.FileName, output);
                try
                {
                    if (!PlatformBridge.GameBridge.Options.HasFlag(GameBridgeOptions.DefaultScreenshots))
                    {
                        WriteScreenshot(Path.ChangeExtension(saveTaskInfo.FileName, SaveFile.ScreenshotExtension));
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("[GameSession] WriteSaveFileTask - Exception writing screenshot [" + e + "].");
                }

                // Reached only when the file write did not throw.
                ElapsedOutcomeCount = 0;
            }
        }

        /// <summary>
        /// Does nothing without a room or a captured screenshot; the shared buffer is rewound
        /// before it goes to the platform writer.
        /// </summary>
        private void WriteScreenshot(string fileName)
        {
            if (Room?.Screenshot is null)
            {
                return;
            }

            SaveScreenshotToStream(screenshot, Room.Screenshot);
            if (screenshot.Length > 0L)
            {
                screenshot.Position = 0L;
                PlatformBridge.IOBridge.WriteFile(fileName, screenshot);
            }
        }

        /// <summary>
        /// CloseOutput is false so the MemoryStream stays open after the writer is disposed; it is
        /// then rewound for the reader.
        /// </summary>
        private void WriteSessionData(Stream output)
        {
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings() { CloseOutput = false }))
            {
                WriteCore(writer);
                output.Flush();
            }

            output.Position = 0L;
        }

        /// <summary>
        /// Extra save condition for subclasses, combined into CanSave.
        /// </summary>
        protected virtual bool CanSaveCore => true;

        /// <summary>
        /// For each language package, checks that every localizable command in every script has its
        /// text key in that package; the first missing key throws with the key and package name.
        /// Commands whose key is null are skipped.
        /// </summary>
        protected void CheckTextIntegrity()
        {
            foreach (LanguagePackage package in LanguagePackage.GetPackages())
            {
                var dictionary = TextRepository.AsDictionary(package);
                foreach (var script in ScriptLibrary.AllScripts)
                {
                    foreach (LocalizableCommand item in script.Statements.OfType<LocalizableCommand>())
                    {
                        string key = item.EncodeTextKey();
                        if (key is not null && !dictionary.ContainsKey(key))
                        {
                            throw new InvalidOperationException("Missing key '" + key + "' found in " + package.DisplayName + " language package.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees room content and scripts, releases Current so a new session can be built, and
        /// stops all sound. IsDisposed guards the body, so repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                Room?.UnloadContent();
                ContentLibrary?.Dispose();
                ScriptMachine.Clear();
                // A save still being written keeps its streams. Waiting for it here would hang,
                // because the task reads the screenshot through this thread.
                if (saveTask is null || saveTask.IsCompleted)
                {
                    saveTaskInfo?.Dispose();
                    screenshot.Dispose();
                }

                Current = null;
                SoundEngine.StopAll();
                IsDisposed = true;
                IsRunning = false;
            }
        }

        protected virtual void OnAchievementCompleted(AdventureAchievement achievement)
        {
        }

        protected virtual void OnAwait()
        {
        }

        protected virtual void OnAwaitCompleted()
        {
        }

        protected virtual void OnBoot()
        {
        }

        protected virtual void OnBootCompleted()
        {
        }

        /// <summary>
        /// Draws nothing before a room has been entered.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            Room?.Draw(gameTime);
        }

        protected virtual void OnEnterRoom(Room room)
        {
        }

        protected virtual void OnEnterRoomCompleted(Room room)
        {
        }

        protected virtual void OnExit(int exitCode)
        {
        }

        protected virtual void OnExitRoom(Room currentRoom, Room nextRoom)
        {
        }

        protected virtual void OnExitRoomCompleted(Room currentRoom, Room nextRoom)
        {
        }

        protected virtual void OnGameOver()
        {
        }

        protected virtual void OnOutcome(Thing target)
        {
        }

        protected virtual void OnOutcomeCompleted(Thing target)
        {
        }

        protected virtual void OnRead(System.Xml.XmlNode sessionNode)
        {
        }

        protected virtual void OnReadCompleted(System.Xml.XmlNode sessionNode)
        {
        }

        protected virtual void OnRestart(int restartCode)
        {
        }

        protected virtual void OnRun()
        {
        }

        protected virtual void OnRunCompleted()
        {
        }

        protected virtual void OnSave(bool autoSave)
        {
        }

        protected virtual void OnSaveCompleted(bool autoSave)
        {
        }

        protected virtual void OnSetFirstRoom(Room room)
        {
        }

        /// <summary>
        /// PlayTime grows only while the player is active. A paused room freezes the room, camera,
        /// music timer, inactivity timer, scripts and autosave countdown, while achievements and
        /// save collection still run. A finished save task is logged if faulted, otherwise reported
        /// through OnSaveCompleted and recorded in SaveFileName; either way it is cleared and the
        /// cooldown restarts, which lets CanSave be true again.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            if (!IsInactive)
            {
                PlayTime += gameTime.ElapsedGameTime;
            }

            if (!Room.IsPaused)
            {
                Room.Update(gameTime);
                backgroundSongTimer.Update(gameTime);
                RoomCamera.Update(gameTime);
                UpdateBackgroundSong();
                UpdateInactivityTimer(gameTime);
                UpdateScriptMachine(gameTime);
                if (IsSceneActive && AutoSaveInterval > 0 && autoSaveCooldown > 0)
                {
                    // With an interval of 60000, about 16 ms come off per frame at 60 frames per
                    // second.
                    autoSaveCooldown -= gameTime.ElapsedGameTime.Milliseconds;
                }
            }

            PlatformBridge.AchievementsBridge?.Update(gameTime);
            if (saveTask is not null && saveTask.IsCompleted)
            {
                if (saveTask.IsFaulted)
                {
                    Console.WriteLine("[GameSession] OnUpdate - Exception writing save file [" + saveTask.Exception + "].");
                }
                else
                {
                    OnSaveCompleted(saveTaskInfo.IsAutoSave);
                    SaveFileName = saveTaskInfo.FileName;
                }

                saveTask = null;
                saveTaskInfo?.Dispose();
                saveTaskInfo = null;
                ResetAutoSaveCooldown();
            }
        }

        protected virtual void OnWrite(XmlWriter output)
        {
        }

        protected virtual void OnWriteCompleted(XmlWriter output)
        {
        }

        /// <summary>
        /// Starts the script immediately.
        /// </summary>
        internal void AwaitScript(Script script)
        {
            AwaitScript(script, immediate: true);
        }

        /// <summary>
        /// Pushes the script onto the await stack, firing OnAwait when it is the first, and starts
        /// it if the machine is not already running it. A script already awaited is touched again
        /// only after it has completed, so repeated awaits of a running script neither stack nor
        /// restart it.
        /// </summary>
        internal void AwaitScript(Script script, bool immediate)
        {
            ResetInactivityTimer();
            var scriptAlreadyAwaited = synchronicScripts.Contains(script);
            if (!scriptAlreadyAwaited || script.IsCompleted)
            {
                if (!scriptAlreadyAwaited)
                {
                    synchronicScripts.Push(script);
                    if (synchronicScripts.Count == 1)
                    {
                        OnAwait();
                    }
                }

                if (!ScriptMachine.IsExecuting(script))
                {
                    ScriptMachine.StartScript(script, immediate);
                }
            }
        }

        /// <summary>
        /// Allowed only during the script library's DynamicThings compilation phase. A plain type
        /// name gets a generated name such as Box*1__, while a name already in dynamic form is used
        /// as given; unlike CreateRuntimeThing, the transient flag comes from the caller.
        /// </summary>
        internal Thing CreateDynamicThing(string name, bool transient)
        {
            if (ScriptLibrary.CompilationPhase != CompilationPhase.DynamicThings)
            {
                throw new InvalidOperationException();
            }

            var typeName = TinyScriptSyntax.GetBaseName(name);
            var instanceName = !TinyScriptSyntax.IsDynamicName(name)
                ? CreateInternalEntityName(typeName)
                : name;
            var instance = CreateDynamicThingCore(typeName, instanceName, transient);
            instance.NotifyInstantiation(isSaveLoaded: false);
            return instance;
        }

        internal string EntryPoint { get; set; }

        internal bool IsCreatingDynamicEntity { get; private set; }

        internal bool IsInactive { get; private set; }

        /// <summary>
        /// Accepts entities only while initializing or during dynamic creation, and only statically
        /// declared ones are checked against naming rules and reserved words. A duplicate name
        /// throws from Dictionary.Add before entityList changes, keeping the two collections in
        /// step.
        /// </summary>
        internal void RegisterEntity(Entity entity)
        {
            if (State != GameSessionState.Initializing && !IsCreatingDynamicEntity)
            {
                throw new InvalidOperationException("This action can be performed during the initialization phase only.");
            }

            if (!IsCreatingDynamicEntity)
            {
                NameValidator.CheckName(entity.Name);
                if (TinyScript.IsReservedWord(entity.Name))
                {
                    throw new InvalidOperationException("The name '" + entity.Name + "' is a reserved word.");
                }
            }

            entities.Add(entity.Name, entity);
            entityList.Add(entity);
        }

        /// <summary>
        /// Null and duplicates are ignored, so each routine is listed at most once per room.
        /// </summary>
        internal void RegisterLocalRoutine(Script routine)
        {
            if (routine is null)
            {
                return;
            }

            if (!roomLocalRoutines.Contains(routine))
            {
                roomLocalRoutines.Add(routine);
            }
        }

        internal TinyScript TinyScript { get; private set; }

        /// <summary>
        /// Dictionary order, which is not guaranteed to match registration order.
        /// </summary>
        public IEnumerable<Entity> AllEntities => entities.Values;

        [TinyProperty(CodingContext.Any)]
        public bool AllowSaving
        {
            get
            {
                return allowSaving;
            }
            // Any actual change restarts the autosave countdown.
            set
            {
                if (value != allowSaving)
                {
                    allowSaving = value;
                    ResetAutoSaveCooldown();
                }
            }
        }

        public AnimationData AnimationData { get; private set; }

        /// <summary>
        /// Like GetEntity, but a missing name or a wrong type throws instead of returning null.
        /// </summary>
        public T AssertEntity<T>(string name) where T : Entity
        {
            var entity = GetEntity<T>(name);
            if (entity is null)
            {
                throw new InvalidOperationException("The entity '" + name + "' does not exist.");
            }

            return entity;
        }

        public static int AutoSaveInterval
        {
            get
            {
                return autoSaveInterval;
            }
            // Values below 60000 ms throw, so once set the interval is at least one minute;
            // setting the current value again returns early without the check.
            set
            {
                if (value != autoSaveInterval)
                {
                    if (value < 60000)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "Value must be equal or greater 60000.");
                    }

                    autoSaveInterval = value;
                    Current?.ResetAutoSaveCooldown();
                }
            }
        }

        [TinyProperty(CodingContext.Any)]
        public string BackgroundSongName
        {
            get
            {
                return backgroundSongName;
            }
            // A non-empty name must be registered, and null is stored as empty. If the new name is
            // not the song now playing, the music fades out, and UpdateBackgroundSong later starts
            // the new song once the music has stopped.
            set
            {
                if (value != backgroundSongName)
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        SoundEngine.AssertSong(value);
                    }

                    backgroundSongName = value ?? string.Empty;
                    if (backgroundSongName != SoundEngine.CurrentSong?.Name)
                    {
                        SoundEngine.FadeOut(MasterVolume.Music, MusicFadeOutDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Requires Idle state and a script that is not already running. The verb is taken from the
        /// script, and the outcome finishes in UpdateScriptMachine.
        /// </summary>
        public void BeginOutcome(Script script, Thing target)
        {
            AssertInitialized();
            AssertNotDisposed();
            if (State != GameSessionState.Idle)
            {
                throw new InvalidOperationException("Cannot start an outcome while not in idle state.");
            }

            outcomeScript = script ?? throw new ArgumentNullException(nameof(script));
            OutcomeTarget = target ?? throw new ArgumentNullException(nameof(target));
            OutcomeVerb = outcomeScript.Verb;
            if (ScriptMachine.IsExecuting(script))
            {
                throw new InvalidOperationException("The script '" + script.Name + "' is being executed.");
            }

            BeginOutcomeCore();
        }

        public override bool CanDraw => IsRunning && !IsDisposed;

        /// <summary>
        /// Input is accepted only in Idle or DoingOutcome, not while initializing or loading.
        /// </summary>
        public override bool CanHandleInput => IsRunning && !IsDisposed && (State == GameSessionState.Idle || State == GameSessionState.DoingOutcome);

        /// <summary>
        /// False while any script is awaited, while saving is disallowed, while a previous save
        /// task has not been collected by OnUpdate, or when a subclass refuses.
        /// </summary>
        public virtual bool CanSave => !IsAwaiting && AllowSaving && saveTask is null && CanSaveCore;

        public override bool CanUpdate => IsRunning && !IsDisposed;

        [TinyProperty(CodingContext.Any)]
        public int Chapter { get; set; }

        /// <summary>
        /// The thing is always transient and gets a generated name; its type must have an
        /// instantiable declaration script.
        /// </summary>
        public Thing CreateRuntimeThing(string typeName)
        {
            if (string.IsNullOrWhiteSpace(typeName))
            {
                throw new ArgumentException("Invalid type name.", nameof(typeName));
            }

            var instanceName = CreateInternalEntityName(typeName);
            var instance = CreateDynamicThingCore(typeName, instanceName, transient: true);
            instance.NotifyInstantiation(isSaveLoaded: false);
            return instance;
        }

        /// <summary>
        /// Uses the class name of T as the script type name.
        /// </summary>
        public T CreateRuntimeThing<T>() where T : Thing => CreateRuntimeThing(typeof(T).Name) as T;

        public static GameSession Current { get; private set; }

        /// <summary>
        /// Indexes follow declaration order, so the third achievement declared gets index 2; a
        /// repeated name throws.
        /// </summary>
        public AdventureAchievement DeclareAchievement(string name)
        {
            if (GetAchievement(name) is not null)
            {
                throw new InvalidOperationException("Achievement name already declared.");
            }

            var achievement = new AdventureAchievement(achievements.Count, name);
            achievements.Add(achievement);
            return achievement;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public int ElapsedOutcomeCount { get; private set; }

        public string EncryptionKey { get; }

        /// <summary>
        /// Only flags the request; UpdateScriptMachine performs the save at slot 0 once nothing is
        /// awaited, and Save then awaits entryPoint. A second call before that replaces the entry
        /// point.
        /// </summary>
        public void EnsureSave(Script entryPoint)
        {
            IsAutoSavePending = true;
            autoSaveEntryPoint = entryPoint;
        }

        public void EnterRoom(Room room)
        {
            EnterRoom(room, keepMusic: false);
        }

        /// <summary>
        /// Entering the current room does nothing. Otherwise the old room is exited first, and the
        /// new one becomes Room before its Initialize and LoadContent so they can see it; its
        /// EnterRoom script then runs synchronously. Every room change after the first resets the
        /// game's elapsed time, while the first only clears IsFirstRoom.
        /// </summary>
        public void EnterRoom(Room room, bool keepMusic)
        {
            AssertInitialized();
            AssertNotDisposed();
            if (room is null)
            {
                throw new ArgumentNullException(nameof(room));
            }

            if (room == Room)
            {
                return;
            }

            if (Room is not null)
            {
                ExitRoom(room, keepMusic);
            }

            Room = room;
            if (IsFirstRoom)
            {
                OnSetFirstRoom(room);
            }

            room.Initialize();
            room.LoadContent();
            OnEnterRoom(room);
            var script = ScriptLibrary.GetScript(ScriptType.EnterRoom, room.Name);
            if (script is not null)
            {
                ScriptMachine.DoScript(script);
            }

            if (!IsFirstRoom)
            {
                TinyGame.Instance.ResetElapsedTime();
            }
            else
            {
                IsFirstRoom = false;
            }

            OnEnterRoomCompleted(room);
        }

        public int EntityCount => entityList.Count;

        /// <summary>
        /// Every entry must hold: a plain name needs its tag true and a name prefixed with '!'
        /// needs it false. ["a", "!b"] with a true and b false returns true, and an empty array
        /// returns true.
        /// </summary>
        public bool EvaluateTags(string[] tags)
        {
            if (tags is null)
            {
                throw new ArgumentNullException(nameof(tags));
            }

            for (int i = 0; i < tags.Length; i++)
            {
                var not = tags[i].StartsWith("!", StringComparison.Ordinal);
                var tagName = not ? tags[i].Substring(1) : tags[i];
                var tagValue = TinyScript.GetTag(tagName).Value;
                if (not)
                {
                    if (tagValue)
                    {
                        return false;
                    }
                }
                else if (!tagValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Disposes first, so OnExit runs with Current already null.
        /// </summary>
        public void Exit(int exitCode)
        {
            Dispose();
            OnExit(exitCode);
        }

        /// <summary>
        /// OnGameOverEvent is cleared before it is awaited, so each assigned script fires at most
        /// once.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void GameOver()
        {
            IsGameOver = true;
            OnGameOver();
            var script = OnGameOverEvent;
            if (script is not null)
            {
                OnGameOverEvent = null;
                AwaitScript(script);
            }
        }

        /// <summary>
        /// Stores the result in RandomNumber, where scripts read it.
        /// </summary>
        public void GenerateRandomNumber(int minValue, int maxValue)
        {
            RandomNumber = GameHelper.RandomNext(minValue, maxValue);
        }

        /// <summary>
        /// Linear search by exact name; returns null when none matches.
        /// </summary>
        public AdventureAchievement GetAchievement(string name)
        {
            for (int i = 0; i < achievements.Count; i++)
            {
                if (achievements[i].Name == name)
                {
                    return achievements[i];
                }
            }

            return null;
        }

        public AdventureAchievement[] GetAchievements() => achievements.ToArray();

        /// <summary>
        /// A null or empty name, like an unknown one, returns null rather than throwing.
        /// </summary>
        public Entity GetEntity(string name)
        {
            AssertInitialized();
            AssertNotDisposed();
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (entities.ContainsKey(name))
            {
                return entities[name];
            }

            return null;
        }

        /// <summary>
        /// Also null when the entity exists but is not a T.
        /// </summary>
        public T GetEntity<T>(string name) where T : Entity => GetEntity(name) as T;

        /// <summary>
        /// Returns the earliest registered entity whose type is the given type or derives from it.
        /// </summary>
        public Entity GetFirstEntity(Type type)
        {
            if (type is null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            AssertInitialized();
            AssertNotDisposed();
            for (int i = 0; i < entityList.Count; i++)
            {
                if (type.IsAssignableFrom(entityList[i].GetType()))
                {
                    return entityList[i];
                }
            }

            return null;
        }

        public bool HasBackgroundSong => !string.IsNullOrWhiteSpace(BackgroundSongName);

        public bool IsAutoSavePending { get; private set; } = false;

        [TinyProperty(CodingContext.Any)]
        public bool IsAwaiting => synchronicScripts.Count > 0;

        /// <summary>
        /// Reports whether the script is anywhere in the await stack, not only on top.
        /// </summary>
        public bool IsAwaitingScript(Script script)
        {
            if (script is null)
            {
                throw new ArgumentNullException(nameof(script));
            }

            if (synchronicScripts.Count == 0)
            {
                return false;
            }

            return synchronicScripts.Contains(script);
        }

        public bool IsBooting { get; private set; }

        public bool IsDisposed { get; private set; }

        public bool IsFirstRoom { get; private set; }

        [TinyProperty(CodingContext.Any)]
        public bool IsGameOver { get; private set; }

        public bool IsInitialized { get; private set; } = false;

        public bool IsNewSession { get; private set; }

        [TinyProperty(CodingContext.Any)]
        public bool IsOutcomeInProgress => State == GameSessionState.DoingOutcome;

        /// <summary>
        /// True only when the current song is the background song and is not stopped, so a paused
        /// background song still counts.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public bool IsPlayingBackgroundSong
        {
            get
            {
                if (HasBackgroundSong)
                {
                    if (SoundEngine.CurrentSong?.Name == BackgroundSongName)
                    {
                        return SoundEngine.MusicState != MediaState.Stopped;
                    }
                }

                return false;
            }
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// True only while the background write is still running; a finished but uncollected task
        /// reports false.
        /// </summary>
        public bool IsSaving => saveTask is not null && !saveTask.IsCompleted;

        [TinyProperty(CodingContext.Any)]
        public int LCID => TextRepository.LanguagePackage.LCID;

        public void Load(string saveFileName)
        {
            Boot(isNewSession: false, saveFileName);
        }

        public static LocalizableCommandSource LocalizableCommandSource { get; set; }

        public void New()
        {
            Boot(isNewSession: true, null);
        }

        public long NextAnonymousId()
        {
            anonymousId++;
            return anonymousId;
        }

        [TinyProperty(CodingContext.Any)]
        public Room NextRoom { get; private set; }

        public void NotifyAchievementCompletion(AdventureAchievement achievement)
        {
            OnAchievementCompleted(achievement);
        }

        [PersistentProperty]
        [TinyProperty(CodingContext.Execution)]
        public Script OnGameOverEvent { get; set; } = null;

        public Thing OutcomeTarget { get; private set; }

        public string OutcomeVerb { get; private set; }

        public TimeSpan PlayTime { get; private set; }

        [TinyProperty(CodingContext.Any)]
        public Room PreviousRoom { get; private set; }

        [TinyProperty(CodingContext.Any)]
        public int RandomNumber { get; private set; }

        public void ResetInactivityTimer()
        {
            IsInactive = false;
            inactiveInterval = 0L;
        }

        /// <summary>
        /// RestartCode is static, so it outlives this disposed instance.
        /// </summary>
        public void Restart(int restartCode)
        {
            Dispose();
            RestartCode = restartCode;
            OnRestart(restartCode);
        }

        public static int RestartCode { get; private set; }

        public Room Room { get; private set; }

        public Camera RoomCamera { get; private set; }

        /// <summary>
        /// Requires a finished Boot and runs only once. Saved music resumes first; a loaded session
        /// then enters its saved room, and the entry point routine, if any, is awaited. For a new
        /// session EntryPoint is cleared after use, while for a loaded one it stays until the next
        /// Save clears it.
        /// </summary>
        public void Run()
        {
            if (!canRun)
            {
                throw new InvalidOperationException();
            }

            if (IsRunning)
            {
                throw new InvalidOperationException("Game session is already running.");
            }

            IsRunning = true;
            OnRun();
            if (songStateInfo is not null)
            {
                SoundEngine.PlaySong(songStateInfo, 2000);
            }

            if (!IsNewSession)
            {
                EnterRoom(startingRoom);
            }

            if (EntryPoint is not null)
            {
                AwaitScript(ScriptLibrary.GetRoutine(EntryPoint));
                if (IsNewSession)
                {
                    EntryPoint = null;
                }
            }

            OnRunCompleted();
        }

        /// <summary>
        /// A negative slot throws; slot 0 is the one autosaves use.
        /// </summary>
        public bool Save(int slotIndex)
        {
            if (slotIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(slotIndex), "The slot index must be equal or greater than zero.");
            }

            return Save(SaveFile.EncodeName(slotIndex));
        }

        public bool Save(string fileName)
        {
            return Save(fileName, captureScreenshot: true);
        }

        /// <summary>
        /// Returns false without side effects when the session is not running or CanSave is false.
        /// The XML is written synchronously, with EntryPoint briefly set to the pending autosave
        /// routine so a load resumes it, and the file is written in the background. Afterwards the
        /// pending flag and EntryPoint are cleared and the routine is awaited, which blocks further
        /// saves until it finishes.
        /// </summary>
        public bool Save(string fileName, bool captureScreenshot)
        {
            AssertInitialized();
            AssertNotDisposed();
            if (!IsRunning || !CanSave)
            {
                return false;
            }

            EntryPoint = autoSaveEntryPoint?.Name;
            var sessionData = new MemoryStream();
            WriteSessionData(sessionData);
            saveTaskInfo = new SaveTaskInfo(sessionData, fileName, captureScreenshot, IsAutoSavePending);
            SaveCore();
            IsNewSession = false;
            TinyGame.Instance.ResetElapsedTime();
            IsAutoSavePending = false;
            EntryPoint = null;
            if (autoSaveEntryPoint is not null)
            {
                AwaitScript(autoSaveEntryPoint);
                autoSaveEntryPoint = null;
            }

            return true;
        }

        public string SaveFileName { get; private set; }

        public ScriptLibrary ScriptLibrary { get; private set; }

        public string ScriptLibraryPath { get; private set; }

        public GameSessionState State { get; private set; }

        /// <summary>
        /// Does nothing without an achievements bridge; the SynchronizeAchievements routine, when
        /// the scripts define one, runs before the list is sent.
        /// </summary>
        public void SynchronizeAchievements()
        {
            if (PlatformBridge.AchievementsBridge is not null)
            {
                var script = ScriptLibrary.GetRoutine("SynchronizeAchievements");
                if (script is not null)
                {
                    ScriptMachine.DoScript(script);
                }

                PlatformBridge.AchievementsBridge.Synchronize(GetAchievements());
            }
        }

        public string SystemPath { get; private set; }

        public int TotalOutcomeCount { get; private set; }

        /// <summary>
        /// Queues the thing for unparenting at the next room exit; a thing already queued is not
        /// added twice.
        /// </summary>
        public void UnparentThingOnExitRoom(Thing thing)
        {
            if (thing is null)
            {
                throw new ArgumentNullException(nameof(thing));
            }

            if (!unparentList.Contains(thing))
            {
                unparentList.Add(thing);
            }
        }

        /// <summary>
        /// Follows the room camera's bounding box unless a subclass overrides it.
        /// </summary>
        public virtual RectangleF Viewport => RoomCamera.BoundingBox;

        /// <summary>
        /// Holds the serialized XML and options of one save; disposing it disposes that stream.
        /// </summary>
        private sealed class SaveTaskInfo : IDisposable
        {
            internal SaveTaskInfo(MemoryStream sessionData, string fileName, bool captureScreenshot, bool isAutoSave)
            {
                SessionData = sessionData;
                FileName = fileName;
                CaptureScreenshot = captureScreenshot;
                IsAutoSave = isAutoSave;
            }

            internal bool CaptureScreenshot { get; }

            public void Dispose() => SessionData?.Dispose();

            internal string FileName { get; }

            internal bool IsAutoSave { get; }

            internal MemoryStream SessionData { get; }
        }
    }
}
