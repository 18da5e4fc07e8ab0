// A stand-in for the Unity engine, not the engine: the parts, UI, TextMeshPro text and scene loading
// that the scripts in src/ call. Nothing is rendered or played: a visible change prints one line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        public float speed = 1;
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.GetValueOrDefault(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public bool isKinematic;
    }

    public class Collider2D : Component
    {
    }

    /// <summary>
    /// The stand-in's one way to start and stop what plays: particles and sounds.
    /// </summary>
    public abstract class PlayingPart : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.Show(gameObject, gameObject.name + " started");
        }

        public void Stop()
        {
            isPlaying = false;
            Engine.Show(gameObject, gameObject.name + " stopped");
        }
    }

    public class ParticleSystem : PlayingPart
    {
        float rate;
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// A copy that writes through to its system.
        /// </summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float rateOverTime { get => system.rate; set => system.rate = value; }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : PlayingPart
    {
        public AudioClip clip;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0, 1); }
    }

    public class Slider : Component
    {
        float current;
        public float minValue;
        public float maxValue = 1;
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }

    public class Button : Component
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>
        /// Single ends every live object; either way the host's builder for the index makes the scene.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.Load(sceneBuildIndex, mode == LoadSceneMode.Additive);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        string current = "";

        public string text
        {
            get => current;
            set
            {
                current = value;
                UnityEngine.Engine.Show(gameObject, gameObject.name + ": " + value);
            }
        }
    }
}
