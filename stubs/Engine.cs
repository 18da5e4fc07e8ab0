// A stand-in for the Unity engine, not the engine: the objects, values and input that the scripts
// in src/ call, and the frame loop, scenes and triggers that a host drives through Engine.
// Nothing is rendered: each visible change prints one line to standard output instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static T FindObjectOfType<T>() where T : Object
        {
            // Searches every component of every loaded object, active or not, while Unity's
            // FindObjectOfType skips inactive objects unless it is asked to include them.
            return Engine.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool loaded, ended;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.made.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            // Only changes a flag and prints a line: Update and the other messages still reach
            // scripts on an inactive object, whereas Unity stops calling them.
            if (value != activeSelf)
            {
                Engine.Show(this, name + (value ? " shown" : " hidden"));
            }
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { holder = this };
            components.Add(component);
            // Awake and Start wait for the next frame's StartPending, while Unity calls Awake at
            // once inside AddComponent on an active object.
            if (component is MonoBehaviour script)
            {
                Engine.pending.Add(script);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        internal GameObject holder;

        // As in the engine, a part whose scene has ended may no longer be used.
        public GameObject gameObject => holder.ended ? throw new MissingReferenceException(holder.name + " has been destroyed") : holder;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        // No parent is ever rotated here, so the world and local angles are one value.
        public Vector3 eulerAngles;
        public Vector3 localEulerAngles { get => eulerAngles; set => eulerAngles = value; }

        public void SetParent(Transform parent)
        {
            // Only appends to the new parent's list: the child stays in any earlier parent's list,
            // and a null parent throws, while Unity moves the child and treats null as the scene
            // root.
            parent.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Run(this, routine);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TextAreaAttribute : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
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
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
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
    }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // The upper bound is excluded.
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            Console.WriteLine("quit");
            quitting?.Invoke();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum KeyCode
    {
        Escape,
        Mouse0
    }

    /// <summary>
    /// Set by the host; a press lasts one frame, a held button and an axis until the host changes them.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        public static readonly HashSet<string> buttonsPressed = new HashSet<string>();
        public static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => keysPressed.Contains(key);
        public static bool GetButtonDown(string button) => buttonsPressed.Contains(button);
        public static bool GetButton(string button) => buttonsHeld.Contains(button) || buttonsPressed.Contains(button);
        public static float GetAxis(string axis) => axes.GetValueOrDefault(axis);
    }

    /// <summary>
    /// The host's side: a builder for each scene index, frames, and objects that begin or stop touching.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> made = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<(GameObject, GameObject)> touching = new List<(GameObject, GameObject)>();
        static readonly List<Routine> routines = new List<Routine>();
        static double now;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        internal static void Show(GameObject gameObject, string line)
        {
            if (gameObject.loaded)
            {
                Console.WriteLine(line);
            }
        }

        internal static void Load(int index, bool additive)
        {
            if (!additive)
            {
                scripts.ToList().ForEach(s => Call(s, "OnDestroy"));
                objects.ForEach(o => (o.loaded, o.ended) = (false, true));
                objects.Clear();
                scripts.Clear();
                pending.Clear();
                touching.Clear();
            }
            Console.WriteLine($"scene {index} loaded");
            scenes[index]();
            made.ForEach(o => o.loaded = true);
            objects.AddRange(made);
            made.Clear();
        }

        /// <summary>
        /// Awake and Start for new scripts, FixedUpdate, OnTriggerStay2D, Update, then the coroutines that
        /// are due; scripts made during the frame get Awake and Start at its end.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            now += seconds;
            StartPending();
            scripts.ToList().ForEach(s => Call(s, "FixedUpdate"));
            foreach ((GameObject a, GameObject b) in touching.ToList())
            {
                Trigger("OnTriggerStay2D", a, b);
            }
            scripts.ToList().ForEach(s => Call(s, "Update"));
            foreach (Routine routine in routines.ToList())
            {
                if (routine.due <= now)
                {
                    Step(routine);
                }
            }
            StartPending();
            Input.keysPressed.Clear();
            Input.buttonsPressed.Clear();
        }

        public static void Touch(GameObject a, GameObject b)
        {
            if (!touching.Contains((a, b)))
            {
                touching.Add((a, b));
                Trigger("OnTriggerEnter2D", a, b);
            }
        }

        public static void Part(GameObject a, GameObject b)
        {
            if (touching.Remove((a, b)))
            {
                Trigger("OnTriggerExit2D", a, b);
            }
        }

        static void Trigger(string message, GameObject a, GameObject b)
        {
            foreach (MonoBehaviour script in a.components.OfType<MonoBehaviour>())
            {
                Call(script, message, b.GetComponent<Collider2D>());
            }
            foreach (MonoBehaviour script in b.components.OfType<MonoBehaviour>())
            {
                Call(script, message, a.GetComponent<Collider2D>());
            }
        }

        static void StartPending()
        {
            List<MonoBehaviour> added = pending.ToList();
            pending.Clear();
            scripts.AddRange(added);
            added.ForEach(s => Call(s, "Awake"));
            added.ForEach(s => Call(s, "Start"));
        }

        // Messages are found by name, private ones too; only the most derived one is called.
        static void Call(MonoBehaviour script, string message, params object[] arguments)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = script.GetType(); script.holder.loaded && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, flags);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(script, arguments);
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.Error.WriteLine(e.InnerException);
                    }
                    return;
                }
            }
        }

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        // Runs a coroutine to its next yield; WaitForSeconds counts game time, anything else waits a frame.
        static void Step(Routine routine)
        {
            bool more = false;
            try
            {
                more = routine.owner.holder.loaded && routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            if (more && routine.owner.holder.loaded)
            {
                routine.due = now + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0);
            }
            else
            {
                routines.Remove(routine);
            }
        }
    }
}
