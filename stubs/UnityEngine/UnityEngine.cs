// A stand-in for the Unity engine, not the engine itself: the few types and members that the
// scripts in src/Assets/scripts and the example call, and a frame loop that the host's part runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }

    public record struct Vector3(float x, float y, float z);

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Debug
    {
        // Unity's player keeps its log in a file; standard output is the example's screen.
        static readonly StreamWriter log = new("Player.log") { AutoFlush = true };

        public static void Log(object message) => log.WriteLine(message);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        // Set by the host's part for the next frame only.
        public static bool pressed, released;

        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && released;
    }

    public class Object
    {
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject { tag = original.tag };
            copy.transform.position = position;
            copy.components.AddRange(original.components.Select(component => component.CopyTo(copy)));
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>
        /// In this stub the object leaves the scene at once. Unity only marks it and destroys it
        /// after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj) => PlayerLoop.scene.Remove(obj);
    }

    public class GameObject : Object
    {
        public string tag;
        public Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;

        // A prefab is made with inScene: false and stays out of the scene, as a Unity asset does.
        public GameObject(bool inScene = true)
        {
            if (inScene) PlayerLoop.scene.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Searches only this object's own components, active or not. Unity's version also searches
        /// child objects and by default skips inactive ones.
        /// </summary>
        public T GetComponentInChildren<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// An undefined tag gives an empty array here. Unity throws an exception for a tag that is
        /// not defined in the Tag Manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            PlayerLoop.scene.Where(obj => obj.activeSelf && obj.tag == tag).ToArray();
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal Component CopyTo(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Camera : Component
    {
        public Vector3 ScreenToWorldPoint(Vector3 position) => (Vector2)transform.position + (Vector2)position;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(routine);
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        readonly float end;

        public WaitForSeconds(float seconds) => end = PlayerLoop.time + seconds;

        public override bool keepWaiting => PlayerLoop.time < end;
    }

    // What the Unity player does each frame, for the host's part to call.
    public static class PlayerLoop
    {
        public const float deltaTime = 1f / 16;
        internal static float time;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        public static void Clear()
        {
            time = 0;
            scene.Clear();
            coroutines.Clear();
        }

        public static void RunFrame()
        {
            time += deltaTime;
            var behaviours = scene.ToArray().SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToArray();
            // This stub calls Start even for behaviours on inactive objects, and calls no Awake or
            // OnEnable before it. Unity waits until the object is active.
            foreach (var behaviour in behaviours.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(behaviour => behaviour.gameObject.activeSelf))
            {
                Call(behaviour, "Update");
            }
            foreach (var routine in coroutines.ToArray())
            {
                if (!(routine.Current is CustomYieldInstruction wait && wait.keepWaiting)) Resume(routine);
            }
            Input.pressed = Input.released = false;
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            try
            {
                behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static void Resume(IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                {
                    if (!coroutines.Contains(routine)) coroutines.Add(routine);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            coroutines.Remove(routine);
        }
    }
}
