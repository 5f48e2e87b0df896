// Stand-in for the Unity engine: the frame loop, time, input and the host's own controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// The stand-in's own class for the host (example, tests): runs frames, marks prefabs, registers
    /// scene builders, holds the keys held and the quit flag, and resets the world.
    /// </summary>
    public static class Host {
        public const float FrameSeconds = 0.02f;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static bool Quit;
        public static string Scene;

        internal static string nextScene;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        class Routine {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float at;
            public bool done;
        }

        /// Prefabs are assets: they get no Start or Update and no Find sees them.
        public static void Prefab(GameObject gameObject) {
            gameObject.prefab = true;
        }

        internal static bool InScene(GameObject g) =>
            !g.destroyed && (g.transform.parent is null ? !g.prefab : InScene(g.transform.parent.gameObject));

        /// What Find and FindObjectsOfType see: active scene objects.
        internal static IEnumerable<GameObject> Active() => objects.Where(g => g.activeInHierarchy && InScene(g));

        /// Runs as many frames as the given unscaled seconds take.
        public static void Run(float seconds) {
            for (int i = (int)Math.Round(seconds / FrameSeconds); i > 0; i--) {
                Frame();
            }
        }

        public static void Frame() {
            Time.deltaTime = FrameSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameSeconds;

            List<MonoBehaviour> behaviours = objects.Where(InScene).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
                if (b.gameObject.activeInHierarchy) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours) {
                if (b.started && b.gameObject.activeInHierarchy) {
                    Call(b, "Update");
                }
            }
            foreach (Routine r in routines.ToList()) {
                if (!r.owner.destroyed && r.at <= Time.time) {
                    Step(r);
                }
            }
            routines.RemoveAll(r => r.done || r.owner.destroyed);

            // End of the frame: due destroys, then a scene load.
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList()) {
                destroys.Remove(d);
                Kill(d.obj);
            }
            if (nextScene != null) {
                Clear();
                Scene = nextScene;
                nextScene = null;
                Scenes[Scene]();
            }
        }

        /// Finds a message method by name, private ones and those of base classes too.
        internal static void Call(MonoBehaviour b, string name) {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo method)) {
                for (Type t = type; method == null && t != null; t = t.BaseType) {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(type, name)] = method;
            }
            try {
                method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            } catch (Exception e) {
                // Like the engine, an exception in a script is logged and the frame goes on.
                Console.Error.WriteLine($"{e.GetType().Name} in {type.Name}.{name}: {e.Message}");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps) {
            var r = new Routine { owner = owner, steps = steps };
            Step(r);
            if (!r.done) {
                routines.Add(r);
            }
        }

        static void Step(Routine r) {
            r.done = !r.steps.MoveNext();
            r.at = Time.time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
        }

        static void Kill(Object obj) {
            if (obj is null || obj.destroyed) {
                return;
            }
            obj.destroyed = true;
            if (obj is Component c) {
                c.gameObject.components.Remove(c);
                return;
            }
            var g = (GameObject)obj;
            foreach (Transform child in g.transform.children.ToList()) {
                Kill(child.gameObject);
            }
            g.components.ForEach(component => component.destroyed = true);
            g.transform.Attach(null);
            objects.Remove(g);
        }

        static void Clear() {
            objects.ToList().ForEach(Kill);
            routines.Clear();
            destroys.Clear();
        }

        /// Empties the world and sets time, input and the quit flag back; registered scenes stay.
        public static void Reset() {
            Clear();
            Scene = nextScene = null;
            Time.time = Time.deltaTime = Time.unscaledTime = 0;
            Time.timeScale = 1;
            Keys.Clear();
            Quit = false;
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime => Host.FrameSeconds;
        public static float timeScale = 1;
    }

    public static class Input {
        public static bool anyKey => Host.Keys.Count > 0;
        public static bool GetKey(KeyCode key) => Host.Keys.Contains(key);
        /// Set by the host.
        public static Vector3 mousePosition { get; set; }
    }

    public enum KeyCode { None, Space, Escape }

    public enum Space { World, Self }

    /// Set by the host.
    public static class Screen {
        public static int width;
        public static int height;
    }

    public static class Application {
        public static void Quit() {
            Host.Quit = true;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
