// A plain stand-in for the Unity engine, not the engine: the frame loop, scene loading, input,
// time and the small API through which the host (the player's part) runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's own API for the host: the scene registry, frames, keys, the mouse and quit.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<(Rigidbody2D, Rigidbody2D)> touching = new HashSet<(Rigidbody2D, Rigidbody2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static int suspendAwake;
        static string pendingScene;
        internal static string sceneName = "";

        /// <summary>
        /// Builders by scene name. A builder creates the scene's objects and sets their fields.
        /// </summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static Vector3 mousePosition { get; set; }
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// GetKeyDown returns true for the key during the next frame only.
        /// </summary>
        public static void PressKey(KeyCode key) => keysPressed.Add(key);

        /// <summary>
        /// Destroys every object and clears time, input and the scene, as a fresh start of the player.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
            {
                DestroyNow(go);
            }
            destroyQueue.Clear();
            coroutines.Clear();
            touching.Clear();
            keysPressed.Clear();
            keysDown.Clear();
            pendingScene = null;
            sceneName = "";
            quitRequested = false;
            mousePosition = Vector3.zero;
            Time.Reset();
            SceneManager.Reset();
        }

        /// <summary>
        /// Unloads the scene, builds the named one, wakes its objects and reports it loaded.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in objects.Where(g => g.transform.parent is null && !g.kept).ToList())
            {
                DestroyNow(go);
            }
            sceneName = name;
            suspendAwake++;
            try
            {
                build();
            }
            finally
            {
                suspendAwake--;
            }
            AwakeAll();
            SceneManager.Loaded(name);
            FlushDestroyed();
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>
        /// One frame: Start, physics, Update, coroutines, LateUpdate, layout, destroys, scene load.
        /// </summary>
        public static void Frame(float deltaTime = 1 / 60f)
        {
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
            Time.Advance(deltaTime);

            foreach (var b in Live(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Physics();
            foreach (var b in Live(b => b.started))
            {
                Send(b, "Update");
            }
            foreach (var c in coroutines.ToList())
            {
                if (!c.done && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var b in Live(b => b.started))
            {
                Send(b, "LateUpdate");
            }
            foreach (var layout in Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<LayoutGroup>()))
            {
                layout.Rebuild();
            }
            FlushDestroyed();
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Every live object, roots in creation order, each followed by its descendants.
        /// </summary>
        public static IEnumerable<GameObject> Hierarchy() => objects.Where(g => g.transform.parent is null).ToList().SelectMany(Tree);

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.ToList().SelectMany(t => Tree(t.gameObject)));

        static IEnumerable<MonoBehaviour> Live(Func<MonoBehaviour, bool> which) =>
            behaviours.Where(b => b.awoken && which(b)).ToList().Where(b => b && b.gameObject.activeInHierarchy && which(b));

        /// <summary>
        /// Awake runs once for each behaviour on an active object, unless a scene or a clone is
        /// still being put together.
        /// </summary>
        internal static void AwakeAll()
        {
            if (suspendAwake > 0)
            {
                return;
            }
            foreach (var b in behaviours.ToList())
            {
                if (!b.awoken && b && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
        }

        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                method = messages[key] = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs a coroutine to its next yield: WaitForSeconds waits in scaled time, anything else
        /// waits one frame.
        /// </summary>
        static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            // Only WaitForSeconds is waited out here; a yielded IEnumerator or Coroutine waits
            // just one frame, whereas Unity runs it and waits for it to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void EndInactiveCoroutines()
        {
            foreach (var c in coroutines.Where(c => !c.owner || !c.owner.gameObject.activeInHierarchy))
            {
                c.done = true;
            }
        }

        internal static GameObject GameObjectOf(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        static void FlushDestroyed()
        {
            foreach (var obj in destroyQueue.ToList())
            {
                DestroyNow(obj);
            }
            destroyQueue.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            var go = GameObjectOf(obj);
            if (go.destroyed)
            {
                return;
            }
            foreach (var child in go.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            go.transform.parent?.children.Remove(go.transform);
            foreach (var component in go.components)
            {
                component.destroyed = true;
                behaviours.Remove(component as MonoBehaviour);
            }
            go.destroyed = true;
            objects.Remove(go);
            EndInactiveCoroutines();
        }

        /// <summary>
        /// Copies the original's whole GameObject hierarchy with its active state, components and
        /// their serialized fields. References into the copied hierarchy, listeners included, point
        /// at the copy's counterparts. Local positions are kept under the new parent.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suspendAwake++;
            try
            {
                copy = CopyTree(GameObjectOf(original), map);
                foreach (var pair in map.Where(p => p.Key is Component))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
                copy.name += "(Clone)";
                copy.transform.SetParent(parent, false);
            }
            finally
            {
                suspendAwake--;
            }
            AwakeAll();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.SetActiveQuietly(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// The engine's own components copy all their state; scripts copy their public fields, as
        /// Unity serializes them.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform source)
            {
                var target = (Transform)to;
                target.localPosition = source.localPosition;
                target.angle = source.angle;
                if (source is RectTransform rect)
                {
                    ((RectTransform)target).sizeDelta = rect.sizeDelta;
                }
                return;
            }
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || type.Assembly == typeof(Engine).Assembly)
                    {
                        object value = field.GetValue(from);
                        if (value is Object obj && map.TryGetValue(obj, out var counterpart))
                        {
                            value = counterpart;
                        }
                        else if (value is UnityEventBase unityEvent)
                        {
                            value = unityEvent.Remap(map);
                        }
                        field.SetValue(to, value);
                    }
                }
            }
        }

        /// <summary>
        /// Bodies move by their velocities in scaled time; two bodies whose rectangles start to
        /// overlap both get OnCollisionEnter2D.
        /// </summary>
        static void Physics()
        {
            // Bodies move once per frame by deltaTime, with no gravity and no FixedUpdate sent;
            // Unity steps physics at fixedDeltaTime and pulls dynamic bodies down with a gravity
            // scale of 1 by default.
            var bodies = Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList();
            foreach (var body in bodies)
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                body.transform.angle += body.angularVelocity * Time.deltaTime;
            }
            // Each body's rectangle is bounded once, then every pair is compared.
            var boxes = bodies.Where(b => b.transform is RectTransform).Select(b => (body: b, box: Bounds((RectTransform)b.transform))).ToList();
            var now = new HashSet<(Rigidbody2D, Rigidbody2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    // Any two active bodies whose rectangles overlap collide here, without
                    // Collider2D components, and they keep passing through each other; Unity needs
                    // colliders and pushes non-trigger bodies apart.
                    if (Overlap(boxes[i].box, boxes[j].box))
                    {
                        now.Add((boxes[i].body, boxes[j].body));
                    }
                }
            }
            foreach (var (a, b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Collide(a, b);
                Collide(b, a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Collide(Rigidbody2D body, Rigidbody2D other)
        {
            foreach (var b in body.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, "OnCollisionEnter2D", new Collision2D(other.gameObject));
            }
        }

        static (float minX, float maxX, float minY, float maxY) Bounds(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return (corners.Min(c => c.x), corners.Max(c => c.x), corners.Min(c => c.y), corners.Max(c => c.y));
        }

        static bool Overlap((float minX, float maxX, float minY, float maxY) a, (float minX, float maxX, float minY, float maxY) b) =>
            a.minX < b.maxX && b.minX < a.maxX && a.minY < b.maxY && b.minY < a.maxY;
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 with no setter in this stub; Unity lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
            unscaledDeltaTime = unscaledDelta;
            unscaledTime += unscaledDelta;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Space is the only key in this stub; Unity's KeyCode covers every key.
    /// </summary>
    public enum KeyCode { Space }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        public static Vector3 mousePosition => Engine.mousePosition;
    }

    public static class Application
    {
        public static void Quit() => Engine.quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) ? (float)v : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists in this stub; Unity also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// LoadScene takes effect at the end of the frame, with the builder registered for the name.
    /// </summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        internal static void Reset() => sceneLoaded = null;
    }
}
