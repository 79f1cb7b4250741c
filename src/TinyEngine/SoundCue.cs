/*
 * Manages a named sound made of one or more SoundEffect variations and plays them through a fixed
 * pool of SoundCueInstance slots, one slot per allowed concurrent instance. Each play request
 * picks the next variation, either in order or at random, and reuses or replaces a stopped slot.
 * It returns null when every slot is busy or the cue is locked. A lock is a cooldown in
 * milliseconds, counted down by a static list that SoundEngine.Update drains each frame. Each cue
 * registers with SoundEngine when constructed, so category volume changes and global pause, resume
 * and stop reach its instances, and it unregisters on Dispose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TinyEngine
{
    public sealed class SoundCue : IDisposable
    {
        #region Construction
        /// <summary>
        /// Builds a cue with one variation named after the cue itself, not looped, at full volume,
        /// with centred pan and zero pitch offset.
        /// </summary>
        public SoundCue(ContentManager content, string name, SoundCategory category, int instanceLimit)
            : this(content, name, category, new string[] { name }, instanceLimit, false, 1f, 0f, 0f, SoundCuePopMode.Cyclic)
        {
        }
        /// <summary>
        /// SoundNames is split on commas without trimming, so a space after a comma becomes part of
        /// the next asset name; a blank list falls back to the cue name inside Init.
        /// </summary>
        public SoundCue(ContentManager content, string name, SoundCueSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            var soundNames = string.IsNullOrWhiteSpace(settings.SoundNames) ? null : settings.SoundNames.Split(',');
            Init(content, name, settings.Category, soundNames, settings.InstanceLimit, settings.IsLooped, settings.Volume, settings.Pan, settings.Pitch, settings.PopMode);
        }
        public SoundCue(ContentManager content, string name, SoundCategory category, string[] soundNames, int instanceLimit, bool isLooped, float volume, float pan, float pitch, SoundCuePopMode popMode)
        {
            Init(content, name, category, soundNames, instanceLimit, isLooped, volume, pan, pitch, popMode);
        }
        #endregion
        #region Fields
        /// <summary>
        /// Variation names in pop order; a name given twice appears twice here and gets extra turns
        /// in cyclic mode, while soundEffects keeps one entry per distinct name.
        /// </summary>
        private readonly List<string> assetNames = new List<string>();
        private static readonly List<SoundCue> lockList = new List<SoundCue>();
        private int lastNamePoppedIndex = -1;
        private readonly Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();
        /// <summary>
        /// A null slot has never been used; instancePoolNames at the same index records which
        /// variation that slot's instance plays.
        /// </summary>
        private SoundCueInstance[] instancePool;
        private string[] instancePoolNames;
        /// <summary>
        /// Remaining lock time in milliseconds; it can end below zero after the last countdown
        /// step, which still counts as unlocked.
        /// </summary>
        private int lockCooldown;
        #endregion
        #region Methods
        private void AssertNotDisposed()
        {
            if (IsDisposed)
            {
                var name = GetType().Name;
                throw new ObjectDisposedException(name, "The " + name + " object was used after being disposed.");
            }
        }
        /// <summary>
        /// Validates the arguments (volume 0 to 1, pan and pitch -1 to 1), sizes both pool arrays
        /// to the limit, loads every variation and registers with SoundEngine only at the end, so a
        /// cue whose check or asset load throws is never registered.
        /// </summary>
        private void Init(ContentManager content, string name, SoundCategory category, string[] soundNames, int instanceLimit, bool isLooped, float volume, float pan, float pitch, SoundCuePopMode popMode)
        {
            ContentManager = content ?? throw new ArgumentNullException("content");
            if (instanceLimit < 1)
            {
                throw new ArgumentOutOfRangeException("instanceLimit", "The instance limit must be greater than zero.");
            }
            if (volume < 0f || volume > 1f)
            {
                throw new ArgumentOutOfRangeException("volume");
            }
            if (pan < -1f || pan > 1f)
            {
                throw new ArgumentOutOfRangeException("pan");
            }
            if (pitch < -1f || pitch > 1f)
            {
                throw new ArgumentOutOfRangeException("pitch");
            }
            Name = name ?? throw new ArgumentNullException("name");
            Category = category;
            InstanceLimit = instanceLimit;
            instancePool = new SoundCueInstance[instanceLimit];
            instancePoolNames = new string[instanceLimit];
            IsLooped = isLooped;
            PopMode = popMode;
            Volume = volume;
            Pan = pan;
            Pitch = pitch;
            if (soundNames == null || soundNames.Length == 0)
            {
                soundNames = new string[] { Name };
            }
            // Effects are keyed by the raw name, while the load uses the category-prefixed path,
            // so PopInstance can look them up straight from assetNames.
            for (int i = 0; i < soundNames.Length; i++)
            {
                var encodedAssetName = SoundEngine.EncodeSoundAssetName(soundNames[i], category);
                var soundEffect = content.Load<SoundEffect>(encodedAssetName);
                assetNames.Add(soundNames[i]);
                soundEffects[soundNames[i]] = soundEffect;
            }
            SoundEngine.RegisterSoundCue(this);
        }
        /// <summary>
        /// Walks backwards so RemoveAt does not skip the entry that shifts into the freed index;
        /// each cue whose cooldown has run out is dropped.
        /// </summary>
        internal static void UpdateLockList(GameTime gameTime)
        {
            for (int i = lockList.Count - 1; i >= 0; i--)
            {
                lockList[i].Update(gameTime);
                if (!lockList[i].IsLocked)
                {
                    lockList.RemoveAt(i);
                }
            }
        }
        private bool IsInstanceActive(int index)
        {
            return instancePool[index] != null;
        }
        private bool IsInstancePaused(int index)
        {
            return IsInstanceActive(index) && !instancePool[index].IsDisposed && instancePool[index].State == SoundState.Paused;
        }
        private bool IsInstancePlaying(int index)
        {
            return IsInstanceActive(index) && !instancePool[index].IsDisposed && instancePool[index].State == SoundState.Playing;
        }
        /// <summary>
        /// Random mode draws through GameHelper.RandomNext unless there is only one name. Cyclic
        /// mode advances and wraps, so with three names successive calls return indices 0, 1, 2, 0.
        /// </summary>
        private string NextSoundName()
        {
            if (PopMode == SoundCuePopMode.Random)
            {
                return assetNames.Count == 1 ? assetNames[0] : assetNames[GameHelper.RandomNext(0, assetNames.Count - 1)];
            }
            lastNamePoppedIndex++;
            if (lastNamePoppedIndex == assetNames.Count)
            {
                lastNamePoppedIndex = 0;
            }
            return assetNames[lastNamePoppedIndex];
        }
        /// <summary>
        /// With Lock(100) and 16 ms frames the cooldown goes 84, 68 and so on, and after seven
        /// frames it reaches -12, at which point IsLocked turns false.
        /// </summary>
        private void Update(GameTime gameTime)
        {
            if (lockCooldown > 0)
            {
                lockCooldown -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Disposes the pool instances but not the SoundEffect objects, which came from the
        /// ContentManager; repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < instancePool.Length; i++)
            {
                if (instancePool[i] != null)
                {
                    instancePool[i].Dispose();
                }
            }
            lockList.Remove(this);
            lockCooldown = 0;
            SoundEngine.UnregisterSoundCue(this);
            IsDisposed = true;
        }
        /// <summary>
        /// Reaches every occupied slot, stopped ones included, without starting playback; each fade
        /// restarts from silence, and a duration of zero or less throws in SoundEngine.FadeSound.
        /// </summary>
        public void FadeIn(int duration)
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < instancePool.Length; i++)
            {
                if (IsInstanceActive(i))
                {
                    instancePool[i].FadeIn(duration);
                }
            }
        }
        public void FadeOut(int duration)
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < instancePool.Length; i++)
            {
                if (IsInstanceActive(i))
                {
                    instancePool[i].FadeOut(duration);
                }
            }
        }
        /// <summary>
        /// Cue volume scaled by its category volume, e.g. 0.8 with an FX volume of 0.5 gives 0.4.
        /// </summary>
        public float GetBaseVolume()
        {
            return SoundEngine.GetBaseVolume(Category, Volume);
        }
        public void Invalidate()
        {
            for (int i = 0; i < instancePool.Length; i++)
            {
                instancePool[i]?.Invalidate();
            }
        }
        /// <summary>
        /// Replaces rather than extends the cooldown, so Lock(50) during a 200 ms lock shortens it;
        /// zero or a negative value unlocks at once, and the cue leaves lockList on the next
        /// UpdateLockList pass.
        /// </summary>
        public void Lock(int milliseconds)
        {
            lockCooldown = Math.Max(0, milliseconds);
            if (lockCooldown > 0 && !lockList.Contains(this))
            {
                lockList.Add(this);
            }
        }
        public void Pause()
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < instancePool.Length; i++)
            {
                if (IsInstancePlaying(i))
                {
                    instancePool[i].Pause();
                }
            }
            IsPaused = true;
        }
        /// <summary>
        /// Returns null instead of throwing when the cue is locked or no slot is free; Play never
        /// locks the cue itself, so callers who want a cooldown call Lock.
        /// </summary>
        public SoundCueInstance Play()
        {
            AssertNotDisposed();
            var instance = PopInstance();
            instance?.Play();
            return instance;
        }
        /// <summary>
        /// Scans the pool once: a stopped instance already made for the chosen variation is reused,
        /// or else the first empty or stopped slot gets a new instance, and the instance it held is
        /// disposed. With slots [playing a, stopped b, stopped a], a request for a reuses slot 2,
        /// while a request for c replaces the b instance in slot 1. If all slots are playing or
        /// paused the result is null.
        /// </summary>
        public SoundCueInstance PopInstance()
        {
            AssertNotDisposed();
            if (IsLocked)
            {
                return null;
            }
            var name = NextSoundName();
            if (soundEffects[name] == null)
            {
                var encodedAssetName = SoundEngine.EncodeSoundAssetName(name, Category);
                soundEffects[name] = ContentManager.Load<SoundEffect>(encodedAssetName);
            }
            SoundCueInstance instance = null;
            int lastAvailableIndex = -1;
            for (int i = 0; i < instancePool.Length; i++)
            {
                // Prefers reusing a stopped instance that was created for the same variation.
                if (instancePool[i] != null && instancePoolNames[i] == name && instancePool[i].State == SoundState.Stopped)
                {
                    instance = instancePool[i];
                    break;
                }
                // Only the first free or stopped slot is kept, and it is used only if no matching
                // stopped instance turns up later in the scan.
                if (lastAvailableIndex == -1)
                {
                    if (instancePool[i] == null || instancePool[i].State == SoundState.Stopped)
                    {
                        lastAvailableIndex = i;
                    }
                }
            }
            if (instance == null && lastAvailableIndex != -1)
            {
                instance = new SoundCueInstance(this, soundEffects[name]);
                instancePool[lastAvailableIndex]?.Dispose();
                instancePool[lastAvailableIndex] = instance;
                instancePoolNames[lastAvailableIndex] = name;
            }
            // Cancels any fade left on the instance so UpdateSounds cannot overwrite the volume,
            // then reapplies the cue's settings, which also restores an instance that faded out to
            // zero.
            if (instance != null)
            {
                SoundEngine.StopFadingSound(instance);
                instance.IsLooped = IsLooped;
                instance.Pan = Pan;
                instance.Pitch = Pitch;
                instance.Volume = Volume;
            }
            return instance;
        }
        public void Resume()
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < instancePool.Length; i++)
            {
                if (IsInstancePaused(i))
                {
                    instancePool[i].Resume();
                }
            }
            IsPaused = false;
        }
        public void Stop()
        {
            if (IsDisposed)
            {
                return;
            }
            for (int i = 0; i < instancePool.Length; i++)
            {
                if (IsInstancePlaying(i))
                {
                    instancePool[i].Stop();
                }
            }
        }
        public override string ToString()
        {
            return Name;
        }
        #endregion
        #region Properties
        public SoundCategory Category { get; private set; }
        public ContentManager ContentManager { get; private set; }
        public int InstanceLimit { get; private set; }
        public bool IsDisposed { get; private set; }
        public bool IsLocked { get { return lockCooldown > 0; } }
        public bool IsLooped { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsPlaying
        {
            get
            {
                for (int i = 0; i < instancePool.Length; i++)
                {
                    if (IsInstancePlaying(i))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public string Name { get; private set; }
        public float Pan { get; private set; }
        public float Pitch { get; private set; }
        public SoundCuePopMode PopMode { get; private set; }
        public float Volume { get; private set; }
        #endregion
    }
}
