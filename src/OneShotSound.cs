/*
 * Plays short sound effects through one persistent instance that keeps the object's AudioSource
 * components. At startup it loads clips from the "Sound" and "CompanySound" resource folders into
 * a name-keyed table, leaving out Sound clips whose names BackgroundMusic already holds. Callers
 * either play a clip by name through Play or fire a named event through PlayEvent, which plays one
 * step of each simultaneous config and remembers per config which step comes next. A fixed set of
 * clip names goes to the second AudioSource and all other names to the first, while Stop and
 * IsPlaying look only at the first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// One shot sound playing. This GameObject must be a singleton.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class OneShotSound : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; other scripts reach the player through this static.
    /// </summary>
    public static OneShotSound instance;

    /// <summary>
    /// Cached once in Awake; Play uses index 0 and index 1, so the object needs at least two
    /// AudioSource components.
    /// </summary>
    AudioSource[] audioSources;
    Dictionary<string, AudioClip> oneShotSounds;

    public Name_AudioEvent oneShotSoundsEvents;

    /// <summary>
    /// Next step index per "event_config" key, created at 0 on first use and kept for the life of
    /// the object.
    /// </summary>
    Dictionary<string, int> soundEventIndexes = new Dictionary<string, int>();

    private float timeToFinishPlay;

    void Awake()
    {
        // A second copy destroys its own GameObject, leaving the first instance and its cached
        // sources in place.
        if (instance == null)
        {
            instance = this;

            audioSources = GetComponents<AudioSource>();

        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        AudioClip[] companySounds = Resources.LoadAll<AudioClip>("CompanySound");
        AudioClip[] sounds = Resources.LoadAll<AudioClip>("Sound");
        // Reads BackgroundMusic.instance, so that instance must exist before this Start runs.
        oneShotSounds = new Dictionary<string, AudioClip>(companySounds.Length + sounds.Length - BackgroundMusic.instance.bgMusic.Count);
        for (int i = 0; i < sounds.Length; i++)
        {
            if (BackgroundMusic.instance.bgMusic.ContainsKey(sounds[i].name) == false) {

                oneShotSounds.Add(sounds[i].name, sounds[i]);
            }
           
        }
        for (int i = 0; i < companySounds.Length; i++)
        {
            // Company clips are added without the music filter; a name already in the table makes
            // Dictionary.Add throw.
            oneShotSounds.Add(companySounds[i].name, companySounds[i]);
        }
    }

    void Update()
    {
        if (timeToFinishPlay <= 0)
        {
            return;
            
        }
       
    }


    public void PlayEvent(string eventName)
    {
        // Unknown event names are only printed to the console.
        if (oneShotSoundsEvents.ContainsKey(eventName))
        {
            for (int i = 0; i < oneShotSoundsEvents[eventName].simultaneousConfigs.Length; i++)
            {
                PlayConfingEvent(eventName, i);
            }
            
        }
        else
        {
            print(eventName);
        }
    }

    void PlayConfingEvent(string eventName, int configIndex)
    {
        AudioConfig[] stepConfigs = oneShotSoundsEvents[eventName].simultaneousConfigs[configIndex].stepConfigs;
        string evntConfigName = eventName + "_" + configIndex.ToString();

        if (oneShotSoundsEvents.ContainsKey(eventName) && stepConfigs.Length > 0)
        {
            if (!soundEventIndexes.ContainsKey(evntConfigName))
            {
                soundEventIndexes.Add(evntConfigName, 0);
            }
            // Steps advance round-robin: with three step configs, successive calls for "Hit_0"
            // play steps 0, 1, 2, then wrap back to 0.
            var evntIndex = soundEventIndexes[evntConfigName];

            AudioConfig audioConfig = stepConfigs[evntIndex];
            Play(audioConfig.audioClipId, audioConfig.volume, audioConfig.pitch);

            evntIndex++;

            if (evntIndex >= stepConfigs.Length)
            {
                evntIndex = 0;
            }


            soundEventIndexes[evntConfigName] = evntIndex;
        }
    }


    ///<summary>
    /// Play the audio file with the specified name. The name is the name of the file without extension.
    /// </summary>
    public void Play(string clipName, float volume = 1, float pitch = 1)
    {
        
        // Names not loaded in Start are ignored without any message.
        if (oneShotSounds.ContainsKey(clipName))
        {
            // Clips named here go to the second AudioSource, so Stop and IsPlaying do not see
            // them.
            if (clipName == "Surprised 1" || clipName == "Surprised 2" ||  clipName == "Surprised 3" || clipName == "Surprised 4" || clipName == "Happy 4" || clipName == "Happy 5" ||  clipName == "Happy 6" || clipName == "Happy 7" ||  clipName == "Happy 8" ||  clipName == "Relaxed 1" ||  clipName == "Relaxed 2" ||  clipName == "Relaxed 3" ||  clipName == "Relaxed 4" ||  clipName == "Dry 1" ||  clipName == "Dry 2" ||  clipName == "Dry 3")
            {
                audioSources[1].volume = volume;
                audioSources[1].pitch = pitch;
                audioSources[1].PlayOneShot(oneShotSounds[clipName]);
            }
            else
            {
             
          
                // Volume and pitch are set on the source itself rather than per clip, so they also
                // affect one-shots still playing on it.
                audioSources[0].volume = volume;
                
                audioSources[0].pitch = pitch;

                audioSources[0].PlayOneShot(oneShotSounds[clipName]);
            }
        }
    }

    public float GetSoundLength(string clipName)
    {
        // Throws KeyNotFoundException for a name not loaded in Start, unlike Play.
        return oneShotSounds[clipName].length;
    }


    public void Stop()
    {
        audioSources[0].Stop();
    }

    public bool IsPlaying
    {
        get { return audioSources[0].isPlaying; }
    }

}
