namespace LSystemSpace
{
    //This class allows you to define a Cue that will always play the N<>scale XACT Variable.
    //This class will update the sound effects that it contains when Update() is called.
    //specifically it will find the n closest Entities that are of the right type to this particular
    //collection and set variables within those sounds that it is playing.
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;


    /// <summary>
    /// Holds numSounds slots, each pairing one cue and emitter with one of the nearest entities
    /// reported through CheckEntity since the last ResetSoundPositions.
    /// </summary>
    public class SoundCollection
    {
        public Entity[] closestEntities;
        public Dictionary<Entity, int> lastIndexes;
        public float[] distances;
        public float[] volumes;
        public Cue[] sounds;
        public AudioEmitter[] emitters;
        public int numSounds;
        public SoundBank soundBank;
        public bool useScale;
        public bool healthVolume;
        public bool speedLowPass;

        public bool opacityVolume;

        public SoundCollection(string cueName, SoundBank soundBank, int numSounds,
            bool useScale, bool healthVolume, bool opacityVolume, bool speedLowPass)
        {
            this.useScale = useScale;
            this.numSounds = numSounds;
            this.soundBank = soundBank;
            this.healthVolume = healthVolume;
            this.speedLowPass = speedLowPass;
            this.opacityVolume = opacityVolume;
            this.sounds = new Cue[numSounds];
            this.emitters = new AudioEmitter[numSounds];
            this.closestEntities = new Entity[numSounds];
            this.distances = new float[numSounds];
            this.volumes = new float[numSounds];
            this.lastIndexes = new Dictionary<Entity, int>();
            for (int i = 0; i < numSounds; i++)
            {
                this.sounds[i] = soundBank.GetCue(cueName);
                this.emitters[i] = new AudioEmitter();
            }
        }

        /// <summary>
        /// Empties every slot. Call this before the frame's CheckEntity calls, or last frame's
        /// entities stay in the slots and keep their distances.
        /// </summary>
        public void ResetSoundPositions()
        {
            for (int i = 0; i < numSounds; i++)
            {
                closestEntities[i] = null;
            }
        }
        //this function will called multiple times per frame, one time for each Entity that needs to be checked to see
        //if it should be close enough to be noticable
        public void CheckEntity(Entity entity)
        {
            // Squared distance is only compared with other squared distances, so the nearest-first
            // order is the same as with true distances.
            float distance = Vector3.DistanceSquared(entity.vertex.Position, LSystemGame.instance.camerapos);
            int indexToReplace = 0;
            // Starts at zero, so a full collection only takes a new entity when it is closer than
            // the farthest stored one.
            float greatestDistance = 0f;
            for (int i = 0; i < numSounds; i++)
            {
                if (closestEntities[i] == null)
                {
                    closestEntities[i] = entity;
                    distances[i] = distance;
                    if (healthVolume)
                    {
                        if (!LSystemGame.instance.multiplayerMode)
                            volumes[i] = ((StrongEntity)entity).health / ((StrongEntity)entity).maxHealth;
                        else
                            volumes[i] = ((StrongEntity)entity).fHealth.ToFloat() / ((StrongEntity)entity).maxHealth;
                    }
                    else if (opacityVolume)
                    {
                        // Alpha 0..255 maps to 0..1, e.g. 51 gives 0.2.
                        volumes[i] = ((float)entity.vertex.Color.A) / 255f;
                    }
                    // An empty slot takes the entity and returns, so the same entity cannot also
                    // replace a farther one in this call.
                    return;
                }
                else if (distances[i] > greatestDistance)
                {
                    greatestDistance = distances[i];
                    indexToReplace = i;
                }
            }
            //try to replace the furthest away entity with a closer one
            if (distance < greatestDistance)
            {
                distances[indexToReplace] = distance;
                closestEntities[indexToReplace] = entity;
                if (healthVolume)
                {
                    if (!LSystemGame.instance.multiplayerMode)
                        volumes[indexToReplace] = ((StrongEntity)entity).health / ((StrongEntity)entity).maxHealth;
                    else
                        volumes[indexToReplace] = ((StrongEntity)entity).fHealth.ToFloat() / ((StrongEntity)entity).maxHealth;
                }
                else if (opacityVolume)
                {
                    volumes[indexToReplace] = ((float)entity.vertex.Color.A) / 255f;
                }
            }
        }
        //this function must be called once per frame, after the updates are completed to make all of the sound effects play
        public void Play()
        {
            //for some reason it will switch which is closestEntity/distances/volume[] each frame
            //this essentially ensures that each of these arrays is stable
            for (int i = 0; i < numSounds; i++)
            {
                // Swaps an entity back into the slot it held last frame, so it keeps the same cue
                // and emitter instead of jumping between them.
                if (closestEntities[i] != null && lastIndexes.ContainsKey(closestEntities[i]))
                {
                    int lastIndex = lastIndexes[closestEntities[i]];
                    Entity tempEntity = closestEntities[i];
                    float tempDist = distances[i];
                    float tempVol = volumes[i];

                    closestEntities[i] = closestEntities[lastIndex];
                    distances[i] = distances[lastIndex];
                    volumes[i] = volumes[lastIndex];

                    closestEntities[lastIndex] = tempEntity;
                    distances[lastIndex] = tempDist;
                    volumes[lastIndex] = tempVol;
                }
            }


            for (int i = 0; i < numSounds; i++)
            {
                if (closestEntities[i] != null)
                {
                    if (sounds[i].IsStopped)
                    {
                        // A stopped cue cannot be played again, so a new one is fetched by the
                        // same name.
                        sounds[i] = soundBank.GetCue(sounds[i].Name);
                    }
                    emitters[i].Position = closestEntities[i].vertex.Position;
                    sounds[i].Apply3D(SoundManager.Instance.listener, emitters[i]);
                    if (this.useScale)
                    {
                        sounds[i].SetVariable("Note", (float)closestEntities[i].note);
                    }
                    if (this.healthVolume || this.opacityVolume)
                    {
                        sounds[i].SetVariable("Health", volumes[i]);
                    }
                    if (this.speedLowPass)
                    {
                        sounds[i].SetVariable("Speed", LSystemGame.instance.avatar.speed.Length());
                    }
                    // A fresh cue is prepared and gets Play; a cue paused by Pause gets Resume.
                    if (sounds[i].IsPrepared)
                    {
                        sounds[i].Play();
                    }
                    else if (sounds[i].IsPaused)
                    {
                        sounds[i].Resume();
                    }
                }
                else if (sounds[i].IsPlaying)
                {
                    // A slot without an entity stops its cue. AsAuthored lets the cue finish the
                    // way its sound bank defines.
                    sounds[i].Stop(AudioStopOptions.AsAuthored);
                }
            }
            // Records each entity's slot for the next frame's swap. Add throws if one entity sits
            // in two slots, so each entity must reach CheckEntity at most once per frame.
            this.lastIndexes.Clear();
            for (int i = 0; i < numSounds; i++)
            {
                if (closestEntities[i] != null)
                    this.lastIndexes.Add(closestEntities[i], i);
            }
        }

        /// <summary>
        /// Only pauses slots that hold an entity. The next Play resumes them.
        /// </summary>
        public void Pause()
        {
            for (int i = 0; i < numSounds; i++)
            {
                if (closestEntities[i] != null)
                {
                    if (sounds[i].IsPlaying)
                    {
                        sounds[i].Pause();
                    }
                }
            }
        }
    }
}
