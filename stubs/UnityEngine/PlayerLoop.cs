// Stand-in for Unity's player loop and small engine classes, written for this project: fixed 0.02 s frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Mirror;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class PlayerLoop
{
    internal static int frame;
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

    public static void Frame()
    {
        frame++;
        Time.deltaTime = 0.02f;
        Time.time = frame * Time.deltaTime;
        MonoBehaviour[] behaviours = GameObject.Active<MonoBehaviour>().Where(b => b.enabled).ToArray();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.Send("Start");
        }
        foreach (MonoBehaviour behaviour in behaviours.Where(b => b && b.enabled)) behaviour.Send("Update");
        foreach (Coroutine coroutine in coroutines.ToArray()) if (!coroutine.Done) coroutine.Step();
        coroutines.RemoveAll(c => c.Done);
        foreach (NavMeshAgent agent in GameObject.Active<NavMeshAgent>()) agent.Walk();
        Physics.Contacts();
        NetworkServer.EndOfFrame();
    }

    public static void Run(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end - 1e-4f;) Frame();
    }

    // A fresh play session, as entering play mode with a domain reload gives.
    public static void Reset()
    {
        GameObject.all.Clear();
        coroutines.Clear();
        frame = 0;
        Time.time = Time.deltaTime = 0;
        Input.Release();
        Physics.touching.Clear();
        SceneManager.active = default;
        NetworkServer.Reset();
        RuntimeManager.volumes.Clear();
        foreach (Type type in AppDomain.CurrentDomain.GetAssemblies()
                     .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == typeof(Object).Assembly.GetName().Name))
                     .SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(Object))))
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(f => !f.IsInitOnly && !f.IsLiteral))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
}

public enum KeyCode { E, Q }

public static class Input
{
    static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    public static bool GetKey(KeyCode key) => keys.Contains(key);
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

    public static void SetKey(KeyCode key, bool pressed)
    {
        if (pressed) keys.Add(key);
        else keys.Remove(key);
    }

    public static void SetAxis(string axisName, float value) => axes[axisName] = value;

    internal static void Release()
    {
        keys.Clear();
        axes.Clear();
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine($"Error: {message}");
}

public static class Random
{
    static readonly System.Random generator = new System.Random();
    /// <summary>
    /// Never returns maxInclusive, since NextDouble stays below 1; Unity's float Range can return
    /// both ends.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
}

public struct Color
{
    public float r, g, b, a;
    public static Color green => new Color { g = 1, a = 1 };
}

public static class Gizmos
{
    public static Color color { get; set; }
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Camera : Behaviour
{
    /// <summary>
    /// Takes the first enabled camera and ignores tags; Unity's Camera.main takes the first enabled
    /// camera tagged MainCamera.
    /// </summary>
    public static Camera main => GameObject.Active<Camera>().FirstOrDefault(c => c.enabled);
}

public class Renderer : Behaviour { }

public enum HumanBodyBones { Hips }

public class Animator : Behaviour
{
    readonly Dictionary<int, string> states = new Dictionary<int, string>();

    /// <summary>
    /// SetBool does nothing here; in Unity it sets a bool parameter that the controller's
    /// transitions read.
    /// </summary>
    public void SetBool(string name, bool value) { }
    public void SetLayerWeight(int layerIndex, float weight) { }
    public void Play(string stateName, int layer, float normalizedTime) => states[layer] = stateName;
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(states.GetValueOrDefault(layerIndex));
    /// <summary>
    /// Finds a child, or the animator's own object, named after the bone. Unity looks the bone up
    /// through a humanoid avatar and gives null without one.
    /// </summary>
    public Transform GetBoneTransform(HumanBodyBones humanBoneId) =>
        GetComponentsInChildren<Transform>().FirstOrDefault(t => t.gameObject.name == humanBoneId.ToString());
}

public struct AnimatorStateInfo
{
    readonly string stateName;
    internal AnimatorStateInfo(string stateName) => this.stateName = stateName;
    public bool IsName(string name) => name == stateName;
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

public class SerializeField : Attribute { }

public class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) { }
}
