// Stand-in for the XNA Framework 3.1: XACT audio as a silent device. No files are read; cues keep their play state.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions { AsAuthored }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile)
        {
        }

        public void Update()
        {
        }

        public AudioCategory GetCategory(string name) => new AudioCategory();
    }

    public struct AudioCategory
    {
        public void SetVolume(float volume)
        {
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine engine, string waveBankFile)
        {
        }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine engine, string soundBankFile)
        {
        }

        public Cue GetCue(string name) => new Cue(name);
    }

    public class Cue : IDisposable
    {
        public string Name { get; }
        public bool IsPrepared { get; private set; } = true;
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsStopped { get; private set; }
        public bool IsDisposed { get; private set; }

        internal Cue(string name)
        {
            Name = name;
        }

        /// <summary>
        /// This stub allows a cue to be played again, while XNA throws InvalidOperationException
        /// when a cue that has already been played is played again.
        /// </summary>
        public void Play()
        {
            IsPrepared = false;
            IsPlaying = true;
        }

        public void Pause() => IsPaused = IsPlaying;
        public void Resume() => IsPaused = false;

        public void Stop(AudioStopOptions options)
        {
            IsPrepared = IsPlaying = IsPaused = false;
            IsStopped = true;
        }

        public void Dispose()
        {
            Stop(AudioStopOptions.AsAuthored);
            IsDisposed = true;
        }

        public void SetVariable(string name, float value)
        {
        }

        /// <summary>
        /// This stub ignores the position, whereas XNA applies the emitter and listener to the
        /// cue's 3D sound.
        /// </summary>
        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }

    public class AudioListener
    {
        public Vector3 Position;
        public Vector3 Forward;
    }

    public class AudioEmitter
    {
        public Vector3 Position;
    }
}
