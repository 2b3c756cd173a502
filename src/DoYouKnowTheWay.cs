/*
 * Plays the announcer clip at this object's position the first time a Player-tagged collider
 * enters its trigger.
 */
using UnityEngine;

public class DoYouKnowTheWay : MonoBehaviour
{
	bool isPlayed;
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player" && !isPlayed) {
			isPlayed = true;
			SoundManager.SFX.Play("Announcer/DoYouKnow", transform.position);
		}
	}
}
