/*
 * Two-line on-screen message singleton. Show and Show2 each set their own Text, activate it and
 * restart that line's two-second hide coroutine, so a new message resets the timer. An unassigned
 * Text field falls back to the Text component on this object. HideAll hides both lines at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Notifications : MonoBehaviour
{
    public Text notificationText;
    public Text notificationText2;

    static Notifications instance;

    private void Awake() {
        instance = this;
    }

	public static void Show(string text){
		if(!instance.notificationText)
			instance.notificationText = instance.GetComponent<Text>();
		
		//Reset timer and say text
		instance.StopCoroutine("HideInSeconds");
		instance.notificationText.text = text;

		instance.notificationText.gameObject.SetActive(true);
		// The coroutine is started by name so that StopCoroutine("HideInSeconds") can cancel the
		// previous timer.
		instance.StartCoroutine("HideInSeconds", 2.0f);
	}

	public static void Show2(string text){
		if(!instance.notificationText2)
			instance.notificationText2 = instance.GetComponent<Text>();
		
		//Reset timer and say text
		instance.StopCoroutine("HideInSeconds2");
		instance.notificationText2.text = text;
		instance.notificationText2.gameObject.SetActive(true);
		instance.StartCoroutine("HideInSeconds2", 2.0f);
	}

	private IEnumerator HideInSeconds(float timeout){
		yield return new WaitForSeconds(timeout);
		notificationText.gameObject.SetActive(false);
	}

	private IEnumerator HideInSeconds2(float timeout){
		yield return new WaitForSeconds(timeout);
		notificationText2.gameObject.SetActive(false);
	}

    public static void HideAll(){
        instance.notificationText.gameObject.SetActive(false);
        instance.notificationText2.gameObject.SetActive(false);
    }
}
