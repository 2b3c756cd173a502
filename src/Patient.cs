/*
 * Infectable patient. On Start it finds its outline and the kill-cam overlay, then registers with
 * the NPCSpawner in its parents. The player starts SetIsInfected by name. It shows the kill cam
 * for five seconds and, after half a second, plays the infected animation, shows blood, reports to
 * the spawner and GameManager, and plays a sound. SetIsntInfected reverses the state and the
 * counts. DefaultColor is the outline colour restored when the player's aim moves away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Patient : MonoBehaviour 
{
    public Animator animator;
    public GameObject KillCam;
    public GameObject BloodSpatter;
    public cakeslice.Outline Outline;
    public int DefaultColor = 2;

    GameObject killCamImage;
    NPCSpawner spawner;
    bool isInfected;
    /// <summary>
    /// Static field shared by every patient, so it holds whichever patient most recently opened the
    /// kill cam.
    /// </summary>
    static Patient lastKillCam;

    private void Start() {
        Outline = GetComponent<cakeslice.Outline>();
        Outline.color = DefaultColor;
        
        // The overlay is found by its hierarchy path under GameManager.
        killCamImage = GameObject.Find("GameManager/KillCam");
        spawner = GetComponentInParent<NPCSpawner>();
        spawner.Register(this);
    }

    //Changing patients' state to infected
    IEnumerator SetIsInfected(){
        // The flag is set before the yield, so a repeat start during the half-second wait does
        // nothing.
        if(!isInfected){
            isInfected = true;
            // The outline colour index switches from 2 to 1 once infected.
            DefaultColor = 1;

            StartCoroutine(ShowKillCam());

            yield return new WaitForSeconds(0.5f);
            animator.SetBool("IsInfected", true);
            BloodSpatter.SetActive(true);
            
            spawner.UpdateStatus(this, true);
            GameManager.DonePatient();
            SoundManager.SFX.Play("Sounds/Enemies/Vomit", transform.position);
        }
    }
    //Activating kill cam effect
    IEnumerator ShowKillCam() {
        KillCam.SetActive(true);
        killCamImage.GetComponent<RawImage>().enabled = true;
        lastKillCam = this;
        yield return new WaitForSeconds(5.0f);
        KillCam.SetActive(false);
        // Overlapping infections share the same image, so only the newest view's timer hides it.
        if(lastKillCam == this) killCamImage.GetComponent<RawImage>().enabled = false;
    }

    public void SetIsntInfected(){
        // Does nothing unless the patient is infected, so the counts are never decremented for a
        // healthy patient.
        if(isInfected){
            isInfected = false;
            DefaultColor = 2;
            animator.SetBool("IsInfected", false);
            BloodSpatter.SetActive(false);
            spawner.UpdateStatus(this, false);
            GameManager.UndonePatient();
        }
    }
}
