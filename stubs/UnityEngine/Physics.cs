// Stand-in for Unity's physics, written for this project: every collider a sphere; the stand-in moves no body.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Collider : Behaviour
{
    public bool isTrigger;
    internal float Radius => ((SphereCollider)this).radius;
    internal bool HasRigidbody => GetComponentInParent<Rigidbody>() != null;

    public Vector3 ClosestPoint(Vector3 position)
    {
        Vector3 offset = position - transform.position;
        return offset.magnitude <= Radius ? position : transform.position + offset.normalized * Radius;
    }
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;
}

public enum ForceMode { Impulse }

public class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 velocity;

    /// <summary>
    /// Ignores mode and mass, adding the force straight to velocity. In Unity, ForceMode.Impulse
    /// changes velocity by force divided by mass, so the two agree only at mass 1.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

    public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) => AddForce(force, mode);
}

public struct RaycastHit
{
    public Vector3 point;
    public Collider collider;
    public float distance;
}

public struct ContactPoint
{
    public Vector3 point;
}

public class Collision
{
    public Collider collider;
    public ContactPoint[] contacts;
}

public static class Physics
{
    internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    static IEnumerable<Collider> Enabled(int layerMask) =>
        GameObject.Active<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
        Enabled(layerMask).Where(c => Vector3.Distance(position, c.transform.position) <= radius + c.Radius).ToArray();

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
    {
        hitInfo = default;
        direction = direction.normalized;
        foreach (Collider collider in Enabled(layerMask))
        {
            Vector3 toCenter = collider.transform.position - origin;
            float along = Vector3.Dot(toCenter, direction);
            float missSquared = Vector3.Dot(toCenter, toCenter) - along * along;
            float radius = collider.Radius;
            if (toCenter.magnitude <= radius || missSquared > radius * radius) continue;
            float distance = along - (float)System.Math.Sqrt(radius * radius - missSquared);
            if (distance < 0 || distance > maxDistance || hitInfo.collider && distance >= hitInfo.distance) continue;
            hitInfo = new RaycastHit { point = origin + direction * distance, collider = collider, distance = distance };
        }
        return hitInfo.collider;
    }

    internal static void Contacts()
    {
        Collider[] colliders = Enabled(-1).ToArray();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Length; i++)
            for (int j = i + 1; j < colliders.Length; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                // Any rigidbody counts, kinematic or not. Unity sends collision messages only when
                // a non-kinematic rigidbody takes part, though kinematic ones still fire triggers.
                if (Vector3.Distance(a.transform.position, b.transform.position) > a.Radius + b.Radius || !a.HasRigidbody && !b.HasRigidbody) continue;
                now.Add((a, b));
                if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    a.gameObject.Send("OnTriggerEnter", b);
                    b.gameObject.Send("OnTriggerEnter", a);
                }
                else
                {
                    a.gameObject.Send("OnCollisionEnter", Hit(a, b));
                    b.gameObject.Send("OnCollisionEnter", Hit(b, a));
                }
            }
        touching.Clear();
        touching.UnionWith(now);
    }

    static Collision Hit(Collider self, Collider other) =>
        new Collision { collider = other, contacts = new[] { new ContactPoint { point = other.ClosestPoint(self.transform.position) } } };
}
