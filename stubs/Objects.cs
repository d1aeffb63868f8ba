// Stand-in for the Unity engine (UnityEngine): the objects, components and values that the game's
// scripts, example/ and the tests use, with Unity's meaning. Nothing is drawn or played.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // The object goes at the end of this frame, or t scaled seconds later.
        public static void Destroy(Object obj, float t = 0)
        {
            // Only GameObjects can be destroyed here: a component passed in fails the cast and
            // throws, where Unity removes just that component.
            var g = (GameObject)obj;
            g.destroyAt = System.Math.Min(g.destroyAt, Time.time + t);
        }

        // Copies a prefab (or any object) into the scene, each component with its own state.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var from = original as GameObject;
            var copy = new GameObject(from.name + "(Clone)") { tag = from.tag, activeSelf = from.activeSelf };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in from.components)
            {
                // Components are copied field by field, so references to other objects keep
                // pointing at the originals. Unity points references inside the copied hierarchy
                // at the copies.
                var part = c.Copy();
                part.gameObject = copy;
                copy.components.Add(part);
            }
            return copy as T;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public readonly Transform transform;
        public readonly List<Component> components = new List<Component>();
        internal float destroyAt = float.PositiveInfinity;
        internal bool destroyed;

        // A prefab is kept as an asset: the scene does not hold it.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            if (!prefab)
                Engine.scene.Add(this);
        }

        /// <summary>
        /// No OnEnable or OnDisable message is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Active scene objects only; null when none has the name.
        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.activeSelf && g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Runs the coroutine up to its first yield at once; the frames run the rest.
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);

        public void StopAllCoroutines() => Engine.Stop(this);

        public void Invoke(string methodName, float time) => StartCoroutine(Calls(methodName, time, -1));

        public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Calls(methodName, time, repeatRate));

        IEnumerator Calls(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
            while (repeatRate >= 0)
            {
                yield return new WaitForSeconds(repeatRate);
                Engine.Send(this, methodName);
            }
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public void Translate(Vector3 translation) => position = position + translation;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    // A box of this size centred on the object's position.
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Camera : Component
    {
        public float aspect;
        /// <summary>
        /// The first Camera on any active object counts here, while Unity's Camera.main needs the
        /// MainCamera tag.
        /// </summary>
        public static Camera main => Engine.scene.Where(g => g.activeSelf).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Material
    {
        public Vector2 mainTextureOffset;
    }

    public class Animator : Component
    {
        public Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.parameters = new Dictionary<string, bool>(parameters);
            return copy;
        }
    }

    // Plays from the moment its scene loads, as playOnAwake does.
    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }
}
