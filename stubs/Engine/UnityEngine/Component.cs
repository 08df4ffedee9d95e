// Stand-in for Unity's Component and Behaviour (engine not available here).
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual Component Clone()
        {
            Component c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }

        internal override void OnDestroyed()
        {
            if (this is Transform) return; // a Transform goes only with its GameObject
            base.OnDestroyed();
            // The component leaves the list at once, so GetComponent stops returning it within the
            // same frame.
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
