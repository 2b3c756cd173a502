/*
 * One playback channel routed to an AudioMixerGroup. Play loads the clip through SoundManager's
 * cache. For any position other than the manager's, it creates a holder GameObject, and the
 * manager destroys the holder once a non-looping clip finishes. Otherwise Play reuses an idle
 * source on the manager. FadeInto crossfades: the previous source becomes fadeOutSource, the new
 * one starts silent, and Fade, run as a coroutine on the manager, shifts volume between them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class SoundChannel 
{
	SoundManager parent;
	AudioMixerGroup mixerGroup;

	AudioSource lastRequestedSource;

	AudioSource fadeOutSource;
	bool isCurrentlyFading;

    AudioSource bufferSource;
	
	public SoundChannel(SoundManager parent, AudioMixerGroup mixerGroup){
		this.parent = parent;
		this.mixerGroup = mixerGroup;
	}
	
	public AudioSource Play (string audioClipPath) {
		return Play (audioClipPath, parent.transform.position, false);
	}
	public AudioSource Play (string audioClipPath, Vector3 position) {
		return Play (audioClipPath, position, false);
	}
    public virtual AudioSource Play (string audioClipPath, Vector3 position, bool isLooping) {
		AudioClip audioClip = parent.GetClipFromPath(audioClipPath);
		
		AudioSource source;
		if(parent.transform.position != position){
			GameObject holder = new GameObject("Play at Location");
			source = holder.AddComponent<AudioSource>();
			holder.transform.position = position;
            
            //Need to clean them up
            if(!isLooping)
			    parent.detectPlayCompleted.Add(source);
		}else{
			source = parent.GetAvailableAudioSource ();
		}

        // Pooled sources may carry a pitch or a faded-out volume from earlier use.
        source.pitch = 1; //Reset
        source.volume = 1;
        source.loop = isLooping;
		
		source.outputAudioMixerGroup = mixerGroup;
		source.clip = audioClip;
		source.Play();
		
		// Every Play updates this field, which FadeInto and Fade treat as the incoming track.
		lastRequestedSource = source;
		
		return source;
	}

	public IEnumerator Fade(float delay){
        // The step is fixed when the fade starts. With delay 5 at 60 fps it is about 0.083, with a
        // wait of about 0.083 seconds, so roughly 12 steps take about one second. If delay *
        // deltaTime reaches 1, a single step finishes the fade.
        float step = Mathf.Lerp(0.0f, 1.0f, delay * Time.deltaTime);
		while(fadeOutSource.volume > 0){
			lastRequestedSource.volume += step;
			fadeOutSource.volume -= step;

			// Volume is clamped, so a step that overshoots still lands on exactly 0.
			if(fadeOutSource.volume == 0){
				isCurrentlyFading = false;
				fadeOutSource.Stop();
			}

			yield return new WaitForSeconds(delay * Time.deltaTime);
		}
	}

	public void FadeInto(string audioClipPath){
		FadeInto(audioClipPath, parent.transform.position, true, 5);
	}
	public void FadeInto(string audioClipPath, float delay){
		FadeInto(audioClipPath, parent.transform.position, true, delay);
	}
	public void FadeInto(string audioClipPath, bool isLooping, float delay){
		FadeInto(audioClipPath, parent.transform.position, isLooping, delay);
	}
	public void FadeInto(string audioClipPath, Vector3 position, bool isLooping, float delay){
		// An unfinished fade is completed at once. StopAllCoroutines then ends every coroutine
		// running on the manager, including those of other channels.
		if(isCurrentlyFading){
			lastRequestedSource.volume = 1;
			fadeOutSource.volume = 0;
			fadeOutSource.Stop();

			parent.StopAllCoroutines();
		}

		// With nothing playing there is nothing to fade out, so the new track just plays.
		if(!lastRequestedSource || !lastRequestedSource.isPlaying){
			Play(audioClipPath, position, isLooping);
			return;
		}

		isCurrentlyFading = true;
		// The currently playing source becomes the one faded out, and the next Play replaces
		// lastRequestedSource with the new track.
		fadeOutSource = lastRequestedSource;

		Play(audioClipPath, position, isLooping);
		// The new track starts silent and Fade raises it.
		lastRequestedSource.volume = 0;

		parent.StartCoroutine(Fade(delay));
	}

	public void StopAll(){
		if(lastRequestedSource) lastRequestedSource.Stop();
		if(fadeOutSource) fadeOutSource.Stop();
	}
}
