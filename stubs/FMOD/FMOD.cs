// Stand-in for FMOD Studio's C# API and FMOD for Unity, written for this project:
// no sound device; volumes and handles are kept, and what would be heard is logged.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct Bus
    {
        internal string path;
        public void setVolume(float volume) => FMODUnity.RuntimeManager.volumes[path] = volume;
        public void getVolume(out float volume) => volume = FMODUnity.RuntimeManager.volumes.GetValueOrDefault(path, 1);
    }

    public struct EventInstance
    {
        internal sealed class Handle
        {
            internal string path;
            internal bool released;
        }

        internal Handle handle;
        public void start() => Debug.Log($"FMOD: start {handle.path}");
        /// <summary>
        /// The mode is ignored here; in FMOD, ALLOWFADEOUT lets the event fade out and IMMEDIATE
        /// stops it at once.
        /// </summary>
        public void stop(STOP_MODE mode) => Debug.Log($"FMOD: stop {handle.path}");
        public void release() => handle.released = true;
        public void clearHandle() => handle = null;
        public bool isValid() => handle != null && !handle.released;
    }
}

namespace FMODUnity
{
    public struct EventReference
    {
        public string Path;
    }

    public static class RuntimeManager
    {
        internal static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

        public static Bus GetBus(string path) => new Bus { path = path };

        public static EventInstance CreateInstance(EventReference eventReference) =>
            new EventInstance { handle = new EventInstance.Handle { path = eventReference.Path } };

        public static void PlayOneShot(EventReference eventReference, Vector3 position) => Debug.Log($"FMOD: one-shot {eventReference.Path} at {position}");
    }
}
