/*
 * Scene-wide singleton for patient counts and the on-screen timer. Patient-related code calls
 * AddPatient, DonePatient and UndonePatient through the static instance, and each call refreshes
 * the "done of total" text. GetRatio sets guard difficulty, and RandomPosition gives the player a
 * spawn window. Awake must run before any static call, since each one dereferences instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour 
{
    static GameManager instance;

    public Text patientNumberText;
    public Text TimerText;
    public GameObject MissionComplete;

    public int totalPatients;
    public int donePatients;

    public float elapsed;
    public float lastElapsed;

    GameObject player;
    GameObject[] Windows = new GameObject[0];

    private void Awake() {
        instance = this;
        // At least one Window-tagged object must exist for RandomPosition to index into.
        Windows = GameObject.FindGameObjectsWithTag("Window");
        player = GameObject.FindGameObjectWithTag("Player");
    }

    private void Start() {
        SoundManager.BGM.Play("Music/Menu");
    }

    void LateUpdate () {
        if (Pause.IsPaused) return;

        elapsed = Time.time;
        // The timer text is rewritten only when the whole-second value changes, for example going
        // from 12.4 to 12.6 rounds to 13 and updates once.
        if(lastElapsed != Mathf.Round(elapsed)){
            lastElapsed = Mathf.Round(elapsed);
            TimerText.text = lastElapsed.ToString();
        }
    }

    private void UpdatePatientsText(){
        patientNumberText.text = donePatients + " of " + totalPatients;
    }

    static public void AddPatient(){
        instance.totalPatients++;
        instance.UpdatePatientsText();
    }

    static public void DonePatient(){
        instance.donePatients++;
        instance.UpdatePatientsText();

        // These checks use exact equality, so they fire each time the count reaches 10 or 44.
        // Undoing and redoing the tenth patient plays the alert again. Reaching 44 pauses the
        // game, stops music and shows the mission-complete panel.
        if(instance.donePatients == 10) SoundManager.SFX.Play("Announcer/Alert", instance.player.transform.position);
        if(instance.donePatients == 44){
            Notifications.HideAll();
            Pause.StaticPause();
            
            SoundManager.BGM.StopAll();
            instance.MissionComplete.SetActive(true);
            SoundManager.SFX.Play("Announcer/Win", instance.player.transform.position);
        }
    }

    static public void UndonePatient(){
        instance.donePatients--;
        instance.UpdatePatientsText();
    }
    
    static public float GetRatio(){
        // The float cast keeps the fraction, so 11 of 44 done gives 0.25.
        return (float)instance.donePatients / instance.totalPatients;
    }

    /// <summary>
    /// Picks one of the Windows for the player to appear at.
    /// </summary>
    static public void RandomPosition(out Vector3 position, out Quaternion rotation){
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
        // be picked.
        GameObject window = instance.Windows[Random.Range(0, instance.Windows.Length)];
        position = window.transform.position;
        rotation = window.transform.rotation;
    }

    public void StartGame() {
        SoundManager.BGM.FadeInto("Music/Idle");
    }

    public void Replay() {
        // Reloads the scene named First, which resets all of its state.
        SceneManager.LoadScene("First");
    }
}
