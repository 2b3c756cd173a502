/*
 * Guard behaviour on a NavMeshAgent. Each unpaused frame, a live guard chases the player within
 * agroDistance. Within attackRange it announces an attack after a cooldown, and otherwise it
 * wanders to random NavMesh points around its spawn. The cooldown and the wind-up both shrink as
 * GameManager.GetRatio rises. GetHit lowers HP, and at zero the guard hides its renderers and
 * disables its controller and itself. It then schedules Ressurect, which restores HP and warps it
 * back to spawn. The player script reaches CancelAttack by name through SendMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class Enemy : MonoBehaviour 
{
    [HideInInspector]
    public int HP;
    [HideInInspector]
    public bool inPlayerBounds;
    
    [Header("Enemy Attributes:")]
    public int totalHP = 1;
    public float speed = 5;
    public float attackRange = 2.0f;
    public float agroDistance = 10.0f;
    public float roamRadius = 20.0f;
    public float resurrection = 5;

    [Header("References:")]
    public Transform player;

    Vector3 _spawnPosition;
    NavMeshAgent _navComponent;
    bool _roaming;
    CharacterController _controller;
    private Animator animator;
    private float lastAttack = 0;

    private void Start() {
        // Die and Ressurect toggle this controller, so the guard object needs a
        // CharacterController even though only NavMeshAgent is required.
        _controller = GetComponent<CharacterController>();
        _navComponent = GetComponent<NavMeshAgent>();
        _navComponent.speed = speed;

        _spawnPosition = transform.position;
        HP = totalHP;

        // A Player-tagged object must exist when Start runs, or this lookup fails.
        player = GameObject.FindGameObjectWithTag("Player").transform;
        animator = GetComponent<Animator>();
    }

    private void Update() {
        if (Pause.IsPaused) return;

        if(!IsDead()){
            if (InAggroRange()){
                Chase();

                if(!InAttackRange()){
                    Chase();
                }
                else if (Time.time > lastAttack + (2 + (1 - GameManager.GetRatio()) * 8) ) {
                    lastAttack = Time.time;
                    Notifications.Show("Barrel Roll!");
                    // The coroutine is started by name so that StopCoroutine("WaitForRoll") in Die
                    // and CancelAttack can stop it.
                    StartCoroutine("WaitForRoll");
                } else {
                    // While in range and cooling down, the guard holds still by targeting its own
                    // position.
                    _navComponent.destination = transform.position; 
                }
            } else {
                if(!_roaming){
                    FreeRoam();
                } else {
                    CheckRoam();
                }
            }
        }
    }

    IEnumerator WaitForRoll() {
        // The wind-up lasts 2.5 seconds at ratio 0 and 0.5 seconds at ratio 1.
        yield return new WaitForSeconds(0.5f + (1 - GameManager.GetRatio()) * 2);
        Notifications.Show("Too Slow");
        animator.SetTrigger("Attack");
        // The trigger is cleared 0.1 seconds later, so a trigger the animator has not consumed
        // does not linger.
        StartCoroutine(ResetAttackTrigger());
    }

    private bool InAggroRange() {
        return Vector3.Distance(transform.position, player.position) < agroDistance;
    }
    private bool InAttackRange() {
        return Vector3.Distance(transform.position, player.position) < attackRange;
    }

    private void Chase(){
        Vector3 newDestination = player.position;
        // The destination's height is flattened to 0.
        newDestination.y = 0;
        _navComponent.SetDestination(newDestination);
    }

    /// <summary>
    /// Clears _roaming only when the path is computed and complete, and the agent is within
    /// stopping distance with no path or zero velocity. The next Update then calls FreeRoam for a
    /// new point.
    /// </summary>
    private void CheckRoam(){
        //Check if navigation agent is done roaming
        if (!_navComponent.pathPending) {
            if (_navComponent.remainingDistance != Mathf.Infinity) {
                if (_navComponent.pathStatus == NavMeshPathStatus.PathComplete && _navComponent.remainingDistance <= _navComponent.stoppingDistance) {
                    if (!_navComponent.hasPath || _navComponent.velocity.sqrMagnitude == 0.0f) {
                        _roaming = false;
                    }
                }
            }
        }
    }
    private void FreeRoam(){
        //Choose a random destination location
        _roaming = true;
        
        // A random point within roamRadius of the spawn, which SamplePosition then snaps to the
        // nearest NavMesh point within roamRadius using area mask 1.
        Vector3 randomDirection = Random.insideUnitSphere * roamRadius;
        randomDirection += _spawnPosition;
        
        NavMeshHit navHit;
        NavMesh.SamplePosition(randomDirection, out navHit, roamRadius, 1);
        
        Vector3 newLocation = navHit.position;
        
        _navComponent.destination = newLocation;
    }
    public bool IsDead(){
        return HP <= 0;
    }

    public void GetHit(double damage) {
        // The cast truncates toward zero, so 2.9 damage removes 2 HP.
        HP -= (int)damage;
        if(HP <= 0){
            HP = 0;
            Die();
        }
    }
    private void Die() {
        Renderer[] rdrs = GetComponentsInChildren<Renderer>();

        foreach(Renderer rdr in rdrs)
            rdr.enabled = false;

        _controller.enabled = false;
        // Disabling the component stops Update, but the Invoke below still calls Ressurect by name
        // after resurrection seconds.
        this.enabled = false;
        // A dead guard's announced strike is called off, as a roll does.
        StopCoroutine("WaitForRoll");

        Invoke("Ressurect", resurrection);
    }

    private void Ressurect() {
        HP = totalHP;
        Renderer[] rdrs = GetComponentsInChildren<Renderer>();

        foreach(Renderer rdr in rdrs)
            rdr.enabled = true;

        _controller.enabled = true;

        // Warp moves the agent directly, without pathing, before the spawn is set as its
        // destination.
        _navComponent.Warp(_spawnPosition);
        _navComponent.destination = _spawnPosition;

        this.enabled = true;
    }

    /// <summary>
    /// Called by name when the player evades. It drops any pending wind-up and clears the Attack
    /// trigger.
    /// </summary>
    private void CancelAttack() 
    {
        StopCoroutine("WaitForRoll");
        animator.ResetTrigger("Attack");
    }

    private void Attacked(){
        // Sends Respawn to the Player-tagged object.
        GameObject.FindGameObjectWithTag("Player").SendMessage("Respawn");
    }

    IEnumerator ResetAttackTrigger() {
        yield return new WaitForSeconds(0.1f);
        animator.ResetTrigger("Attack");
    }
}
