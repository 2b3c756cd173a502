/*
 * Adds a new AudioSource to this object, loads its clip from the Sound folder under Resources, and
 * turns off play-on-awake.
 */
using UnityEngine;

public abstract class AudioChannel : MonoBehaviour 
{
	private AudioSource GetClipFromName(string name){
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = (AudioClip)Resources.Load ("Sound/" + name);
		source.playOnAwake = false;
		return source;
	}
}
