// Stand-in for Unity's Object, Component, Behaviour, MonoBehaviour and GameObject: scene objects with
// a name, a tag, an active flag, a Transform and components; found by name and tag; cloned with
// their children by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        /// <summary>
        /// Only a null reference converts to false here, while Unity also treats a destroyed object
        /// as false and as equal to null.
        /// </summary>
        public static implicit operator bool(Object o) => (object)o != null;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Clones a GameObject with its children and components, or a component's GameObject (then
        /// returning the clone's component). References into the original hierarchy point at the
        /// matching clones; the clone is awoken when active.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            Component component = original as Component;
            GameObject source = component ? component.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            foreach (GameObject g in copy.Tree())
            {
                Engine.Wake(g);
            }
            return component ? map[component] : copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name);
            g.tag = source.tag;
            g.activeSelf = source.activeSelf;
            g.transform.CopyLocal(source.transform, parent);
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, g.transform, map);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object clone))
            {
                return clone;
            }
            if (value is System.Array array)
            {
                System.Array copy = (System.Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        /// <summary>
        /// The tag is read-only in this stub, while Unity's Component.tag can also be set.
        /// </summary>
        public string tag => go.tag;

        public bool active => go.active;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public Rigidbody rigidbody => go.rigidbody;

        public GUIText guiText => (GUIText)go.GetComponent(typeof(GUIText));

        public GUITexture guiTexture => (GUITexture)go.GetComponent(typeof(GUITexture));

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T GetComponent<T>() where T : Component => go.GetComponent<T>();

        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);

        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool awoken;

        [NonSerialized]
        internal bool started;

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.InvokeRepeating(this, methodName, time, repeatRate);

        /// <summary>
        /// Nothing is returned in this stub, while Unity's StartCoroutine returns a Coroutine that
        /// can be yielded on or stopped.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StartCoroutine_Auto(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        internal bool activeSelf = true;

        internal bool inScene;

        string tagName = "Untagged";

        readonly Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = (Transform)Attach(new Transform());
            Engine.Add(this);
        }

        public string tag
        {
            get => tagName;
            set => tagName = value;
        }

        public Transform transform => ownTransform;

        public GameObject gameObject => this;

        /// <summary>Active in the hierarchy: its own flag and every parent's are set.</summary>
        public bool active => activeSelf && (ownTransform.parent == null || ownTransform.parent.gameObject.active);

        public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));

        public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Attach(new T());
            if (component is MonoBehaviour script)
            {
                Engine.Wake(script);
            }
            return component;
        }

        internal Component Attach(Component component)
        {
            component.go = this;
            components.Add(component);
            return component;
        }

        public void SetActive(bool value) => Engine.SetActive(this, value, false);

        public void SetActiveRecursively(bool state) => Engine.SetActive(this, state, true);

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponentInChildren(Type type)
        {
            foreach (GameObject g in Tree())
            {
                Component found = g.active ? g.GetComponent(type) : null;
                if (found)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Tree())
            {
                if (g.active)
                {
                    found.AddRange(g.components.FindAll(c => c is T).ConvertAll(c => (T)c));
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The options are ignored, so no error is raised when no script has the method, while
        /// Unity reports an error in that case under SendMessageOptions.RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options) => SendToScripts(methodName);

        /// <summary>Calls a message on each of this object's scripts that has it.</summary>
        internal void SendToScripts(string message, params object[] args)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour script)
                {
                    Engine.Send(script, message, args);
                }
            }
        }

        /// <summary>
        /// The name is matched whole, while Unity's GameObject.Find also reads a name containing
        /// '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.Find(g => g.active && g.name == name);

        /// <summary>
        /// Any tag string is accepted here and simply finds nothing, while Unity throws when the
        /// tag is not defined in its tag manager; the same holds for FindGameObjectsWithTag below.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(g => g.active && g.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(g => g.active && g.tag == tag).ToArray();

        /// <summary>This object and its descendants, parents before children.</summary>
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in ownTransform.children.ToArray())
            {
                foreach (GameObject g in child.gameObject.Tree())
                {
                    yield return g;
                }
            }
        }
    }
}
