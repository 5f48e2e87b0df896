// Stand-in for the Unity engine: objects, components, transforms and Instantiate/Destroy/Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Keeps objects, game objects, components and transforms on Host's shared list. Constructing a
    /// GameObject registers it there, and Find and FindObjectsOfType read only the active scene
    /// objects from it. Destroy queues the object for the end of the frame, and Instantiate
    /// rebuilds a hierarchy, remapping the references inside it.
    /// </summary>
    public class Object {
        internal bool destroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Alive(Object o) => o is not null && !o.destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            GameObject clone = Instantiate(original, null);
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            return clone;
        }

        /// Clones the hierarchy; public fields are copied, and references into the original's hierarchy
        /// point at the clone's own parts.
        public static GameObject Instantiate(GameObject original, Transform parent) {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, parent, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform)) {
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object own) ? own : value);
                }
            }
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map) {
            var clone = new GameObject(original.name) { activeSelf = original.activeSelf };
            Transform from = original.transform, to = clone.transform;
            to.Attach(parent);
            (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
            map[original] = clone;
            map[from] = to;
            foreach (Component component in original.components.Where(c => c is not Transform)) {
                map[component] = clone.AddComponent(component.GetType());
            }
            foreach (Transform child in from.children) {
                Copy(child.gameObject, to, map);
            }
            return clone;
        }

        /// Deferred to the end of the frame, or to t scaled seconds from now.
        public static void Destroy(Object obj, float t = 0) {
            Host.destroys.Add((obj, Time.time + t));
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Active().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Host.objects.Add(this);
            foreach (Type type in components) {
                AddComponent(type);
            }
        }

        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// No message runs here, unlike Unity, which calls Awake at once on a component added to an
        /// active object.
        /// </summary>
        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) =>
            Host.Active().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A method name that no behaviour has is ignored here, whereas Unity by default logs an
        /// error that the message has no receiver.
        /// </summary>
        public void SendMessage(string methodName) {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
                Host.Call(behaviour, methodName);
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component {
        internal bool started;

        /// Runs to the first yield at once; the host's frames resume it.
        public void StartCoroutine(IEnumerator routine) {
            Host.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// Setting it keeps the world position.
        public Transform parent {
            get => parentTransform;
            set {
                Vector3 world = position;
                Attach(value);
                position = world;
            }
        }

        internal void Attach(Transform newParent) {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Quaternion rotation => parent is null ? localRotation : parent.rotation * localRotation;

        public Vector3 position {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children match here, unlike Unity, which follows a path such as "a/b".
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        /// Turns in local space.
        public void Rotate(Vector3 axis, float angle) {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Translate(Vector3 translation, Space relativeTo) {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }
    }
}
