// Stand-in for Unity's object model (UnityEngine), which no registry serves: objects and their
// components, prefabs and Instantiate, activation, Destroy, and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool IsDestroyed => destroyed;

        // A destroyed object compares equal to null and tests false, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed, bNull = b is null || b.IsDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        /// <summary>
        /// Only a GameObject can be destroyed in this stub, because the argument is cast to one and
        /// a component throws; Unity's Destroy also takes a component and removes just that
        /// component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.Destroy((GameObject)obj, t);

        /// <summary>
        /// The rotation argument is ignored in this stub, unlike Unity, which gives the copy that
        /// rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            (copy as GameObject ?? (copy as Component).gameObject).transform.position = position;
            return copy;
        }

        // Copies the original's whole tree into the scene: public fields are copied, references into
        // the tree pointed at the copy; other fields keep their initial values.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject root = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(root, map);
            copy.name = root.name + "(Clone)";
            foreach (var (from, to) in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    if (!f.IsInitOnly && TryCopy(f.GetValue(from), map, out object value))
                        f.SetValue(to, value);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList())
                Engine.Wake(c);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name) { tag = from.tag, activeSelf = from.activeSelf };
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localScale = from.transform.localScale;
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (Component c in from.components)
            {
                var clone = (Component)Activator.CreateInstance(c.GetType());
                to.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in from.transform.children)
            {
                Transform copy = CopyTree(child.gameObject, map).transform;
                copy.parentTransform = to.transform;
                to.transform.children.Add(copy);
            }
            return to;
        }

        static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            if (value is IList list)
            {
                var items = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                {
                    TryCopy(list[i], map, out object item);
                    if (items is Array) items[i] = item;
                    else items.Add(item);
                }
                copy = items;
                return true;
            }
            return value == null || value is string || value.GetType().IsValueType;
        }
    }
#pragma warning restore CS0660, CS0661

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal readonly bool prefab;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        // A prefab is an asset: it stays out of the scene and gets no messages.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            transform = new Transform { gameObject = this };
            if (!prefab) Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            if (!prefab) Engine.Wake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!prefab && was != activeInHierarchy) Engine.SendTree(this, value ? "OnEnable" : "OnDisable");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool IsDestroyed => destroyed || gameObject.destroyed;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    // Position and scale only, relative to the parent; rotation is not kept.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 keep = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = keep;
            }
        }

        public Vector3 position
        {
            // The parent's scale is left out of position here, unlike Unity, where a scaled parent
            // also scales the child's local offset.
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = parent ? parent.lossyScale : Vector3.one;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored in this stub, so AddComponent adds nothing extra, unlike Unity,
        /// which adds the required components.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
