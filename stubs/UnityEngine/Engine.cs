// A plain stand-in for the Unity engine, so that this project's scripts run outside it: scene objects,
// components, input, camera and physics, with only the members that the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Clones the GameObject of original with every component (each Renderer with a material of its
        /// own) and returns the clone's component that stands where original stood.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Component
        {
            GameObject source = original.gameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.components.Clear();
            foreach (Component component in source.components)
            {
                Component copy = component.Clone(clone);
                if (copy is Renderer renderer)
                {
                    renderer.material = new Material { color = renderer.material.color };
                }
                clone.components.Add(copy);
            }
            clone.transform = clone.GetComponent<Transform>();
            return (T)clone.components[source.components.IndexOf(original)];
        }

        /// <summary>Nothing to free: textures and sprites live in managed memory here.</summary>
        public static void Destroy(Object obj)
        {
        }
    }

    public class GameObject : Object
    {
        public string name;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; internal set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineLoop.current.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs routine to its first yield at once; the loop resumes it from there.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.current.Resume(routine);
        }
    }

    /// <summary>Position and size only: no rotation is used.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Transform parent;

        public Vector3 position => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        /// <summary>Keeps the local position and scale: the project only calls it with worldPositionStays false.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            parent = p;
        }
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    /// <summary>A box of its transform's world size around its world position.</summary>
    public class Collider : Component
    {
        /// <summary>How far along ray its box is entered, or infinity where the ray misses it.</summary>
        internal float Distance(Ray ray)
        {
            Vector3 centre = transform.position;
            Vector3 size = transform.lossyScale;
            float near = 0;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float low = centre[i] - Math.Abs(size[i]) / 2;
                float high = centre[i] + Math.Abs(size[i]) / 2;
                if (ray.direction[i] == 0)
                {
                    if (ray.origin[i] < low || ray.origin[i] > high)
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (low - ray.origin[i]) / ray.direction[i];
                float t2 = (high - ray.origin[i]) / ray.direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>Finds the nearest collider of the current scene whose box the ray passes through.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (GameObject o in EngineLoop.current.objects)
            {
                Collider box = o.GetComponent<Collider>();
                float distance = box == null ? float.PositiveInfinity : box.Distance(ray);
                if (distance < nearest)
                {
                    nearest = distance;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>One screen pixel is one world unit; rays run along +z from the camera's plane.</summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject o in EngineLoop.current.objects)
                {
                    if (o.GetComponent<Camera>() != null)
                    {
                        return o.GetComponent<Camera>();
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(pos + transform.position, new Vector3(0, 0, 1));
    }

    public static class Input
    {
        public static Vector3 mousePosition => EngineLoop.current.mousePosition;

        /// <summary>True only in the frame where the left button (0) went down.</summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && EngineLoop.current.mouseDown;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Not a Unity API: plays the engine's loop for one scene. Creating one starts a new scene, which is
    /// the one that new GameObjects, Camera.main, Input and Physics belong to.
    /// </summary>
    public class EngineLoop
    {
        internal static EngineLoop current;
        internal readonly List<GameObject> objects = new List<GameObject>();
        internal bool mouseDown;
        internal Vector3 mousePosition;
        readonly List<(IEnumerator routine, double wake)> coroutines = new List<(IEnumerator, double)>();
        double time;

        public EngineLoop()
        {
            current = this;
        }

        /// <summary>Calls Awake on every MonoBehaviour, then Start.</summary>
        public void Start()
        {
            Call("Awake");
            Call("Start");
        }

        /// <summary>One frame of 1/60 s: sets the mouse, calls Update, then resumes the coroutines that are due.</summary>
        public void Frame(bool mouseDown, Vector3 mousePosition)
        {
            this.mouseDown = mouseDown;
            this.mousePosition = mousePosition;
            time += 1.0 / 60;
            Call("Update");
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.wake <= time)
                {
                    coroutines.Remove(coroutine);
                    Resume(coroutine.routine);
                }
            }
        }

        internal void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((routine, time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        void Call(string message)
        {
            foreach (GameObject o in objects.ToArray())
            {
                foreach (Component component in o.components.ToArray())
                {
                    MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (component is MonoBehaviour && method != null)
                    {
                        method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                    }
                }
            }
        }
    }
}
