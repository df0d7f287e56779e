/*
 * FindClosestTarget resets closestTarget to null and then sets the nearest visible target, so the
 * field keeps each run's result until the next. Searches happen only through the protected endless
 * loop FindTargetsWithDelay, every delay seconds. Nothing in this class starts that loop, so a
 * subclass must run it with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

//Finds the closest target that can be seen: inside the view radius and angle, with no obstacle in between
public class FOV : MonoBehaviour
{
    [Header("View Settings")]
    [SerializeField] private float viewRadius = 10f;
    [Range(0, 360)] [SerializeField] private float viewAngle = 120f;
    [SerializeField] private LayerMask targetMask;
    [SerializeField] private LayerMask obstacleMask;
    [SerializeField] private float delay = 0.2f;

    public Transform closestTarget;

    protected IEnumerator FindTargetsWithDelay()
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            FindClosestTarget();
        }
    }

    private void FindClosestTarget()
    {
        closestTarget = null;
        float closestDistance = float.MaxValue;
        foreach (Collider target in Physics.OverlapSphere(transform.position, viewRadius, targetMask))
        {
            Vector3 directionToTarget = target.transform.position - transform.position;
            float distanceToTarget = directionToTarget.magnitude;
            // The view angle is split half on each side: at 120, a target 70 degrees off forward
            // is skipped. Targets farther than the best so far are skipped before any ray is cast.
            if (distanceToTarget >= closestDistance || Vector3.Angle(transform.forward, directionToTarget) > viewAngle / 2)
            {
                continue;
            }

            if (!Physics.Raycast(transform.position, directionToTarget, out RaycastHit hit, distanceToTarget, obstacleMask))
            {
                closestTarget = target.transform;
                closestDistance = distanceToTarget;
            }
        }
    }
}
