/*
 * Sound channel that gives each play a random pitch between pitchData.x and pitchData.y, unless
 * the caller passes a pitch explicitly.
 */
using UnityEngine;

public class RandomPitchSoundChannel : SoundChannel
{
    Vector2 pitchData;

    public RandomPitchSoundChannel(SoundManager parent, UnityEngine.Audio.AudioMixerGroup mixerGroup, Vector2 pitchData) : base (parent, mixerGroup) {
        this.pitchData = pitchData;
    }
    
    public override AudioSource Play (string audioClipPath, Vector3 position, bool isLooping){
        return Play (audioClipPath, position, isLooping, Random.Range(pitchData.x, pitchData.y));
    }

    public AudioSource Play (string audioClipPath, Vector3 position, bool isLooping, float pitch){
        AudioSource source = base.Play (audioClipPath, position, isLooping);
        // The pitch is set after base.Play, because base.Play resets pitch to 1.
        source.pitch = pitch;

        return source;
    }
}
