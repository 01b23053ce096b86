// Stand-in for the Unity engine, which is not on these machines and is not rebuilt: only what the
// game's scripts call, and a frame loop (Engine) that runs the scene in real time. It renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.UI { }
namespace UnityEngine.SceneManagement { }

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Here the copy gets only the name with (Clone) and the position, and is active even when
        /// the original is not; Unity also clones the components and children and keeps the
        /// original's active state.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public bool activeSelf { get; private set; } = true;
        public Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.Objects.Add(this);
        }

        public static GameObject Find(string name) => Engine.Objects.Find(o => o.activeSelf && o.name == name);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine
        {
            public string name;
            public IEnumerator body;
            public double at;
        }

        internal bool started;
        readonly List<Routine> routines = new List<Routine>();
        readonly List<(string name, double at)> invokes = new List<(string, double)>();

        // The first step runs at once; a WaitForSeconds resumes it after that many scaled seconds.
        public void StartCoroutine(string methodName)
        {
            var routine = new Routine { name = methodName, body = (IEnumerator)Send(methodName) };
            routines.Add(routine);
            Step(routine);
        }

        public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Engine.time + time));

        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.name == methodName);

        void Step(Routine routine)
        {
            if (routine.body.MoveNext())
                routine.at = Engine.time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
            else
                routines.Remove(routine);
        }

        internal object Send(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        internal void RunDue()
        {
            foreach (var routine in routines.Where(r => r.at <= Engine.time).ToList())
                if (routines.Contains(routine)) Step(routine);
            foreach (var invoke in invokes.Where(i => i.at <= Engine.time).ToList())
                if (invokes.Remove(invoke)) Send(invoke.name);
        }
    }

    // The engine's own part: the scene's objects and the frame loop that the host runs.
    public static class Engine
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static double time;

        // Empties the scene for a fresh load.
        public static void Clear()
        {
            Objects.Clear();
            Time.timeScale = 1;
            PlayerPrefs.values = null;
        }

        // Runs the scene for that many real seconds, at least one frame, at about 60 frames a second.
        public static void Run(double seconds)
        {
            var last = DateTime.UtcNow;
            var end = last.AddSeconds(seconds);
            do
            {
                Thread.Sleep(16);
                var now = DateTime.UtcNow;
                Time.deltaTime = (float)(now - last).TotalSeconds * Time.timeScale;
                time += Time.deltaTime;
                last = now;
                Frame();
            } while (last < end);
        }

        static void Frame()
        {
            // Here a disabled script gets neither Awake nor Start until it is enabled; Unity calls
            // Awake on an active object even while the script is disabled, and only Start waits.
            var fresh = Scripts().Where(s => s.enabled && !s.started).ToList();
            fresh.ForEach(s => s.Send("Awake"));
            fresh.ForEach(s => { s.started = true; s.Send("Start"); });
            Scripts().Where(s => s.enabled).ToList().ForEach(s => s.Send("Update"));
            Scripts().ForEach(s => s.RunDue());
        }

        static List<MonoBehaviour> Scripts() =>
            Objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 normalized
        {
            get
            {
                var length = (float)Math.Sqrt(x * x + y * y + z * z);
                return length > 0 ? this * (1 / length) : this;
            }
        }

        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity;
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public enum KeyCode { Mouse0 }

    public static class Input
    {
        // There is no mouse or keyboard here, so no key is ever down.
        public static bool GetKeyDown(KeyCode key) => false;
    }

    // Kept as key=value lines in prefs.txt in the working directory, read when first used.
    public static class PlayerPrefs
    {
        const string path = "prefs.txt";
        internal static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Where(l => l.Contains('=')).Select(l => l.Split('='))
                .ToDictionary(p => p[0].Trim(), p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
        }

        public struct Particle
        {
            public Vector3 velocity;
        }

        MinMaxCurve startSpeed;
        /// <summary>
        /// Nothing here ever emits, so the system holds no particles until SetParticles; a playing
        /// Unity system emits from its own settings.
        /// </summary>
        Particle[] particles = new Particle[0];

        public MainModule main => new MainModule(this);
        public int particleCount => particles.Length;

        public int GetParticles(Particle[] into)
        {
            var count = Math.Min(into.Length, particles.Length);
            Array.Copy(particles, into, count);
            return count;
        }

        public void SetParticles(Particle[] from, int size) => particles = from.Take(size).ToArray();
    }
}
