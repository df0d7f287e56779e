// Stand-in for Unity's Vector3 and Quaternion, written for this project on System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine;

/// <summary>
/// No == is defined, and Equals compares fields exactly; Unity's Vector3 == treats vectors as equal
/// when their difference is shorter than 1e-5.
/// </summary>
public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => default;
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public void Normalize() => this = normalized;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static float Angle(Vector3 from, Vector3 to)
    {
        float lengths = from.magnitude * to.magnitude;
        return lengths < 1e-10f ? 0 : MathF.Acos(Math.Clamp(Dot(from, to) / lengths, -1, 1)) * Quaternion.Rad2Deg;
    }

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    internal const float Rad2Deg = 180 / MathF.PI;
    readonly N.Quaternion value;

    Quaternion(N.Quaternion value) => this.value = value;

    static N.Vector3 ToNumerics(Vector3 v) => new N.Vector3(v.x, v.y, v.z);

    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    public static Quaternion Euler(Vector3 euler) =>
        new Quaternion(N.Quaternion.CreateFromYawPitchRoll(euler.y / Rad2Deg, euler.x / Rad2Deg, euler.z / Rad2Deg));

    public static Quaternion LookRotation(Vector3 forward)
    {
        forward = forward.normalized;
        return Euler(new Vector3(-MathF.Asin(forward.y) * Rad2Deg, MathF.Atan2(forward.x, forward.z) * Rad2Deg, 0));
    }

    public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.value));

    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
    {
        Vector3 axis = Vector3.Cross(fromDirection, toDirection);
        return new Quaternion(N.Quaternion.CreateFromAxisAngle(ToNumerics(axis.normalized), Vector3.Angle(fromDirection, toDirection) / Rad2Deg));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        N.Vector3 v = N.Vector3.Transform(ToNumerics(point), rotation.value);
        return new Vector3(v.X, v.Y, v.Z);
    }
}
