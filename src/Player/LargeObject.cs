/*
 * Heavy throwable object. Throwing marks it in motion and turns off its NavMeshObstacle. While it
 * moves, hitting layer 3 stops the motion and restores the obstacle. Colliders on layers 8 and 9
 * are ragdolled and pushed away from the object's center.
 */
using UnityEngine;
using UnityEngine.AI;

public class LargeObject : Object
{
    /// <summary>
    /// Off while the object flies and back on after it lands on layer 3, so it acts as a navigation
    /// obstacle only at rest.
    /// </summary>
    private NavMeshObstacle obstacleAgent;

    private void Awake()
    {
        obstacleAgent = GetComponent<NavMeshObstacle>();
        isInMotion = false;
    }

    public override void ThrowObject()
    {
        CmdChangeIsInMotion(true);
        obstacleAgent.enabled = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contacts before a throw or after landing have no effect.
        if (!isInMotion) return;
        Collider col = collision.collider;
        Vector3 contactPoint = collision.contacts[0].point;
        if (col.gameObject.layer == 3)
        {
            CmdChangeIsInMotion(false);
            obstacleAgent.enabled = true;
        }
        if (col.gameObject.layer == 8)
        {
            col.gameObject.GetComponentInParent<EnemyRagdoll>().CmdEnableRagdoll();
            // The impulse points from the object's center to the contact point, scaled to 30. A
            // contact 2 units along +x gives (30, 0, 0).
            col.gameObject.GetComponent<Rigidbody>().AddForceAtPosition((contactPoint - transform.position).normalized * 30f, contactPoint, ForceMode.Impulse);
        }
        // Player hits also need a PlayerRagdoll in the parents, and their push is 10, a third of
        // the enemy impulse.
        if (col.gameObject.layer == 9 && col.gameObject.GetComponentInParent<PlayerRagdoll>() != null)
        {
            col.gameObject.GetComponentInParent<PlayerRagdoll>().CmdEnableRagdoll();
            col.gameObject.GetComponent<Rigidbody>().AddForceAtPosition((contactPoint - transform.position).normalized * 10f, contactPoint, ForceMode.Impulse);
        }
    }
}
