/*
 * Turns the player's ragdoll on by making the listed rigidbodies non-kinematic and disabling any
 * child Animator, and off by the reverse. The command, callable without authority, knocks the
 * player down. It also starts a coroutine that restores the player after knockoutTime seconds,
 * unless the state has become Death meanwhile. The state it reads and writes lives on
 * PlayerMovement.
 */
using Mirror;
using System.Collections;
using UnityEngine;

public class PlayerRagdoll : NetworkBehaviour
{
    [Header("Ragdoll Variables")]
    [SerializeField] private float knockoutTime = 5f;
    [SerializeField] private Rigidbody[] ragdollRigidbodies;

    private Animator _anim;
    private PlayerMovement _playerMovement;

    private void Awake()
    {
        _anim = GetComponentInChildren<Animator>();
        _playerMovement = GetComponent<PlayerMovement>();
    }

    [Command(requiresAuthority = false)]
    public void CmdEnableRagdoll()
    {
        SetRagdollEnabled(true);
        Debug.Log("Player ragdoll enabled");
        //A dead player stays dead, and a knocked down one gets up on the first timer
        if (_playerMovement.CurrentState != PlayerMovement.PlayerState.Idle) return;
        _playerMovement.CurrentState = PlayerMovement.PlayerState.Ragdoll;
        StartCoroutine(GetUpAfterDelay());
    }

    private IEnumerator GetUpAfterDelay()
    {
        yield return new WaitForSeconds(knockoutTime);
        if (_playerMovement.CurrentState == PlayerMovement.PlayerState.Death) yield break;
        SetRagdollEnabled(false);
        _playerMovement.CurrentState = PlayerMovement.PlayerState.Idle;
    }

    private void SetRagdollEnabled(bool isEnabled)
    {
        foreach (Rigidbody ragdollRB in ragdollRigidbodies)
        {
            ragdollRB.isKinematic = !isEnabled;
        }

        // _anim is null when no child has an Animator; then only the rigidbodies change.
        if (_anim) _anim.enabled = !isEnabled;
    }
}
