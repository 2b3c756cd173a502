/*
 * Plays one of SoundPaths by index on the selected channel. BGM crossfades into it. SFX plays at
 * this object's position with random pitch. Announcer and UI play at the sound manager's position.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public SoundChannelType SoundChannel;
    public string[] SoundPaths;

    /// <summary>
    /// The index must be within SoundPaths.
    /// </summary>
    void DoPlaySound(int index){
        switch(SoundChannel){
		case SoundChannelType.BGM:
            SoundManager.BGM.FadeInto(SoundPaths[index]);
			break;

		case SoundChannelType.SFX:
			SoundManager.SFX.Play(SoundPaths[index], transform.position);
			break;

		case SoundChannelType.Announcer:
			SoundManager.Ann.Play(SoundPaths[index]);
			break;
                    
		case SoundChannelType.UI:
			SoundManager.UI.Play(SoundPaths[index]);
			break;
        }
    }
}
