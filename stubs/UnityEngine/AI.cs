// Stand-in for Unity's UnityEngine.AI, written for this project: agents walk straight to paths found a frame later.
namespace UnityEngine.AI;

public class NavMeshAgent : Behaviour
{
    public float speed = 3.5f;
    Vector3 destination, requested;
    public bool hasPath { get; private set; }
    public bool pathPending { get; private set; }
    public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0;

    public bool SetDestination(Vector3 target)
    {
        requested = new Vector3(target.x, transform.position.y, target.z);
        return pathPending = true;
    }

    internal void Walk()
    {
        if (enabled && pathPending) (destination, hasPath, pathPending) = (requested, true, false);
        if (!enabled || !hasPath) return;
        Vector3 way = destination - transform.position;
        float step = speed * Time.deltaTime;
        if (way.magnitude <= step)
        {
            transform.position = destination;
            hasPath = false;
            return;
        }
        // Faces and moves at full speed at once; Unity's agent accelerates and turns at its
        // angularSpeed.
        transform.forward = way;
        transform.position += way.normalized * step;
    }
}

public class NavMeshObstacle : Behaviour { }
