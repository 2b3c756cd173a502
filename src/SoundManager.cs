/*
 * Scene-wide audio hub. Awake creates the four static channels bound to their mixer groups, so no
 * channel can be used before it runs. The hub caches clips loaded from Resources by path and hands
 * out idle AudioSources from its own object, adding a new one when all are busy. Each frame it
 * destroys the holder objects of finished one-shot sources that channels registered in
 * detectPlayCompleted.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public enum SoundChannelType {
    BGM,
    SFX,
    Announcer,
    UI
}

public class SoundManager : MonoBehaviour
{
    public static RandomPitchSoundChannel SFX;
    public static SoundChannel UI;
    public static SoundChannel BGM;
    public static SoundChannel Ann;

    public AudioMixerGroup BGMMixerGroup;
    public AudioMixerGroup SFXMixerGroup;
    public AudioMixerGroup UIMixerGroup;
    public AudioMixerGroup AnnMixerGroup;

    public static SoundManager instance;

    [HideInInspector]
    public List<AudioSource> detectPlayCompleted = new List<AudioSource>();

    [HideInInspector]
    public Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

	void Awake()
	{
		instance = this;

        // Effects get a random pitch of 0.9 to 1.3.
        SFX = new RandomPitchSoundChannel(this, SFXMixerGroup, new Vector2(0.9f, 1.3f) );
        BGM = new SoundChannel(this, BGMMixerGroup);
        UI = new SoundChannel(this, UIMixerGroup);
        Ann = new SoundChannel(this, AnnMixerGroup);
	}
	
	public AudioSource GetAvailableAudioSource(){
		// Returns the first idle source. Because sources are only ever added here, the pool grows
		// to the peak number of simultaneous plays.
		foreach(AudioSource a in GetComponents<AudioSource>()){
			if(!a.isPlaying) return a;
		}
		
		return gameObject.AddComponent<AudioSource>();
	}

    public AudioClip GetClipFromPath(string path){
        if(!loadedClips.ContainsKey(path)){
            AudioClip clip = Resources.Load<AudioClip>(path);
            
            // A missing clip throws with its path and is not cached, so a later call tries the
            // load again.
            if(clip == null)
                throw new System.NullReferenceException(path + " does not exists!");

            loadedClips[path] = clip;
        }

        return loadedClips[path];
    }

    void Update()
    {
        //Disposal
        for(int i = 0; i < detectPlayCompleted.Count; i++){
            if(detectPlayCompleted[i]){
                if(!detectPlayCompleted[i].isPlaying){
                    Destroy(detectPlayCompleted[i].gameObject);
                    // Entries are nulled in place rather than removed, and the check above skips
                    // them afterwards.
                    detectPlayCompleted[i] = null;
                }
            }
        }
    }
}
