// Stand-in for Unity's Object (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        // Destroys at once (Unity waits for the end of the frame).
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.OnDestroyed();
        }

        internal virtual void OnDestroyed() { destroyed = true; }

        // A GameObject (or a component's GameObject) is copied with its children and components.
        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null).Instantiated();
            if (original is Component c)
            {
                GameObject copy = c.gameObject.Clone(null).Instantiated();
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            // Other objects get a shallow copy with the same name; Unity appends "(Clone)" to it.
            Object o = (Object)original.MemberwiseClone();
            o.destroyed = false;
            return o;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                T c = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (c != null) return c;
            }
            return null;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
    }
}
