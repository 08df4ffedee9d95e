// Stand-in for Unity's GameObject (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        // Every live GameObject.
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        internal void Attach(Component c, bool awake = true)
        {
            c.gameObject = this;
            components.Add(c);
            if (awake && c is MonoBehaviour mb) EngineLoop.Added(mb);
        }

        /// <summary>
        /// Only sets the flag: unlike Unity, no OnEnable or OnDisable is called, and a behaviour
        /// still waiting for Awake gets it in the next EngineLoop.RunFrame.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
        }

        // Awake for the copied behaviours once the whole copy exists.
        internal GameObject Instantiated()
        {
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true)) EngineLoop.Added(mb);
            return this;
        }

        // Calls the named method, at once, on each behaviour of this object that has it.
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour ? c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                // Unlike Unity, a missing receiver logs no error, and a receiving method without
                // exactly one parameter makes Invoke throw instead of being called without the
                // value.
                if (m != null) m.Invoke(c, new[] { value });
            }
        }

        // A name with '/' is a path: an object of the first name, then its children by Transform.Find.
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/', 2);
            if (path.Length == 2)
            {
                foreach (GameObject go in all)
                {
                    Transform t = go.name == path[0] ? go.transform.Find(path[1]) : null;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in all) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Only a MeshRenderer is added; Unity's primitives also get a MeshFilter and a
            // collider.
            go.AddComponent<MeshRenderer>();
            return go;
        }

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            all.Remove(this);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroyed();
            transform.SetParent(null, false);
            foreach (Component c in components) c.destroyed = true;
        }

        // Deep copy: components by MemberwiseClone rebound to the copy, children copied below it.
        internal GameObject Clone(Transform parent)
        {
            // The copy keeps the original's name; Unity's Instantiate appends "(Clone)" to it.
            GameObject copy = (GameObject)MemberwiseClone();
            copy.destroyed = false;
            copy.components = new List<Component>();
            all.Add(copy);
            foreach (Component c in components)
            {
                // Fields of the copied components still point at the original's objects, whereas
                // Unity remaps references inside the copied hierarchy to the copies.
                Component cc = c.Clone();
                copy.Attach(cc, false);
                if (cc is Transform t) copy.transform = t;
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }
}
