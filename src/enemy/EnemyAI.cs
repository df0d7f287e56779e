/*
 * Runs a server-side enemy state machine over a NavMeshAgent and mirrors each state to clients for
 * animation. TransitionToState is the single entry point: it stops the running state coroutine,
 * writes the synchronized CurrentState, refreshes animations and starts the routine for the new
 * state. Patrol and Investigate poll the field-of-view component each frame and switch to Chase.
 * Chase switches to Attack when close, Attack and StandUp fall back to Idle, and Idle returns to
 * Patrol. Noise, ragdoll and stand-up requests arrive through public server methods.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAI : NetworkBehaviour {
    public enum EnemyState{
        Idle,
        Patrol,
        Chase,
        Investigate,
        Attack,
        Ragdoll,
        StandUp
    }
    
    [Header("Movement Settings")]
    [SerializeField] private float patrolSpeed;
    [SerializeField] private float chaseSpeed;
    [SerializeField] private float destinationSearchRadius = 10f;
    [SerializeField] private LayerMask destinationLayerMask;
    
    [Header("Animation States")]
    [SerializeField] private List<EnemyState> isWalkingStates;
    [SerializeField] private List<EnemyState> isAttackingStates;
    [SerializeField] private List<EnemyState> isStandingUpStates;

    private NavMeshAgent _agent;
    private Animator _anim;
    private EnemyRagdoll _enemyRagdoll;
    private EnemyFOV _enemyFOV;
    private EnemyAttack _enemyAttack;
    private EnemyNoiseListener _noiseListener;

    /// <summary>
    /// Refreshed every Chase frame and used by AttackState as its destination, so the swing happens
    /// where the target was last seen.
    /// </summary>
    private Vector3 _lastKnownTargetPosition;
    private Transform _currentTarget;
    private Coroutine _stateCoroutine;

    /// <summary>
    /// Written only through TransitionToState on the server; clients receive it through the
    /// SyncVar, and the hook refreshes their animators.
    /// </summary>
    [SyncVar(hook = nameof(OnStateChanged))]
    public EnemyState CurrentState = EnemyState.Idle;

    private void Awake() {
        _agent = GetComponent<NavMeshAgent>();
        _anim = GetComponentInChildren<Animator>();
        _enemyRagdoll = GetComponent<EnemyRagdoll>();
        _enemyFOV = GetComponent<EnemyFOV>();
        _enemyAttack = GetComponent<EnemyAttack>();
        _noiseListener = GetComponent<EnemyNoiseListener>();
    }

    public override void OnStartServer() {
        base.OnStartServer();
        TransitionToState(EnemyState.Patrol);
    }

    [Server]
    private void TransitionToState(EnemyState newState) {
        // Re-entering the current state is ignored. Several noises while investigating therefore
        // neither restart the coroutine nor change its destination.
        if (CurrentState == newState) return;

        // Only one state coroutine runs at a time. Ragdoll starts none, so the agent and animator
        // stay disabled until StandUp.
        if (_stateCoroutine != null)
            StopCoroutine(_stateCoroutine);

        CurrentState = newState;
        // Called directly so the server's animator updates and the RPC goes out in the same step
        // as the state write.
        OnStateChanged(CurrentState, newState);

        switch (newState) {
            case EnemyState.Idle:
                _stateCoroutine = StartCoroutine(IdleState());
                break;
            case EnemyState.Patrol:
                _stateCoroutine = StartCoroutine(PatrolState());
                break;
            case EnemyState.Chase:
                _stateCoroutine = StartCoroutine(ChaseState());
                break;
            case EnemyState.Investigate:
                _stateCoroutine = StartCoroutine(InvestigateState());
                break;
            case EnemyState.Attack:
                _stateCoroutine = StartCoroutine(AttackState());
                break;
            case EnemyState.Ragdoll:
                RagdollState();
                break;
            case EnemyState.StandUp:
                _stateCoroutine = StartCoroutine(StandUpState());
                break;
        }
    }

    private void OnStateChanged(EnemyState oldState, EnemyState newState) {
        UpdateAnimations(newState);

        // Only the server broadcasts; a client running this hook just updates its own animator.
        if (isServer) {
            RpcUpdateVisualState(newState);
        }
    }

    [ClientRpc]
    private void RpcUpdateVisualState(EnemyState state) {
        // A host already updated its animator in OnStateChanged, so it skips the RPC copy.
        if (isServer) return;
        UpdateAnimations(state);
    }

    private void UpdateAnimations(EnemyState state) {
        _anim.SetBool("isWalking", isWalkingStates.Contains(state));
        _anim.SetBool("isAttacking", isAttackingStates.Contains(state));
        _anim.SetBool("isStandingUp", isStandingUpStates.Contains(state));
        // Layer 1 carries the swing that AttackState plays, so it is weighted fully only in
        // Attack.
        _anim.SetLayerWeight(1, state == EnemyState.Attack ? 1 : 0);
    }

    [Server]
    private IEnumerator IdleState() {
        _agent.SetDestination(transform.position);
        ChangeSpeed(patrolSpeed);

        // No target check runs during this wait, so the enemy ignores targets for 4 to 8 seconds
        // before patrolling again.
        yield return new WaitForSeconds(Random.Range(4f, 8f));

        if (CurrentState == EnemyState.Idle)
            TransitionToState(EnemyState.Patrol);
    }

    [Server]
    private IEnumerator PatrolState() {
        ChangeSpeed(patrolSpeed);

        while (CurrentState == EnemyState.Patrol) {
            // A new patrol point is picked when the agent has no path or is within 0.5 units of
            // the current one.
            if (!_agent.hasPath || _agent.remainingDistance < 0.5f)
                FindNewDestination();

            CheckForTarget();
            yield return null;
        }
    }

    [Server]
    private IEnumerator ChaseState() {
        ChangeSpeed(chaseSpeed);

        while (CurrentState == EnemyState.Chase) {
            // A lost target ends the chase in Patrol.
            if (_currentTarget == null) {
                TransitionToState(EnemyState.Patrol);
                yield break;
            }

            _lastKnownTargetPosition = _currentTarget.position;
            _agent.SetDestination(_lastKnownTargetPosition);

            // Within 2 units of the target the melee swing starts.
            if (_agent.remainingDistance < 2f)
                TransitionToState(EnemyState.Attack);

            yield return null;
        }
    }

    [Server]
    private IEnumerator InvestigateState() {
        ChangeSpeed(chaseSpeed);
        _agent.SetDestination(_noiseListener.lastHeardPosition);

        while (CurrentState == EnemyState.Investigate) {
            // pathPending is checked so a freshly requested path doesn't count as arrival before
            // it exists.
            if (!_agent.pathPending && _agent.remainingDistance < 0.5f) {
                TransitionToState(EnemyState.Patrol);
            }

            CheckForTarget();
            yield return null;
        }
    }

    [Server]
    private IEnumerator AttackState() {
        _agent.SetDestination(_lastKnownTargetPosition);
        _anim.Play("enemySwingMelee", 1, 0f);
        // The weapon collider is live for one second; EnemyAttack also turns it off on its first
        // player hit.
        _enemyAttack.EnableWeaponCollider();

        yield return new WaitForSeconds(1f);

        _enemyAttack.DisableWeaponCollider();
        TransitionToState(EnemyState.Idle);
    }

    [Server]
    private void RagdollState() {
        _agent.enabled = false;
        _anim.enabled = false;
    }

    [Server]
    private IEnumerator StandUpState() {
        _enemyRagdoll.CmdDisableRagdoll();
        // The agent and animator were switched off in RagdollState and must be re-enabled before
        // the stand-up clip can play.
        _agent.enabled = true;
        _anim.enabled = true;
        _anim.Play("enemyStandUpB", 0, 0f);
        yield return new WaitForSeconds(2f);
        TransitionToState(EnemyState.Idle);
    }

    [Server]
    private void FindNewDestination() {
        // Candidates are colliders on destinationLayerMask within destinationSearchRadius. With 3
        // hits, Random.Range(0, 3) picks index 0, 1 or 2. With none, the destination stays
        // unchanged and Patrol tries again next frame.
        Collider[] hits = Physics.OverlapSphere(transform.position, destinationSearchRadius, destinationLayerMask);
        if (hits.Length > 0) {
            Transform destination = hits[Random.Range(0, hits.Length)].transform;
            _agent.SetDestination(destination.position);
        }
    }

    [Server]
    private void CheckForTarget() {
        // The target is stored even when it is ragdolled or dead, but only a live one starts a
        // chase.
        _currentTarget = _enemyFOV.closestTarget;
        if (_currentTarget != null && !IsTargetDeadOrRagdoll(_currentTarget))
            TransitionToState(EnemyState.Chase);
    }

    [Server]
    private bool IsTargetDeadOrRagdoll(Transform target) {
        // A target with no PlayerMovement above it counts as alive and can be chased.
        PlayerMovement player = target.GetComponentInParent<PlayerMovement>();
        return player != null && (player.CurrentState == PlayerMovement.PlayerState.Ragdoll ||
                                  player.CurrentState == PlayerMovement.PlayerState.Death);
    }

    [Server]
    private void ChangeSpeed(float newSpeed) {
        _agent.speed = newSpeed;
    }

    [Server]
    public void HandleNoiseDetected(Vector3 noisePosition) {
        // Noise is ignored while down, getting up, chasing or attacking. From Idle or Patrol it
        // starts an investigation toward the listener's last heard position.
        if (CurrentState == EnemyState.Ragdoll || CurrentState == EnemyState.StandUp)
            return;

        if (CurrentState == EnemyState.Chase || CurrentState == EnemyState.Attack)
            return;

        TransitionToState(EnemyState.Investigate);
    }

    [Server]
    public void TriggerRagdoll() {
        TransitionToState(EnemyState.Ragdoll);
    }

    [Server]
    public void StandUpFromRagdoll() {
        TransitionToState(EnemyState.StandUp);
    }

    /// <summary>
    /// Draws the patrol search radius in the editor.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, destinationSearchRadius);
    }
}
