/*
 * Acts as a static hub for game audio: it holds per-category and master volumes, plays registered
 * songs through MediaPlayer, tracks every live SoundCue and runs volume fades as tweens. Update is
 * meant to run once per frame; it counts down cue locks, advances the music master tween and
 * writes the music volume, then advances the sound master tween and the per-instance fades.
 * Category volume setters push changes into the matching cues at once through Invalidate, while
 * music volumes reach MediaPlayer only during UpdateMusic. Music pauses are counted and save the
 * song's state, so resuming replays the song from the saved position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace TinyEngine
{
    public static class SoundEngine
    {
        /// <summary>
        /// Set by the first PauseMusic; when non-null, a paused song is waiting for ResumeMusic to
        /// restart it.
        /// </summary>
        private static SongStateInfo songInfo;

        #region Files
        public static string AmbiencePath { get; set; }
        public static string FXPath { get; set; }
        public static string MusicPath { get; set; }
        public static string VoicePath { get; set; }
        #endregion
        #region Volumes
        private static float ambienceVolume = 1f;
        /// <summary>
        /// Clamped to 0 to 1 and applied at once to existing Ambience instances; FXVolume and
        /// VoiceVolume below work the same way for their categories.
        /// </summary>
        public static float AmbienceVolume
        {
            get { return ambienceVolume; }
            set
            {
                ambienceVolume = MathHelper.Clamp(value, 0f, 1f);
                foreach (var soundCue in soundCues)
                {
                    if (soundCue.Category == SoundCategory.Ambience)
                    {
                        soundCue.Invalidate();
                    }
                }
            }
        }
        private static float fxVolume = 1f;
        public static float FXVolume
        {
            get { return fxVolume; }
            set
            {
                fxVolume = MathHelper.Clamp(value, 0f, 1f);
                foreach (var soundCue in soundCues)
                {
                    if (soundCue.Category == SoundCategory.FX)
                    {
                        soundCue.Invalidate();
                    }
                }
            }
        }
        private static float musicMasterVolume = 1f;
        /// <summary>
        /// Not applied here; UpdateMusic multiplies it with MusicVolume each frame while music
        /// plays, e.g. 0.8 times 0.5 gives a player volume of 0.4.
        /// </summary>
        public static float MusicMasterVolume
        {
            get { return musicMasterVolume; }
            set { musicMasterVolume = MathHelper.Clamp(value, 0f, 1f); }
        }
        private static float musicVolume = 1f;
        public static float MusicVolume
        {
            get { return musicVolume; }
            set { musicVolume = MathHelper.Clamp(value, 0f, 1f); }
        }
        /// <summary>
        /// Maps straight onto XNA's global SoundEffect.MasterVolume.
        /// </summary>
        public static float SoundMasterVolume
        {
            get { return SoundEffect.MasterVolume; }
            set { SoundEffect.MasterVolume = MathHelper.Clamp(value, 0f, 1f); }
        }
        private static float voiceVolume = 1f;
        public static float VoiceVolume
        {
            get { return voiceVolume; }
            set
            {
                voiceVolume = MathHelper.Clamp(value, 0f, 1f);
                foreach (var soundCue in soundCues)
                {
                    if (soundCue.Category == SoundCategory.Voice)
                    {
                        soundCue.Invalidate();
                    }
                }
            }
        }
        #endregion
        #region Pause-Stop-Resume
        public static void PauseAll()
        {
            PauseMusic();
            PauseSounds();
        }
        /// <summary>
        /// Calls nest: each one increments the count, but only the first, and only while music is
        /// playing, saves the song name, repeat flag and position, then stops MediaPlayer rather
        /// than pausing it. Two PauseMusic calls need two ResumeMusic calls before the song
        /// restarts.
        /// </summary>
        public static void PauseMusic()
        {
            pauseMusicCount++;
            if (pauseMusicCount == 1 && MediaPlayer.State == MediaState.Playing)
            {
                var playPosition = new TimeSpan();
                // A failing PlayPosition read is swallowed, leaving the saved position at zero, so
                // the song later restarts from its beginning.
                try
                {
                    playPosition = MediaPlayer.PlayPosition;
                }
                catch (Exception)
                {
                }
                finally
                {
                    songInfo = new SongStateInfo(CurrentSong.Name, MediaPlayer.IsRepeating, playPosition);
                    MediaPlayer.Stop();
                }
            }
        }
        /// <summary>
        /// Calls do not nest the way music pauses do: the count never exceeds one, so a second call
        /// is ignored and one ResumeSounds undoes any number of calls.
        /// </summary>
        public static void PauseSounds()
        {
            if (pauseSoundsCount > 0)
            {
                return;
            }
            pauseSoundsCount++;
            masterSoundVolumeTween.Pause();
            foreach (var soundCue in soundCues)
            {
                soundCue.Pause();
            }
        }
        private static int pauseMusicCount;
        private static int pauseSoundsCount;
        public static void ResumeAll()
        {
            ResumeMusic();
            ResumeSounds();
        }
        /// <summary>
        /// On the last matching resume the saved song restarts through PlaySong with no fade, which
        /// also sets the music master volume straight to 1.
        /// </summary>
        public static void ResumeMusic()
        {
            if (pauseMusicCount > 0)
            {
                pauseMusicCount--;
                if (pauseMusicCount == 0 && songInfo != null)
                {
                    PlaySong(songInfo);
                    songInfo = null;
                }
            }
        }
        /// <summary>
        /// Resumes the master sound tween and each cue's paused instances only when the count
        /// returns to zero.
        /// </summary>
        public static void ResumeSounds()
        {
            if (pauseSoundsCount > 0)
            {
                pauseSoundsCount--;
                if (pauseSoundsCount == 0)
                {
                    masterSoundVolumeTween.Resume();
                    foreach (var soundCue in soundCues)
                    {
                        soundCue.Resume();
                    }
                }
            }
        }
        #endregion
        #region Stop
        /// <summary>
        /// With songInfo cleared a later ResumeMusic has nothing to restart, though pauseMusicCount
        /// is left unchanged.
        /// </summary>
        public static void StopSong()
        {
            MediaPlayer.Stop();
            songInfo = null;
            masterMusicVolumeTween.Stop();
        }
        public static void StopSounds()
        {
            masterSoundVolumeTween.Stop();
            foreach (var soundCue in soundCues)
            {
                soundCue.Stop();
            }
            // Dropping every per-instance fade keeps stopped instances from having their volume
            // changed later.
            fadingSounds.Clear();
        }
        public static void StopAll()
        {
            StopSounds();
            StopSong();
        }
        /// <summary>
        /// Besides restoring master volumes, zeroing both counters means earlier pauses no longer
        /// need matching resumes.
        /// </summary>
        public static void Reset()
        {
            ResetMasterVolumes();
            StopAll();
            pauseMusicCount = 0;
            pauseSoundsCount = 0;
        }
        #endregion
        #region Songs
        private static readonly Dictionary<string, Song> registeredSongNames = new Dictionary<string, Song>();
        private static readonly FloatTween masterMusicVolumeTween = new FloatTween();
        private static readonly FloatTween masterSoundVolumeTween = new FloatTween();
        private static readonly Dictionary<string, List<string>> songFormerNames = new Dictionary<string, List<string>>();
        public static void AssertFormerSongName(string formerName)
        {
            if (string.IsNullOrWhiteSpace(formerName))
            {
                throw new ArgumentException("Value cannot be null, empty or white-spaces only.", "formerName");
            }
        }
        /// <summary>
        /// Throws ArgumentException for an unknown name; a null name makes the dictionary lookup
        /// throw ArgumentNullException.
        /// </summary>
        public static Song AssertSong(string name)
        {
            if (!registeredSongNames.TryGetValue(name, out var song))
            {
                throw new ArgumentException("The song '" + name + "' is not registered.", "name");
            }
            return song;
        }
        /// <summary>
        /// A duration below 1 stops the tween and sets the end volume at once. Otherwise the start
        /// volume is applied now and the tween carries it to the end during Update. A music fade
        /// towards 0 turns repeating off, and UpdateMusic stops the song when that fade completes.
        /// </summary>
        private static void FadeCore(MasterVolume masterVolume, int duration, float startVolume, float endVolume)
        {
            var tween = masterVolume == MasterVolume.Music ? masterMusicVolumeTween : masterSoundVolumeTween;
            if (duration < 1)
            {
                tween.Stop();
                if (masterVolume == MasterVolume.Music)
                {
                    MusicMasterVolume = endVolume;
                }
                else
                {
                    SoundMasterVolume = endVolume;
                }
                return;
            }
            if (masterVolume == MasterVolume.Music)
            {
                MediaPlayer.Volume = startVolume;
                if (endVolume == 0f)
                {
                    MediaPlayer.IsRepeating = false;
                }
            }
            else if (masterVolume == MasterVolume.Sound)
            {
                for (int i = 0; i < fadingSounds.Count; i++)
                {
                    fadingSounds[i].Item1.Volume = startVolume;
                }
            }
            // Quadratic easing: rising fades ease out, falling fades ease in.
            var tweenStyle = startVolume < endVolume ? TweenStyle.QuadraticEaseOut : TweenStyle.QuadraticEaseIn;
            tween.Start(tweenStyle, startVolume, endVolume, duration);
        }
        /// <summary>
        /// While music is paused the state saved by PauseMusic is returned; otherwise a live
        /// snapshot is taken, or null when no song is active or the player is stopped.
        /// </summary>
        public static SongStateInfo GetCurrentSongStateInfo()
        {
            if (songInfo != null)
            {
                return songInfo;
            }
            if (CurrentSong != null && MediaPlayer.State != MediaState.Stopped)
            {
                var playPosition = new TimeSpan();
                try
                {
                    playPosition = MediaPlayer.PlayPosition;
                }
                catch (Exception)
                {
                }
                return new SongStateInfo(CurrentSong?.Name, MediaPlayer.IsRepeating, playPosition);
            }
            return null;
        }
        /// <summary>
        /// Linear search over every registered song's former names; returns the current name of the
        /// first list containing formerName, or null.
        /// </summary>
        public static string GetSongNameFromFormerName(string formerName)
        {
            AssertFormerSongName(formerName);
            foreach (var kvp in songFormerNames)
            {
                if (kvp.Value.Contains(formerName))
                {
                    return kvp.Key;
                }
            }
            return null;
        }
        public static Song GetRegisteredSong(string name)
        {
            return AssertSong(name);
        }
        public static bool IsSongNameRegistered(string name)
        {
            return registeredSongNames.ContainsKey(name);
        }
        public static bool PlaySong(SongStateInfo songStateInfo)
        {
            return PlaySong(songStateInfo, 0);
        }
        public static bool PlaySong(SongStateInfo songStateInfo, int fadeInDuration)
        {
            if (songStateInfo == null)
            {
                throw new ArgumentNullException("songStateInfo");
            }
            return PlaySong(songStateInfo.SongName, songStateInfo.IsRepeating, songStateInfo.PlayPosition.Ticks, fadeInDuration);
        }
        public static bool PlaySong(string name, bool looped)
        {
            return PlaySong(name, looped, 0, 0);
        }
        /// <summary>
        /// Returns false for an unregistered name. A song that is already playing is not restarted;
        /// only the fade and the repeat flag are applied to it.
        /// </summary>
        public static bool PlaySong(string name, bool looped, long playPosition, int fadeInDuration)
        {
            if (!IsSongNameRegistered(name))
            {
                return false;
            }
            var alreadyPlaying = CurrentSong?.Name == name && MusicState == MediaState.Playing;
            var song = GetRegisteredSong(name);
            // A negative position picks a random whole-second start, drawn through
            // GameHelper.RandomNext over the first half of the song's duration.
            if (playPosition < 0)
            {
                var val = (int)GameHelper.RandomNext(0d, song.Duration.TotalSeconds / 2d);
                var t = new TimeSpan(0, 0, val);
                playPosition = t.Ticks;
            }
            // With fadeInDuration 0 this sets the music master volume straight to 1.
            FadeIn(MasterVolume.Music, fadeInDuration);
            TimeSpan startTime;
            // A position of zero or one past the song's end starts from the beginning.
            if (playPosition > 0 && playPosition <= song.Duration.Ticks)
            {
                startTime = new TimeSpan(playPosition);
            }
            else
            {
                startTime = new TimeSpan(0);
            }
            MediaPlayer.IsRepeating = looped;
            if (!alreadyPlaying)
            {
                MediaPlayer.Play(song, startTime);
            }
            return true;
        }
        /// <summary>
        /// The song must be registered and the former name non-blank; registering the same former
        /// name twice keeps a single entry.
        /// </summary>
        public static void RegisterSongFormerName(string songName, string formerName)
        {
            AssertSong(songName);
            AssertFormerSongName(formerName);
            if (!songFormerNames.TryGetValue(songName, out _))
            {
                songFormerNames[songName] = new List<string>();
            }
            if (!songFormerNames[songName].Contains(formerName))
            {
                songFormerNames[songName].Add(formerName);
            }
        }
        /// <summary>
        /// Loads from MusicPath when that is set but registers under the plain name; Dictionary.Add
        /// throws for a name already registered, after the load has run.
        /// </summary>
        public static void RegisterSong(string name)
        {
            var modifiedName = name;
            if (!string.IsNullOrWhiteSpace(MusicPath))
            {
                modifiedName = Path.Combine(MusicPath, modifiedName);
            }
            var song = TinyGame.Instance.Content.Load<Song>(modifiedName);
            registeredSongNames.Add(name, song);
        }
        public static Song CurrentSong => MediaPlayer.Queue.ActiveSong;
        /// <summary>
        /// While music plays, this reports the direction of the last started tween from its start
        /// and end values, whether or not that tween is still running.
        /// </summary>
        public static FadeState MusicFadeState
        {
            get
            {
                if (MusicState != MediaState.Playing)
                {
                    return FadeState.None;
                }
                return masterMusicVolumeTween.StartValue > masterMusicVolumeTween.EndValue ? FadeState.Out : FadeState.In;
            }
        }
        /// <summary>
        /// Reports Paused while any PauseMusic is outstanding, because the player itself was
        /// stopped.
        /// </summary>
        public static MediaState MusicState => pauseMusicCount > 0 ? MediaState.Paused : MediaPlayer.State;
        #endregion
        #region Sound
        /// <summary>
        /// Pairs each instance with its own linear volume tween; an instance has at most one entry
        /// because FadeSound removes any earlier one first.
        /// </summary>
        private static readonly List<Tuple<SoundCueInstance, FloatTween>> fadingSounds = new List<Tuple<SoundCueInstance, FloatTween>>();
        private static readonly List<SoundCue> soundCues = new List<SoundCue>();
        /// <summary>
        /// Prefixes the folder for the category when its path is set, e.g. "step" in FX becomes
        /// Path.Combine(FXPath, "step"); other categories or blank paths leave the name unchanged.
        /// </summary>
        public static string EncodeSoundAssetName(string name, SoundCategory category)
        {
            if (category == SoundCategory.FX && !string.IsNullOrWhiteSpace(FXPath))
            {
                name = Path.Combine(FXPath, name);
            }
            else if (category == SoundCategory.Ambience && !string.IsNullOrWhiteSpace(AmbiencePath))
            {
                name = Path.Combine(AmbiencePath, name);
            }
            else if (category == SoundCategory.Voice && !string.IsNullOrWhiteSpace(VoicePath))
            {
                name = Path.Combine(VoicePath, name);
            }
            return name;
        }
        /// <summary>
        /// Replaces any fade already running on the instance. A fade in starts from zero; a fade
        /// out whose target is not below the current volume adds nothing, though the earlier fade
        /// is still cancelled. Example: at 0.6, a 500 ms fade out tweens 0.6 to 0 linearly, and
        /// UpdateSounds stops the instance when the tween ends.
        /// </summary>
        internal static void FadeSound(SoundCueInstance instance, FadeMode fadeMode, int duration, float endVolume)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            if (duration <= 0)
            {
                throw new ArgumentOutOfRangeException("duration", "Value must be greater than zero.");
            }
            StopFadingSound(instance);
            if (fadeMode == FadeMode.In)
            {
                instance.Volume = 0f;
            }
            else if (fadeMode == FadeMode.Out && endVolume >= instance.Volume)
            {
                return;
            }
            var tween = new FloatTween();
            tween.Start(TweenStyle.Linear, instance.Volume, endVolume, duration);
            fadingSounds.Add(new Tuple<SoundCueInstance, FloatTween>(instance, tween));
        }
        public static void FadeIn(MasterVolume masterVolume, int duration)
        {
            FadeIn(masterVolume, duration, 1f);
        }
        /// <summary>
        /// A final volume of 0 or less is ignored; otherwise the fade always starts from silence.
        /// </summary>
        public static void FadeIn(MasterVolume masterVolume, int duration, float finalVolume)
        {
            const int minValue = 0;
            if (finalVolume <= minValue)
            {
                return;
            }
            FadeCore(masterVolume, duration, minValue, finalVolume);
        }
        public static void FadeOut(MasterVolume masterVolume, int duration)
        {
            FadeOut(masterVolume, duration, 0f);
        }
        /// <summary>
        /// Music fades out only while MediaPlayer is playing, and nothing happens when the target
        /// is not below the current master volume.
        /// </summary>
        public static void FadeOut(MasterVolume masterVolume, int duration, float finalVolume)
        {
            if (masterVolume == MasterVolume.Music)
            {
                if (MediaPlayer.State != MediaState.Playing)
                {
                    return;
                }
            }
            var masterVolumeValue = masterVolume == MasterVolume.Music ? MusicMasterVolume : SoundMasterVolume;
            if (finalVolume >= masterVolumeValue)
            {
                return;
            }
            FadeCore(masterVolume, duration, masterVolumeValue, finalVolume);
        }
        /// <summary>
        /// Any category other than FX and Ambience is scaled by VoiceVolume.
        /// </summary>
        public static float GetBaseVolume(SoundCategory category, float volume)
        {
            if (category == SoundCategory.FX)
            {
                return volume * FXVolume;
            }
            if (category == SoundCategory.Ambience)
            {
                return volume * AmbienceVolume;
            }
            return volume * VoiceVolume;
        }
        private static int IndexOfFadingSound(SoundCueInstance instance)
        {
            for (int i = 0; i < fadingSounds.Count; i++)
            {
                if (fadingSounds[i].Item1 == instance)
                {
                    return i;
                }
            }
            return -1;
        }
        internal static void RegisterSoundCue(SoundCue soundCue)
        {
            if (soundCue == null)
            {
                throw new ArgumentNullException("soundCue");
            }
            if (!soundCues.Contains(soundCue))
            {
                soundCues.Add(soundCue);
            }
        }
        public static bool MuteSpeechBubbles { get; set; }
        public static FadeState SoundFadeState
        {
            get
            {
                if (!masterSoundVolumeTween.IsRunning)
                {
                    return FadeState.None;
                }
                return masterSoundVolumeTween.StartValue > masterSoundVolumeTween.EndValue ? FadeState.Out : FadeState.In;
            }
        }
        /// <summary>
        /// Removes the instance's fade and leaves its volume wherever the tween last put it.
        /// </summary>
        internal static void StopFadingSound(SoundCueInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            var index = IndexOfFadingSound(instance);
            if (index != -1)
            {
                fadingSounds.RemoveAt(index);
            }
        }
        internal static void UnregisterSoundCue(SoundCue soundCue)
        {
            if (soundCue == null)
            {
                throw new ArgumentNullException("soundCue");
            }
            soundCues.Remove(soundCue);
        }
        public static void ResetMasterVolumes()
        {
            MusicMasterVolume = 1f;
            SoundMasterVolume = 1f;
        }
        #endregion
        #region Update
        private static void UpdateMusic(GameTime gameTime)
        {
            // Nothing advances while music is stopped or a pause is outstanding.
            if (MusicState != MediaState.Playing || pauseMusicCount > 0)
            {
                return;
            }
            if (masterMusicVolumeTween.State == RunningState.Running)
            {
                masterMusicVolumeTween.Update(gameTime);
                MusicMasterVolume = masterMusicVolumeTween.CurrentValue;
                // A completed fade to zero stops the song and clears any saved state.
                if (!masterMusicVolumeTween.IsRunning && masterMusicVolumeTween.EndValue == 0f)
                {
                    StopSong();
                }
            }
            MediaPlayer.Volume = MusicVolume * MusicMasterVolume;
        }
        private static void UpdateSounds(GameTime gameTime)
        {
            if (masterSoundVolumeTween.State == RunningState.Running)
            {
                masterSoundVolumeTween.Update(gameTime);
                SoundMasterVolume = masterSoundVolumeTween.CurrentValue;
            }
            if (fadingSounds.Count > 0)
            {
                // Walks backwards so finished fades can be removed inside the loop.
                for (int i = fadingSounds.Count - 1; i >= 0; i--)
                {
                    var tuple = fadingSounds[i];
                    tuple.Item2.Update(gameTime);
                    tuple.Item1.Volume = tuple.Item2.CurrentValue;
                    if (!tuple.Item2.IsRunning)
                    {
                        // A fade that ends at zero stops its instance, unless that instance was
                        // disposed in the meantime.
                        if (tuple.Item1.Volume == 0f && !tuple.Item1.IsDisposed)
                        {
                            tuple.Item1.Stop();
                        }
                        fadingSounds.RemoveAt(i);
                    }
                }
            }
        }
        internal static void Update(GameTime gameTime)
        {
            SoundCue.UpdateLockList(gameTime);
            UpdateMusic(gameTime);
            UpdateSounds(gameTime);
        }
        #endregion
    }
}
