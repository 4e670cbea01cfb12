// Stand-in for the Unity engine's built-in components and assets (colliders, rigidbodies, renderers,
// animator, particles, audio, camera, terrain, gizmos): plain state, no physics, rendering or sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    // The host makes one for each contact it delivers.
    public class Collision
    {
        /// <summary>
        /// Unity's Collision also carries contact points, impulse and relative velocity; here the
        /// other collider is its only data.
        /// </summary>
        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; private set; }
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
    }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    // Blank placeholders for art and sound assets.
    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float startWidth;
        public float endWidth;

        public void SetPositions(Vector3[] newPositions)
        {
            positions = newPositions.ToArray();
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// A parameter never set reads false here with no message; Unity logs a warning when the
        /// controller has no parameter of that name.
        /// </summary>
        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        // The stand-in's own record of the last clip played once, for the host to see what was heard.
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            lastOneShot = oneShot;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.enabled); }
        }
    }

    // A flat terrain.
    public class Terrain : Behaviour
    {
        /// <summary>
        /// Ignores the position; Unity returns the terrain's height at the point's x and z.
        /// </summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            return 0f;
        }
    }

    // Draws nothing: gizmos are the editor's.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
