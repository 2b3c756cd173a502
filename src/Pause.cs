using UnityEngine;

public class Pause : MonoBehaviour
{
    public static bool IsPaused;

    private void Awake() {
        // A loaded scene starts unpaused, so Replay after the win plays again.
        IsPaused = false;
    }

    static public void StaticPause(){
        IsPaused = true;
    }
}
