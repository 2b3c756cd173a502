/*
 * Manages one area's patients and its guard. Each Patient registers on Start, and UpdateStatus
 * records whether it is infected. When no guard exists and at least half the registered patients
 * are infected, Update instantiates the guard, plays the catch sound and fades to attack music.
 * The trigger shows or hides the guard, the vision overlay and the patient outlines as the player
 * enters or leaves.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NPCSpawner : MonoBehaviour 
{
    public GameObject GuardPrefab;
    public RawImage guardVision;
    public GameObject CurrentGuard;

    public List<Outline> outlines = new List<Outline>();
    Dictionary<Patient, bool> patientStatus = new Dictionary<Patient, bool>();
    
    void Update()
    {
        if(CurrentGuard == null){
            if(patientStatus.Count > 0){
                // Integer division sets the threshold. With 5 patients, 5 / 2 = 2 infected are
                // enough. With 4 patients, 2 are needed.
                if(patientStatus.Where(t => t.Value == true).Count() >= patientStatus.Count / 2){
                    SpawnGuard();
                }
            }
        }
    }

    void SpawnGuard(){
        AudioSource audio = SoundManager.SFX.Play("Sounds/Enemies/Catch", transform.position);
        audio.volume = 0.5f;

        // The guard is parented to the spawner's parent, not to the spawner.
        CurrentGuard = Instantiate(GuardPrefab, transform.position, Quaternion.identity, transform.parent);
        guardVision.enabled = true;
        StartCoroutine(FightMusic());
    }

    IEnumerator FightMusic(){
        // The music fade starts half a second after the catch sound.
        yield return new WaitForSeconds(0.5f);
        SoundManager.BGM.FadeInto("Music/Attack");
    }

    //Register patients
    public void Register(Patient patient){
        // Add throws if the same patient registers twice. Outlines stay hidden until the player
        // enters the area.
        patientStatus.Add(patient, false);
        patient.Outline.enabled = false;
        GameManager.AddPatient();
    }
    //Change the patient status
    public void UpdateStatus(Patient patient, bool status){
        // The indexer overwrites an existing entry, and also adds one for an unregistered patient.
        patientStatus[patient] = status;
    }

    //Spawning/despawning the guard on enter/exit of the trigger
    void OnTriggerEnter(Collider other) {
        // A destroyed or unassigned guard tests false here, so only an existing guard is shown.
        if (other.gameObject.tag == "Player" && CurrentGuard) {
            SoundManager.BGM.FadeInto("Music/Attack");
            
            guardVision.enabled = true;
            CurrentGuard.SetActive(true);

            AudioSource audio = SoundManager.SFX.Play("Sounds/Enemies/Catch", transform.position);
            audio.volume = 0.5f;
        }

        // Outlines show while the player is in the area.
        if (other.gameObject.tag == "Player")
        foreach(KeyValuePair<Patient, bool> kv in patientStatus){
            kv.Key.Outline.enabled = true;
        }
    }
    
    void OnTriggerExit(Collider other) {
        if (other.gameObject.tag == "Player" && CurrentGuard) {
            SoundManager.BGM.FadeInto("Music/Idle");
            
            guardVision.enabled = false;
            CurrentGuard.SetActive(false);
        }

        if (other.gameObject.tag == "Player")
        foreach(KeyValuePair<Patient, bool> kv in patientStatus){
            kv.Key.Outline.enabled = false;
        }
    }
}
