/*
 * Gives each configured Sound its own AudioSource on this GameObject and plays or stops them by
 * name. A manager flagged as global becomes the shared static instance and is kept across scene
 * loads, while any later global copy destroys itself.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
    public static AudioManager instance;
    public bool isGlobalAudioManager;
    public Sound[] sounds;

    void Awake() {
        if (isGlobalAudioManager == true) {
            if (instance == null) {
                instance = this;
                DontDestroyOnLoad(this);
            } else {
                Destroy(gameObject);
                // Destroy only takes effect at the end of the frame, so this return is what keeps
                // a duplicate from still adding AudioSources below.
                return;
            }
        }

        foreach (Sound sound in sounds) {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.playOnAwake = false;

            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
            sound.source.loop = sound.loop;
            sound.source.priority = sound.priority;
            sound.source.spatialBlend = sound.spatialBlend;
            sound.source.minDistance = sound.minDistance;
            sound.source.maxDistance = sound.maxDistance;
            sound.source.rolloffMode = sound.rollOff;
            sound.source.dopplerLevel = 0.00f;
        }
    }

    public void Play(string name) {
        // Array.Find returns the first Sound whose name matches, so a second Sound with the same
        // name can never be played this way; an unknown name only logs a warning.
        Sound s = System.Array.Find(sounds, sound => sound.name == name);

        if (s == null) {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        s.source.Play();
    }

    public void Stop(string name) {
        Sound s = System.Array.Find(sounds, sound => sound.name == name);

        if (s == null) {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        s.source.Stop();
    }

    public void StopAllLoops() {
        foreach (Sound s in sounds) {
            if (s.loop == true)
                s.source.Stop();
        }
    }
}
