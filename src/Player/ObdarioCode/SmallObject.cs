/*
 * Light throwable object with a name field. Throwing only sets the motion flag. While it moves,
 * hitting layer 3 ends the motion, and colliders on layers 8 and 9 are ragdolled and pushed with
 * impulses of 15 and 5.
 */
using UnityEngine;

public class SmallObject : Object
{
    [Header("Small Object Settings")]
    public string IdentifierName;

    private void Awake()
    {
        isInMotion = false;
    }
    public override void ThrowObject()
    {
        // There is no navigation obstacle to toggle here, so only the networked motion flag
        // changes.
        CmdChangeIsInMotion(true);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only an object still in motion after a throw applies effects.
        if (!isInMotion) return;
        Collider col = collision.collider;
        Vector3 contactPoint = collision.contacts[0].point;
        if (col.gameObject.layer == 3)
        {
            CmdChangeIsInMotion(false);
        }
        if (col.gameObject.layer == 8)
        {
            col.gameObject.GetComponentInParent<EnemyRagdoll>().CmdEnableRagdoll();
            // The impulse runs from the object's center toward the contact, scaled to 15. A
            // contact 1 unit along +z yields (0, 0, 15).
            col.gameObject.GetComponent<Rigidbody>().AddForceAtPosition((contactPoint - transform.position).normalized * 15f, contactPoint, ForceMode.Impulse);
        }
        if (col.gameObject.layer == 9 && col.gameObject.GetComponentInParent<PlayerRagdoll>() != null)
        {
            col.gameObject.GetComponentInParent<PlayerRagdoll>().CmdEnableRagdoll();
            col.gameObject.GetComponent<Rigidbody>().AddForceAtPosition((contactPoint - transform.position).normalized * 5f, contactPoint, ForceMode.Impulse);
        }
    }
}
