/*
 * Wraps one SoundEffectInstance for a cue's variation and keeps an unscaled volume, writing the
 * category-scaled value to the underlying instance whenever that volume changes. Play throws once
 * the wrapper is disposed; the other operations are then ignored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace TinyEngine
{
    public sealed class SoundCueInstance : IDisposable
    {
        private readonly SoundEffectInstance instance;
        /// <summary>
        /// Unscaled volume in 0 to 1; the underlying instance receives this times the cue's
        /// category volume.
        /// </summary>
        private float volume;
        internal SoundCueInstance(SoundCue soundCue, SoundEffect soundEffect)
        {
            SoundCue = soundCue;
            instance = soundEffect.CreateInstance();
            // Duration in whole milliseconds, clamped so a very long sound cannot overflow int.
            Duration = (int)Math.Min(soundEffect.Duration.TotalMilliseconds, int.MaxValue);
            // Going through the Volume setter also runs Invalidate, so a new instance starts at
            // the category-scaled cue volume.
            Volume = SoundCue.Volume;
        }
        private void AssertNotDisposed()
        {
            if (IsDisposed)
            {
                var name = SoundCue.Name;
                throw new ObjectDisposedException(name, "The " + name + " object was used after being disposed.");
            }
        }
        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
            if (!IsDisposed)
            {
                instance.Apply3D(listener, emitter);
            }
        }
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            instance.Dispose();
            IsDisposed = true;
        }
        public void FadeIn(int duration)
        {
            if (!IsDisposed)
            {
                // Fades up to the unscaled cue volume, which Volume then
                // scales by the category.
                SoundEngine.FadeSound(this, FadeMode.In, duration, SoundCue.Volume);
            }
        }
        /// <summary>
        /// SoundEngine.FadeSound adds no fade when Volume is already zero.
        /// </summary>
        public void FadeOut(int duration)
        {
            if (!IsDisposed)
            {
                SoundEngine.FadeSound(this, FadeMode.Out, duration, 0f);
            }
        }
        /// <summary>
        /// Has no IsDisposed guard; SoundCue.Invalidate calls it for every slot when a category
        /// volume changes.
        /// </summary>
        public void Invalidate()
        {
            instance.Volume = SoundEngine.GetBaseVolume(SoundCue.Category, volume);
        }
        public void Pause()
        {
            if (!IsDisposed)
            {
                instance.Pause();
            }
        }
        public void Play()
        {
            AssertNotDisposed();
            instance.Play();
        }
        /// <summary>
        /// Restores the cue's configured volume, e.g. after a fade left it lower.
        /// </summary>
        public void ResetVolume()
        {
            if (!IsDisposed)
            {
                Volume = SoundCue.Volume;
            }
        }
        public void Resume()
        {
            if (!IsDisposed)
            {
                instance.Resume();
            }
        }
        public void Stop()
        {
            if (!IsDisposed)
            {
                instance.Stop();
            }
        }
        public override string ToString()
        {
            return SoundCue.ToString();
        }
        public SoundCue SoundCue { get; private set; }
        public SoundState State { get { return instance.State; } }
        public float Volume
        {
            get { return volume; }
            set
            {
                // Clamping keeps tween values and callers from pushing the volume outside 0 to 1.
                volume = MathHelper.Clamp(value, 0f, 1f);
                Invalidate();
            }
        }
        public int Duration { get; private set; }
        public bool IsDisposed { get; private set; }
        public bool IsLooped { get { return instance.IsLooped; } set { instance.IsLooped = value; } }
        public bool IsPlaying { get { return State == SoundState.Playing; } }
        public float Pan { get { return instance.Pan; } set { instance.Pan = value; } }
        public float Pitch { get { return instance.Pitch; } set { instance.Pitch = value; } }
    }
}
