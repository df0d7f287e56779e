/*
 * Switches an enemy between animated and physics-driven ragdoll states across the network, then
 * moves the root to the fallen hips so it can stand up. A client calls CmdEnableRagdoll or
 * CmdDisableRagdoll. The server then sets the synced flag, whose hook runs the local switch, and a
 * client RPC repeats the switch on non-server instances. EnableRagdoll notifies EnemyAI, and after
 * knockoutTime it asks EnemyAI to stand up.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyRagdoll : NetworkBehaviour
{
    /// <summary>
    /// Snapshot of one bone's pose; the arrays of these share their index order with bones.
    /// </summary>
    private class BoneTransform
    {
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
    }

    [Header("Ragdoll Variables")]
    [SerializeField] private float knockoutTime = 5f;
    [SerializeField] private float timeToResetBones;
    [Header("Stunned Variables")]
    [SerializeField] private float stunTime = 3f;

    /// <summary>
    /// Setting this on the server runs OnRagdollStateChanged on instances that receive the new
    /// value.
    /// </summary>
    [SyncVar(hook = nameof(OnRagdollStateChanged))] bool isRagdollEnabled;

    private Transform hipsBone;
    private Animator _anim;
    private NavMeshAgent agent;
    private EnemyAI _enemyAI;
    [SerializeField] private Rigidbody[] ragdollRigidbodies;
    private BoneTransform[] standUpBoneTransforms;
    private BoneTransform[] ragdollBoneTransforms;
    private Transform[] bones;
    private bool isKnockedDown;
    private bool isStunned;
    private float elapsedResetBonesTime;

    void OnRagdollStateChanged(bool oldState, bool newState)
    {
        if (newState) EnableRagdoll();
        else DisableRagdoll();
    }

    private void Awake()
    {
        _anim = GetComponentInChildren<Animator>();
        agent = GetComponent<NavMeshAgent>();
        hipsBone = _anim.GetBoneTransform(HumanBodyBones.Hips);
        _enemyAI = GetComponentInParent<EnemyAI>();

        // GetComponentsInChildren returns the hips first, so index 0 of each pose array is the
        // hips.
        bones = hipsBone.GetComponentsInChildren<Transform>();
        standUpBoneTransforms = new BoneTransform[bones.Length];
        ragdollBoneTransforms = new BoneTransform[bones.Length];

        for (int x = 0; x < bones.Length; x++)
        {
            standUpBoneTransforms[x] = new BoneTransform();
            ragdollBoneTransforms[x] = new BoneTransform();
        }

        // The limbs start kinematic so the Animator drives them until the ragdoll is enabled.
        foreach(Rigidbody rigidbody in ragdollRigidbodies)
        {
            rigidbody.isKinematic = true;
        }
    }

    private void Start()
    {
        isKnockedDown = false;
    }

    [Command(requiresAuthority = false)]
    public void CmdEnableRagdoll()
    {
        isRagdollEnabled = true;
        RpcEnableRagdoll();
    }

    [Command(requiresAuthority = false)]
    public void CmdDisableRagdoll()
    {
        isRagdollEnabled = false;
        RpcDisableRagdoll();
    }

    [ClientRpc]
    private void RpcDisableRagdoll()
    {
        if (!isServer) DisableRagdoll();
    }

    [ClientRpc]
    private void RpcEnableRagdoll()
    {
        // Skips the server instance. If a client already ran EnableRagdoll from the SyncVar hook,
        // the isKnockedDown guard makes this second call do nothing.
        if (!isServer) EnableRagdoll();
    }

    public void StartGetUpSequence()
    {
        // Rotation comes first so AlignPositionToHips turns its offset by the corrected root
        // rotation.
        AlignRotationToHips();
        AlignPositionToHips();

        foreach(Rigidbody ragdollRB in ragdollRigidbodies)
        {
            ragdollRB.isKinematic = true;
        }
    }

    void DisableRagdoll()
    {
        isKnockedDown = false;
    }

    void EnableRagdoll()
    {
        // Stops repeated triggers from calling TriggerRagdoll again or starting a second get-up
        // coroutine while the enemy is already down.
        if (isKnockedDown) return;
        _enemyAI.TriggerRagdoll();
        isKnockedDown = true;
        // The Animator and NavMeshAgent are turned off so they don't fight the rigidbodies over
        // the bones and root position.
        _anim.enabled = false;
        agent.enabled = false;

        foreach(Rigidbody ragdollRB in ragdollRigidbodies)
        {
            ragdollRB.isKinematic = false;
        }

        StartCoroutine(GetUpAfterDelay());
    }

    private IEnumerator GetUpAfterDelay()
    {
        yield return new WaitForSeconds(knockoutTime);
        _enemyAI.StandUpFromRagdoll();
    }

    private void AlignPositionToHips()
    {
        // Moving the root drags the child hips along, so their world position is saved and put
        // back at the end.
        Vector3 originalHipsPosition = hipsBone.position;
        transform.position = hipsBone.position;

        // Subtracts the stored hips offset, flattened to the horizontal plane and turned into
        // world space by the root's rotation, so the root sits where the hips' base should be.
        Vector3 positionOffset = standUpBoneTransforms[0].Position;
        positionOffset.y = 0;
        positionOffset = transform.rotation * positionOffset;
        transform.position -= positionOffset;

        // Drops the root onto whatever surface lies below; if the ray hits nothing, the root stays
        // at hips height.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hitInfo))
        {
            transform.position = new Vector3(transform.position.x, hitInfo.point.y, transform.position.z);
        }

        hipsBone.position = originalHipsPosition;
    }

    private void AlignRotationToHips()
    {
        Vector3 originalHipsPosition = hipsBone.position;
        Quaternion originalHipsRotation = hipsBone.rotation;

        // The hips' down axis, flattened and normalized, becomes the horizontal heading the root
        // will face.
        Vector3 desiredDirection = hipsBone.up * -1;
        desiredDirection.y = 0;
        desiredDirection.Normalize();

        Quaternion fromToRotation = Quaternion.FromToRotation(transform.forward, desiredDirection);

        transform.rotation *= fromToRotation;

        // Puts back the hips world pose, which rotating the root would otherwise have moved.
        hipsBone.position = originalHipsPosition;
        hipsBone.rotation = originalHipsRotation;
    }
}
