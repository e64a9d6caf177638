// Stand-in for the Unity engine (UnityEngine), which can't be had here: not the engine, only the
// members that the game's scripts call, with the engine behaviour they rest on (objects and
// components, messages called by name, frames, coroutines, scenes, resources). The host, example/
// and the tests, runs it through Engine. Nothing is drawn and no sound is played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host calls: one frame at a time, and a clean start between tests.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame, sceneToLoad = -1;
        internal static double time;
        public static bool running = true;

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            SceneManager.scenes.Clear();
            frame = 0;
            sceneToLoad = -1;
            time = 0;
            running = true;
        }

        public static void Step(float deltaTime)
        {
            if (sceneToLoad >= 0)
            {
                foreach (var o in objects.Where(o => !o.Root.kept))
                    o.destroyed = true;
                objects.RemoveAll(o => o.destroyed);
                var build = SceneManager.scenes[sceneToLoad];
                sceneToLoad = -1;
                build();
            }
            frame++;
            Time.deltaTime = deltaTime;
            time += deltaTime;
            // A scene's objects are all awake before any of them starts.
            var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var c in behaviours.Where(c => !c.awake && c.gameObject.activeInHierarchy))
                c.Awaken();
            foreach (var c in behaviours)
            {
                // A behaviour's enabled flag is never checked here, so a disabled script still
                // gets Start and Update, unlike Unity, which skips disabled behaviours.
                if (!c.gameObject.activeInHierarchy)
                    continue;
                if (!c.started)
                {
                    c.started = true;
                    if (c.Call("Start") is IEnumerator routine)
                        c.StartCoroutine(routine);
                }
                c.Call("Update");
            }
            foreach (var c in coroutines.ToList())
            {
                if (c.frame == frame || c.routine.Current is WaitForSeconds w && w.end > time + 1e-6)
                    continue;
                c.frame = frame;
                // Here only a destroyed owner ends a coroutine; Unity also stops coroutines when
                // the owner's object is deactivated.
                if (c.owner.gameObject.destroyed || !c.routine.MoveNext())
                    coroutines.Remove(c);
            }
        }
    }

    public class Object
    {
        public string name;

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        public readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool kept, destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here when activity changes, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        /// <summary>
        /// Awake waits for the next Step here, while Unity calls it at once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            var found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>
        /// A name that no component has is silently ignored here. Unity's SendMessage by default
        /// logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList())
                c.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public bool enabled = true;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        internal void Awaken()
        {
            awake = true;
            Call("Awake");
        }

        /// <summary>Calls the most derived method of that name, as the engine calls its messages.</summary>
        internal object Call(string methodName, object value = null)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                | BindingFlags.DeclaredOnly | BindingFlags.DoNotWrapExceptions;
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(methodName, flags);
                if (m != null)
                    return m.Invoke(this, flags, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
            }
            return null;
        }

        /// <summary>
        /// The coroutine starts even on an inactive object here, where Unity refuses and logs an
        /// error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine, frame = Engine.frame };
            if (routine.MoveNext())
                Engine.coroutines.Add(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(Delayed(methodName, time));
        }

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(methodName);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly double end;

        public WaitForSeconds(float seconds)
        {
            end = Engine.time + seconds;
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        /// <summary>
        /// World position is the sum of local positions; parent rotation and scale are ignored
        /// here, unlike Unity.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent)
        {
            var p = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = p;
        }

        public Transform FindChild(string childName)
        {
            return children.FirstOrDefault(c => c.gameObject.name == childName);
        }

        /// <summary>
        /// Angles only add up here and never wrap, while Unity keeps eulerAngles within 0 to 360.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            eulerAngles += axis * angle;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 back => new Vector3(0, 0, -1);
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : this;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner-game");

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            set { dataPath = value; }
        }

        /// <summary>
        /// Fixed to Android here, whatever the machine.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;

        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;

        public static void Quit()
        {
            foreach (var o in Engine.objects.ToList())
                o.SendMessage("OnApplicationQuit");
            Engine.running = false;
        }

        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/&lt;path&gt;.bytes beside the program.</summary>
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
            return File.Exists(file) ? new TextAsset { name = path, bytes = File.ReadAllBytes(file) } : null;
        }
    }

    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("leaderboard " + board + ": score " + score);
            // Always reports failure here.
            callback(false);
        }

        public static void ShowLeaderboardUI() => Console.WriteLine("leaderboard shown");
    }

    public class HideInInspector : Attribute { }

    public class Animator : Component
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Any parameter name is stored here. Unity warns about names the controller does not
        /// define and stores nothing.
        /// </summary>
        public void SetBool(string id, bool value) => parameters[id] = value;
        public bool GetBool(string id) => parameters.TryGetValue(id, out var v) && (bool)v;
        public void SetFloat(string id, float value) => parameters[id] = value;
        public float GetFloat(string id) => parameters.TryGetValue(id, out var v) ? (float)v : 0;
        /// <summary>
        /// A trigger stays true here until set otherwise; Unity resets it when a transition uses
        /// it.
        /// </summary>
        public void SetTrigger(string id) => parameters[id] = true;
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>
        /// Force mode does nothing here, and velocity never moves the transform, since no physics
        /// step runs.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse)
                velocity += force;
        }
    }

    public class Collider2D : Component { }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public class SpriteRenderer : Component { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public float volume = 1;

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound {0} at volume {1:0.##}", clip.name, volume));
        }
    }

    public class AndroidJavaObject
    {
        /// <summary>
        /// Always returns the type's default here; Unity reads the static field from Java.
        /// </summary>
        public T GetStatic<T>(string fieldName) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Slider : Component
    {
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The build's scenes by index, each a call that builds its objects; the host registers them.</summary>
        public static readonly List<Action> scenes = new List<Action>();

        public static int sceneCountInBuildSettings => scenes.Count;

        /// <summary>At the next frame the loaded scene's objects give way to that scene's, but for those kept.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.Events { }

namespace UnityEngine.Purchasing { }
