/*
 * A lazily created singleton wraps an audio engine, sound bank and wave bank loaded from fixed
 * content paths. One-shot positional cues are kept in a list, and Update re-applies their 3D
 * settings against a listener that follows the game camera, then disposes and prunes the finished
 * ones. Grouped sounds live in SoundCollection objects, which are driven through their own Play,
 * Pause and ResetSoundPositions. While in game or in the build menu, Update also feeds a
 * "MapRatio" variable to the current music cue, and it calls engine.Update last.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using LSystemSpace;

namespace LSystemSpace
{
    public class SoundManager
    {
        private static SoundManager instance;
        public SoundCollection friendlyProjectileSounds;
        public SoundCollection enemyProjectileSounds;
        public SoundCollection energyNodeSounds;
        public SoundCollection blackHoleSounds;
        public SoundCollection avatarSounds;
        public SoundCollection missileLauncherSounds;
        public SoundCollection missileSounds;

        public List<SoundCollection> soundCollections;
        public AudioListener listener;

        AudioEngine engine;
        public SoundBank soundBank;
        WaveBank waveBank;

        public static SoundManager Instance
        {
            get { return instance; }
        }


        /// <summary>
        /// Builds the instance only on the first call and returns the same object afterwards, so
        /// Instance stays null until this has run once.
        /// </summary>
        public static SoundManager CreateInstance()
        {
            if (instance == null)
            {
                instance = new SoundManager();
            }
            return instance;
        }


        public Cue music;
        public string currentSong = "";


        List<SoundInfo> sounds3D;

        /// <summary>
        /// The engine is created before the banks because both banks are constructed against it.
        /// Every collection is also added to soundCollections, the list that ResetSoundPositions,
        /// Update and both pause methods iterate.
        /// </summary>
        SoundManager()
        {
            engine = new AudioEngine("Content\\Audio\\lsystemsounds.xgs");
            soundBank = new SoundBank(engine, "Content\\Audio\\Sound Bank.xsb");
            waveBank = new WaveBank(engine, "Content\\Audio\\Wave Bank.xwb");

            friendlyProjectileSounds = new SoundCollection("friendlyprojectile", soundBank, 8, true, false, true, false);
            enemyProjectileSounds = new SoundCollection("enemyprojectile", soundBank, 8, true, false, true, false);
            energyNodeSounds = new SoundCollection("energynode", soundBank, 4, false, false, false, false);
            blackHoleSounds = new SoundCollection("blackhole", soundBank, 4, false, true, false, false);
            avatarSounds = new SoundCollection("avatar", soundBank, 1, false, false, false, true);
            missileLauncherSounds = new SoundCollection("missilelauncher", soundBank, 2, false, true, false, false);
            missileSounds = new SoundCollection("missile", soundBank, 2, false, false, false, false);


            soundCollections = new List<SoundCollection>();
            soundCollections.Add(friendlyProjectileSounds);
            soundCollections.Add(enemyProjectileSounds);
            soundCollections.Add(avatarSounds);
            soundCollections.Add(blackHoleSounds);
            soundCollections.Add(energyNodeSounds);
            soundCollections.Add(missileLauncherSounds);
            soundCollections.Add(missileSounds);

            sounds3D = new List<SoundInfo>();

            listener = new AudioListener();

            // Applies the stored settings volumes, which needs the engine created above.
            UpdateVolumes();
        }


        public void ResetSoundPositions()
        {
            foreach (SoundCollection sc in soundCollections)
            {
                sc.ResetSoundPositions();
            }
        }


        /// <summary>
        /// The cue gets its 3D position before Play, so it starts already placed. It is tracked in
        /// sounds3D so that Update keeps re-applying its position and later disposes it.
        /// </summary>
        public void PlaySound(string soundName, Vector3 pos)
        {
            SoundInfo si = new SoundInfo();
            Cue c = soundBank.GetCue(soundName);

            si.emitter.Position = pos;
            c.Apply3D(listener, si.emitter);
            c.Play();

            si.sound = c;
            sounds3D.Add(si);
        }


        /// <summary>
        /// Plays with no Apply3D and is not tracked, so this manager never repositions or disposes
        /// it.
        /// </summary>
        public void PlayUISound(string soundName)
        {
            Cue c = soundBank.GetCue(soundName);
            c.Play();
        }


        public void Update()
        {
            listener.Position = LSystemGame.instance.camerapos;
            // Forward is unit Z rotated by the camera yaw and pitch, with roll fixed at zero.
            listener.Forward = Vector3.Transform(Vector3.UnitZ, Matrix.CreateFromYawPitchRoll(LSystemGame.instance.cameraYaw, LSystemGame.instance.cameraPitch, 0.0f));

            for (int i = 0; i < sounds3D.Count; ++i)
            {
                // A stopped cue is disposed here, and the IsDisposed check later in the same pass
                // removes it. Decrementing i keeps the element that shifted into slot i from being
                // skipped.
                if (sounds3D[i].sound.IsStopped)
                {
                    sounds3D[i].sound.Dispose();
                }
                // Resuming here means a Pause() on one-shot cues lasts only until the next Update.
                if (sounds3D[i].sound.IsPaused)
                {
                    sounds3D[i].sound.Resume();
                }

                if (sounds3D[i].sound.IsDisposed)
                {
                    sounds3D.RemoveAt(i);
                    --i;
                    continue;
                }

                if (!sounds3D[i].sound.IsStopped)
                {
                    sounds3D[i].sound.Apply3D(listener, sounds3D[i].emitter);
                }
            }

            foreach (SoundCollection sc in soundCollections)
                sc.Play();

            if (LSystemGame.instance.uiMode == LSystemGame.UIMode.InGame || LSystemGame.instance.uiMode == LSystemGame.UIMode.BuildMenu)
            {
                float dist = 0.0f;

                if (LSystemGame.instance.mapMode)
                {
                    dist = LSystemGame.instance.zoomFromGameDistance;
                }
                else
                {
                    dist = LSystemGame.instance.zoomFromMapDistance;
                }
                // Example: when dist equals GAME_DISTANCE the ratio is 0, and when dist equals
                // maxDistanceFromCenter * 1.75 the ratio is 1. This needs PlaySong to have set
                // music beforehand.
                music.SetVariable("MapRatio", (dist - LSystemGame.GAME_DISTANCE) / (LSystemGame.instance.maxDistanceFromCenter * 1.75f - LSystemGame.GAME_DISTANCE));
            }

            // Called after all cue changes made earlier in this frame.
            engine.Update();
        }


        /// <summary>
        /// Disposes each live tracked cue but leaves it in the list; the IsDisposed check in Update
        /// removes it later.
        /// </summary>
        public void FlushSounds()
        {
            for (int i = 0; i < sounds3D.Count; ++i)
            {
                if (!sounds3D[i].sound.IsDisposed)
                {
                    sounds3D[i].sound.Dispose();
                }
            }
        }


        /// <summary>
        /// Pauses the playing one-shot cues and every collection.
        /// </summary>
        public void Pause()
        {
            for (int i = 0; i < sounds3D.Count; ++i)
            {
                if (sounds3D[i].sound.IsPlaying)
                {
                    sounds3D[i].sound.Pause();
                }
            }
            foreach (SoundCollection sc in soundCollections)
                sc.Pause();
        }


        /// <summary>
        /// Pauses only the collections, so the one-shot cues keep playing.
        /// </summary>
        public void PauseContinuousSounds()
        {
            foreach (SoundCollection sc in soundCollections)
                sc.Pause();
        }


        public void UpdateVolumes()
        {
            SetSoundVolume(Settings.Instance.SOUND_VOLUME);
            SetMusicVolume(Settings.Instance.MUSIC_VOLUME);
        }


        /// <summary>
        /// The category names "Default" and "Music" must exist in the engine's settings file.
        /// </summary>
        public void SetSoundVolume(float v)
        {
            engine.GetCategory("Default").SetVolume(v);
        }


        public void SetMusicVolume(float v)
        {
            engine.GetCategory("Music").SetVolume(v);
        }

        
        /// <summary>
        /// Asking for the song already playing does nothing. A different name fetches and starts a
        /// new cue, and the earlier cue is left untouched by this method.
        /// </summary>
        public void PlaySong(string songName)
        {
            if (currentSong != songName)
            {
                music = soundBank.GetCue(songName);
                music.Play();
                currentSong = songName;
            }
        }
    }


    /// <summary>
    /// Pairs a cue with its own emitter, created for each instance so every tracked sound holds an
    /// independent position.
    /// </summary>
    public class SoundInfo
    {
        public Cue sound;
        public AudioEmitter emitter = new AudioEmitter();

        public SoundInfo()
        {
            
        }
    }
}
