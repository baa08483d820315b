// A plain stand-in for the Unity engine, which can't run here: objects, components and the
// transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var component = original as Component;
            var source = component is null ? (GameObject)original : component.gameObject;
            var copy = Copy(source, null);
            // The copy is always activated here, whereas Unity's Instantiate keeps the original's
            // active state, so an inactive prefab gives an inactive clone there.
            copy.SetActive(true);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            return component is null ? copy : copy.components[source.components.IndexOf(component)];
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            var transform = copy.transform;
            transform.parent = parent;
            transform.localPosition = source.transform.localPosition;
            transform.localRotation = source.transform.localRotation;
            transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Skip(1))
            {
                // The shallow clone keeps every reference the original held, whereas Unity points
                // references to objects inside the copied hierarchy at their copies.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour script)
                {
                    script.started = false;
                    script.routines = new List<(IEnumerator routine, int frame)>();
                }
                copy.components.Add(clone);
            }
            foreach (var child in source.transform.children)
                Copy(child.gameObject, transform);
            return copy;
        }

        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        /// <summary>
        /// Only components are searched here, so looking for GameObject finds nothing, whereas
        /// Unity can return GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type) => Engine.Live().Where(type.IsInstanceOfType).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<(IEnumerator routine, int frame)> routines = new List<(IEnumerator routine, int frame)>();

        // Runs to the first yield at once; Engine.Frame advances it one step a frame after that.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add((routine, Time.frameCount));
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // The parent's rotation and scale are ignored.
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                var world = position;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string childName) => children.Find(child => child.gameObject.name == childName);

        // Turns about z so that the local y axis points along the value.
        public Vector3 up
        {
            set => localRotation = Quaternion.Euler(new Vector3(0, 0, (float)(Math.Atan2(-value.x, value.y) * 180 / Math.PI)));
        }

        // Rotation here is kept about z only, and a 3D look at a point has no single z angle.
        public void LookAt(Vector3 worldPosition)
        {
        }
    }
}
