/*
 * Player controller for a seagull. Each unpaused frame it clears Rigidbody motion and raycasts
 * down to highlight the patient beneath. Fire1 starts that patient's infection and drops a
 * short-lived poop. A second raycast against the Movable layer keeps the bird hovering while it
 * moves forward. Horizontal turns the bird and Vertical tilts the camera. Fire2 starts a spin that
 * cancels the area guard's attack and suspends steering. Respawn moves the bird to a random
 * window, and after a hit it shows the hit post-process for four seconds.
 */
using System.Collections;
using System.Collections.Generic;
using SleekRender;
using UnityEngine;

public class Seagull : MonoBehaviour 
{
    public Transform Camera;
    public float MoveSpeed = 3.5f;
    public float RotationSpeed = 6f;
    public float VerticalSpeed = 2f;

    public GameObject PoopPrefab;
    public SleekRenderPostProcess PostProcessor;
    public SleekRenderSettings NormalPostProcessSettings;
    public SleekRenderSettings HitPostProcessSettings;

    float rot = 0f;
    float currentVelocity;
    RaycastHit hit;
    Patient lastPatient;
    int movableMask;
    NPCSpawner currentSpawner;
    Rigidbody rb;

    float zRotation;
    bool isRotating;
    float camRot = 20f;

    void Start() 
    {
        rb = GetComponent<Rigidbody>();
        // Keeps only the Movable layer for the hover raycast.
        movableMask = LayerMask.GetMask("Movable");
        Respawn(false);
    }

    void Update()
    {
        if(Pause.IsPaused) return;

        // Position is driven directly, so physics velocities are zeroed every frame and contacts
        // leave no residual motion.
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;

        if(!isRotating){
            if(Input.GetButtonDown("Fire2")) StartCoroutine("EvadeManeuver");

            // This raycast has no mask, so the nearest collider below decides whether a patient is
            // under the bird.
            if(Physics.Raycast(transform.position, transform.up * - 1, out hit) && hit.transform.GetComponent<Patient>()){
                Patient patient = hit.transform.GetComponent<Patient>();
                if(lastPatient != patient){
                    // The previous patient gets back its DefaultColor, which reflects whether it
                    // is infected, and the new one gets colour index 0.
                    if(lastPatient) lastPatient.Outline.color = lastPatient.DefaultColor;
                    patient.Outline.color = 0;
                    lastPatient = patient;
                }

                if(Input.GetButtonDown("Fire1")) {
                    // Started by name on the patient. Clicking an already infected patient still
                    // drops a poop but changes nothing on the patient.
                    lastPatient.StartCoroutine("SetIsInfected");
                    StartCoroutine("SpawnPoop");
                }
            } else if(lastPatient) {
                lastPatient.Outline.color = lastPatient.DefaultColor;
                lastPatient = null;
            }

            if(Physics.Raycast(transform.position, transform.up * - 1, out hit, 100f, movableMask)){
                // Eases the height toward 1.1 above the ground hit. At 60 fps with VerticalSpeed
                // 2, t ≈ 0.033, so a distance of 3 becomes about 3 + (1.1 - 3) * 0.033 ≈ 2.94.
                float verticalMove = Mathf.Lerp(hit.distance, 1.1f, Time.deltaTime * VerticalSpeed);

                // Rebuilt each frame from the point directly below, plus the eased height and one
                // frame of forward travel.
                transform.position 
                    = hit.point  
                    + new Vector3(0, verticalMove, 0) 
                    + transform.forward * Time.deltaTime * MoveSpeed; //Move forward
            }

            // Turning is added per frame and not scaled by time. Full input with RotationSpeed 6
            // turns 6 degrees each frame.
            rot += Input.GetAxis("Horizontal") * RotationSpeed;
        } else {
            transform.position += transform.forward * Time.deltaTime * MoveSpeed; //forward movement
        }

        // Pitch and roll are forced to zero, so the evade roll is shown on the first child
        // instead.
        transform.eulerAngles = new Vector3(0, rot, 0);

        // Camera pitch starts at 20 degrees and stays between 0 and 45.
        camRot = Mathf.Clamp(camRot - Input.GetAxis("Vertical"), 0, 45);
        Camera.localRotation = Quaternion.Euler(new Vector3(camRot, 0, 0));
    }

    IEnumerator EvadeManeuver() {
        SoundManager.SFX.Play("Sounds/Player/Laugh", transform.position);

        // The current area's guard receives CancelAttack by name.
        if(currentSpawner && currentSpawner.CurrentGuard)
            currentSpawner.CurrentGuard.SendMessage("CancelAttack");

        zRotation = 0;
        isRotating = true;
        while(zRotation < 360){
            // At 720 degrees per second a full turn takes about half a second. Steering and
            // patient checks are skipped until it ends.
            zRotation += 720 * Time.deltaTime;
            transform.GetChild(0).localEulerAngles = new Vector3(0, 0, zRotation);
            yield return new WaitForEndOfFrame();
        }
        zRotation = 0;
        // Resets the child's roll, since the last step can overshoot 360.
        transform.GetChild(0).localEulerAngles = new Vector3(0, 0, zRotation);
        isRotating = false;
    }

    IEnumerator SpawnPoop(){
        GameObject poop = Instantiate(PoopPrefab, transform.position, Quaternion.identity);
        SoundManager.SFX.Play("Sounds/Player/Attack", transform.position);
        yield return new WaitForSeconds(0.5f);
        Notifications.Show2("Transmitted!");
        // The poop object lasts half a second.
        Destroy(poop);
    }

    void OnTriggerEnter(Collider other) {
        // Remembers the spawner whose trigger the bird is inside, so the evade can reach that
        // area's guard.
        if(other.transform.GetComponent<NPCSpawner>()) currentSpawner = other.transform.GetComponent<NPCSpawner>();
    }
    void OnTriggerExit(Collider other) {
        if(other.transform.GetComponent<NPCSpawner>()) currentSpawner = null;
    }
    /// <summary>
    /// The no-argument overload counts as a hit, playing the sound and the post-process effect.
    /// </summary>
    void Respawn(){ Respawn(true); }
    void Respawn(bool gotHit){
        if(gotHit) SoundManager.SFX.Play("Sounds/Player/GetHit", transform.position);

        Vector3 randomPosition;
        Quaternion randomRotation;
        GameManager.RandomPosition(out randomPosition, out randomRotation);
        
        transform.position = randomPosition;
        transform.rotation = randomRotation;
        // Yaw is offset by -90 degrees from the chosen rotation, and pitch and roll are cleared;
        // Update steers from rot, so it starts from that yaw.
        rot = randomRotation.eulerAngles.y - 90;
        transform.localEulerAngles = new Vector3(0, rot, 0);

        if(gotHit){
            PostProcessor.settings = HitPostProcessSettings;
            // The stop and start both use the name, so a second hit can find and end the earlier
            // timer.
            StopCoroutine("ResetPostProcess");
            StartCoroutine("ResetPostProcess"); 
        }
    }
    IEnumerator ResetPostProcess() {
        // The hit effect lasts 4 seconds; a second hit restarts the timer.
        yield return new WaitForSeconds(4);
        PostProcessor.settings = NormalPostProcessSettings;
    }
}
