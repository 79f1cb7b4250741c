using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;

namespace TinyEngine
{
    /// <summary>
    /// Cointains various collection of objects and a content manager used to load them.
    /// </summary>
    public sealed class ContentLibrary : IDisposable
    {
        #region Fields

        /// <summary>
        /// Passed to every atlas and cue created here, and disposed only after all of them.
        /// </summary>
        private readonly ContentManager content;
        /// <summary>
        /// Keyed by the caller-chosen name, not the texture name. Keys are unique per library and
        /// case-sensitive under the default string comparer.
        /// </summary>
        private readonly Dictionary<string, Atlas> atlases = new Dictionary<string, Atlas>();
        private readonly Dictionary<string, SoundCue> soundCues = new Dictionary<string, SoundCue>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Requires TinyGame.Instance to exist, because the content manager comes from it.
        /// </summary>
        public ContentLibrary()
        {
            content = TinyGame.Instance.CreateContentManager();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Only the Load methods call this. The getters keep working after disposal and find
        /// nothing, because Dispose empties both dictionaries.
        /// </summary>
        private void AssertNotDisposed()
        {
            if (IsDisposed)
            {
                string name = GetType().Name;
                throw new ObjectDisposedException(name, $"The {name} object was used after being disposed.");
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a IEnumerable cointaining all existing texture atlases.
        /// </summary>
        public IEnumerable<Atlas> Atlases { get { return atlases.Values; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Releases all objects.
        /// </summary>
        public void Dispose()
        {
            // A second call returns immediately.
            if (IsDisposed) return;

            // Atlases and cues are released before the content manager they were loaded through.
            foreach (Atlas atlas in atlases.Values) atlas.Dispose();
            atlases.Clear();

            foreach (SoundCue cue in soundCues.Values)
            {
                // A cue may already have been disposed on its own. Only live cues are stopped and
                // then disposed.
                if (!cue.IsDisposed)
                {
                    cue.Stop();
                    cue.Dispose();
                }
            }
            soundCues.Clear();

            // Disposed last. IsDisposed becomes true only after every release above has run.
            content.Dispose();
            IsDisposed = true;
        }

        /// <summary>
        /// Gets the atlas with the corresponding name.
        /// </summary>
        /// <param name="name">The name of the atlas to search.</param>
        /// <returns>The found Atlas if exist, otherwise null.</returns>
        public Atlas GetAtlas(string name)
        {
            // A null name throws ArgumentNullException from the dictionary, and an unknown name
            // returns null.
            if (!atlases.TryGetValue(name, out Atlas atlas)) return null;
            return atlas;
        }

        /// <summary>
        /// Gets the sound cue with the corresponding name.
        /// </summary>
        /// <param name="name">The name of the sound cue to search.</param>
        /// <returns>The found SoundCue if exist, otherwise null.</returns>
        public SoundCue GetSoundCue(string name)
        {
            // A null name throws ArgumentNullException from the dictionary, and an unknown name
            // returns null.
            if (!soundCues.TryGetValue(name, out SoundCue cue)) return null;
            return cue;
        }

        /// <summary>
        /// Gets a boolean value indicating whether this instance has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Loads a new atlas (image atlas). If an atlas with the same name already exists, an ArgumentException is thrown.
        /// </summary>
        /// <param name="name">The name of the atlas.</param>
        /// <param name="textureName">The name of the xdp file containing texture's data. This name is internally appended with '.xnb'.</param>
        /// <param name="useFolderNames">Indicates whether the atlas should load images from folders.</param>
        /// <returns>The loaded atlas.</returns>
        public Atlas LoadAtlas(string name, string textureName, bool useFolderNames)
        {
            AssertNotDisposed();
            // A duplicate name throws rather than returning the existing atlas. The atlas is
            // registered only after its constructor succeeds, so a failed load leaves no entry.
            if (!atlases.TryGetValue(name, out Atlas atlas))
            {
                atlas = new Atlas(content, textureName, useFolderNames);
                atlases.Add(name, atlas);
            }
            else throw new ArgumentException("An atlas the same name already exist.", nameof(name));
            return atlas;
        }

        /// <summary>
        /// Loads a new sound cue from the specified paths. If a sound cue with the same name already exists, an ArgumentException is thrown.
        /// <para>Full path and filename extension should not be passed. They will be trimmed or an exception will be thrown.</para>
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <param name="category">The SoundCategory for all sounds managed by the object. Changing this value affects all sounds played.</param>
        public SoundCue LoadSoundCue(string name, SoundCategory category)
        {
            // Defaults: one instance, not looped, full volume, centred pan, no pitch shift and
            // Cyclic pop mode. The cue name is also used as the only sound name.
            return LoadSoundCue(name, category, 1);
        }

        /// <summary>
        /// Loads a new sound cue from the specified paths. If a sound cue with the same name already exists, an ArgumentException is thrown.
        /// <para>Full path and filename extension should not be passed. They will be trimmed or an exception will be thrown.</para>
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <param name="category">The SoundCategory for all sounds managed by the object. Changing this value affects all sounds played.</param>
        /// <param name="instanceLimit">The maximum number of instances of SoundEffect that may play at one time. Once this value is met, attempting to play another SoundEffect will either result in an exception being thrown, or the currently playing SoundEffect is replaced with the incoming sound depending on the policy specified.</param>
        public SoundCue LoadSoundCue(string name, SoundCategory category, int instanceLimit)
        {
            // The cue name doubles as the single sound name to load.
            return LoadSoundCue(name, category, instanceLimit, new string[] { name }, false, 1f, 0f, 0f, SoundCuePopMode.Cyclic);
        }

        /// <summary>
        /// Loads a new sound cue from the specified paths. If a sound cue with the same name already exists, an ArgumentException is thrown.
        /// <para>Full path and filename extension should not be passed. They will be trimmed or an exception will be thrown.</para>
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <param name="category">The SoundCategory for all sounds managed by the object. Changing this value affects all sounds played.</param>
        /// <param name="isLooped">A boolean value indicating whether the cue restart when played.</param>
        public SoundCue LoadSoundCue(string name, SoundCategory category, bool isLooped)
        {
            return LoadSoundCue(name, category, 1, new string[] { name }, isLooped, 1f, 0f, 0f, SoundCuePopMode.Cyclic);
        }

        /// <summary>
        /// Loads a new sound cue from the specified paths. If a sound cue with the same name already exists, an ArgumentException is thrown.
        /// <para>Full path and filename extension should not be passed. They will be trimmed or an exception will be thrown.</para>
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <param name="category">The SoundCategory for all sounds managed by the object. Changing this value affects all sounds played.</param>
        /// <param name="instanceLimit">The maximum number of instances of SoundEffect that may play at one time. Once this value is met, attempting to play another SoundEffect will either result in an exception being thrown, or the currently playing SoundEffect is replaced with the incoming sound depending on the policy specified.</param>
        /// <param name="soundNames">The sound names. The name should contain the full path (if any) to the sound relative to the Content folder, excluding the extension.</param>
        public SoundCue LoadSoundCue(string name, SoundCategory category, int instanceLimit, string[] soundNames)
        {
            return LoadSoundCue(name, category, instanceLimit, soundNames, false, 1f, 0f, 0f, SoundCuePopMode.Cyclic);
        }

        /// <summary>
        /// Loads a new sound cue from the specified paths. If a sound cue with the same name already exists, an ArgumentException is thrown.
        /// <para>Full path and filename extension should not be passed. They will be trimmed or an exception will be thrown.</para>
        /// </summary>
        /// <param name="name">The name of the cue.</param>
        /// <param name="category">The SoundCategory for all sounds managed by the object. Changing this value affects all sounds played.</param>
        /// <param name="instanceLimit">The maximum number of instances of SoundEffect that may play at one time. Once this value is met, attempting to play another SoundEffect will either result in an exception being thrown, or the currently playing SoundEffect is replaced with the incoming sound depending on the policy specified.</param>
        /// <param name="soundNames">The sound names. The name should contain the full path (if any) to the sound relative to the Content folder, excluding the extension.</param>
        /// <param name="isLooped">A boolean value indicating whether the cue restart when played.</param>
        /// <param name="volume">The volume for the sound effect in the range between 0.0f and 1.0f.</param>
        /// <param name="pan">The pan normalized in the range between -1.0f (full left) and 1.0f(full right).</param>
        /// <param name="pitch">The pitch in the range between -1.0f (down one octave) and 1.0f (up one octave).</param>
        /// <param name="popMode">An enum used to determine pop policy.</param>
        public SoundCue LoadSoundCue(string name, SoundCategory category = SoundCategory.FX, int instanceLimit = 1, string[] soundNames = null, bool isLooped = false, float volume = 1f, float pan = 0f, float pitch = 0f, SoundCuePopMode popMode = SoundCuePopMode.Cyclic)
        {
            AssertNotDisposed();
            // Checked before the SoundCue is created, so a duplicate name never loads any sound. A
            // null name throws ArgumentNullException from the dictionary.
            if (soundCues.ContainsKey(name)) throw new ArgumentException("A sound cue with the same name already exist.", nameof(name));
            var cue = new SoundCue(content, name, category, soundNames, instanceLimit, isLooped, volume, pan, pitch, popMode);
            // The cue is registered only after its constructor succeeds.
            soundCues.Add(name, cue);
            return cue;
        }

        /// <summary>
        /// Gets a IEnumerable cointaining all existing sound cue in the library.
        /// </summary>
        public IEnumerable<SoundCue> SoundCues { get { return soundCues.Values; } }

        #endregion Methods
    }
}
