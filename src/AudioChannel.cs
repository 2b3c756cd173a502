using UnityEngine;

public abstract class AudioChannel : MonoBehaviour 
{
	private AudioSource GetClipFromName(string name){
		// AudioSource is a component and must come from AddComponent, not new.
		return new AudioSource() {
			clip = (AudioClip)Resources.Load ("Sound/" + name), 
			playOnAwake = false
		};
	}
}
