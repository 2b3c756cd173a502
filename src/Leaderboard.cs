/*
 * Declares a serializable score-and-name record and a component that holds a name input field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable] 
public class LeaderboardData
{
    public int Score;
    public string Name;    
}

public class Leaderboard : MonoBehaviour
{
    public InputField Input;
    private void Start() 
    {
        
    }

    private void Update() 
    {
        
    }
}
