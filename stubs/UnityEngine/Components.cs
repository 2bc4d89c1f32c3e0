// Stands in for Unity's built-in components: plain 2D physics bodies and colliders (the host delivers
// collisions), audio that plays for its clip's length, an animator that keeps its parameters, and
// renderers, cameras, lights and particles that keep what they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float drag;
        public bool isKinematic;

        public void AddForce(Vector2 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            // The position is ignored, so no spin results; Unity also adds torque when the point
            // lies off the centre of mass.
            AddForce(force);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 center;
    }

    public class Collider : Component
    {
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;

        public ContactPoint2D(Vector2 point, Vector2 normal)
        {
            this.point = point;
            this.normal = normal;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;

        public Collision2D(GameObject other, ContactPoint2D[] contacts, Vector2 relativeVelocity)
        {
            gameObject = other;
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }
    }

    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public enum AudioRolloffMode
    {
        Linear
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Real time since start stands in here; Unity's dspTime follows the samples the audio
        /// system has processed.
        /// </summary>
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }

    // Plays on real time, as the sound device does: for the clip's length, or until paused when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        bool m_playing;
        double m_startTime;

        public bool isPlaying
        {
            get { return m_playing && clip != null && (loop || AudioSettings.dspTime < m_startTime + clip.length); }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time)
        {
            m_playing = true;
            m_startTime = time;
        }

        public void Pause()
        {
            m_playing = false;
        }
    }

    public struct AnimatorStateInfo
    {
        string m_name;

        internal AnimatorStateInfo(string name)
        {
            m_name = name;
        }

        public bool IsName(string name)
        {
            return m_name == name;
        }
    }

    // Keeps its bools and triggers; no clips run here, so a trigger moves the state at once to the
    // state it leads to in the controller (asset data the scene gives).
    public class Animator : Behaviour
    {
        public string state = "";
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        [NonSerialized] public HashSet<string> triggers = new HashSet<string>();
        Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_bools.TryGetValue(name, out value) && value;
        }

        public void SetTrigger(string name)
        {
            // Triggers stay in this set for good, whereas Unity resets a trigger once a transition
            // consumes it.
            triggers.Add(name);
            string next;
            if (transitions.TryGetValue(name, out next))
            {
                state = next;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Returns an empty sprite, ignoring texture, rect and pivot, unlike Unity, which cuts
            // the sprite from the texture.
            return new Sprite();
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Behaviour
    {
        public string sortingLayerName = "Default";
        Material m_material;

        public Material material
        {
            get { return m_material ?? (m_material = new Material()); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public int particleCount;
        public Vector3 lastEmitPosition;

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color color)
        {
            // Only count and last position are kept; velocity, size, lifetime and colour are
            // ignored, and unlike Unity's the count never drops.
            particleCount++;
            lastEmitPosition = position;
        }
    }
}
