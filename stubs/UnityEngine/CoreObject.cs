// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): no renderer, just the scene hierarchy and the script life cycle as Unity runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of this frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays);
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false);
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            // Only a GameObject or a Component can be cloned here; any other Object, such as a
            // ScriptableObject, fails this cast with an InvalidCastException, unlike Unity, which
            // can instantiate any Object.
            GameObject source = original is Component sc ? sc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, typeof(Behaviour), map);
                    if (from is Behaviour behaviour)
                    {
                        ((Behaviour)pair.Value).m_Enabled = behaviour.m_Enabled;
                    }
                }
            }
            copy.m_Name = source.m_Name + "(Clone)";
            copy.isAsset = false;
            if (parent != null)
            {
                copy.transform.SetParentRaw(parent);
                // With worldPositionStays only the world position is restored here, and localScale
                // keeps the copied value, unlike Unity, which also keeps the object's world scale
                // under the new parent.
                if (worldPositionStays)
                {
                    copy.transform.position = source.transform.position;
                }
            }
            else
            {
                EngineHost.roots.Add(copy);
            }
            GameObject.Activate(copy);
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.m_Name, true);
            copy.m_Active = source.m_Active;
            Transform from = source.transform;
            if (from is RectTransform rect)
            {
                copy.ReplaceTransform(new RectTransform { sizeDelta = rect.sizeDelta });
            }
            copy.transform.localPosition = from.localPosition;
            copy.transform.localScale = from.localScale;
            map[source] = copy;
            map[from] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                map[component] = made;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Copies the fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static void CopyFields(object from, object to, Type stopAt, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (!serialized || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    object value;
                    if (TryCopyValue(field.GetValue(from), map, out value))
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        private static bool TryCopyValue(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            // A null reference field is copied as null here. Unity's serializer cannot store null
            // in a serialized array, List or [Serializable] class field, so a Unity copy gets an
            // empty array or list, or a new instance, in its place.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            if (value is Object o)
            {
                Object mapped;
                copy = map.TryGetValue(o, out mapped) ? mapped : o;
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array made = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    TryCopyValue(array.GetValue(i), map, out item);
                    made.SetValue(item, i);
                }
                copy = made;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var made = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object item;
                    TryCopyValue(element, map, out item);
                    made.Add(item);
                }
                copy = made;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                copy = RuntimeHelpers.GetUninitializedObject(type);
                ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (constructor != null)
                {
                    constructor.Invoke(copy, null);
                }
                CopyFields(value, copy, typeof(object), map);
                return true;
            }
            return false;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            EngineHost.roots.Add(this);
        }

        internal GameObject(string name, bool asset)
        {
            m_Name = name;
            isAsset = asset;
            components.Add(new Transform { gameObject = this });
        }

        /// <summary>A template object that is not in the scene: its scripts never wake; Instantiate makes live copies.</summary>
        internal static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_Active || destroyed)
                {
                    return false;
                }
                Transform parent = transform.m_Parent;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        internal void ReplaceTransform(Transform made)
        {
            Transform old = transform;
            made.gameObject = this;
            made.m_Parent = old.m_Parent;
            made.children = old.children;
            made.localPosition = old.localPosition;
            made.localScale = old.localScale;
            foreach (Transform child in made.children)
            {
                child.m_Parent = made;
            }
            if (old.m_Parent != null)
            {
                old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = made;
            }
            components[0] = made;
            old.destroyed = true;
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_Active = value;
            OnActiveChanged(this, was);
        }

        internal static void OnActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        /// <summary>Awake then OnEnable, object by object, down the active hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is Behaviour behaviour && !component.destroyed)
                {
                    behaviour.Wake();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go, bool top = true)
        {
            if (!top && !go.m_Active)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    behaviour.Sleep();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject, false);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                }
                return transform;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour && activeInHierarchy)
            {
                behaviour.Wake();
            }
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>Calls the named method, of any access, on every script of an active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                {
                    MethodInfo method = MonoBehaviour.FindMethod(script.GetType(), methodName);
                    if (method == null)
                    {
                        continue;
                    }
                    received = true;
                    EngineHost.Call(script, method, method.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>An active object by name, or by path from a root ("Canvas/_UIParent").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject root in EngineHost.roots.ToArray())
            {
                Transform found = root.transform.FindActive(parts);
                if (found != null)
                {
                    return found.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool awoken;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Wake();
                    }
                    else
                    {
                        Sleep();
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Message("Awake");
            }
            if (m_Enabled && !enabledCalled && !destroyed && gameObject.activeInHierarchy)
            {
                enabledCalled = true;
                Message("OnEnable");
            }
        }

        internal void Sleep()
        {
            if (enabledCalled)
            {
                enabledCalled = false;
                Message("OnDisable");
            }
            if (this is MonoBehaviour script && !gameObject.activeInHierarchy)
            {
                script.StopAllCoroutines();
            }
        }

        internal virtual object Message(string name) { return null; }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (!methods.TryGetValue((type, name), out method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        internal override object Message(string name)
        {
            MethodInfo method = FindMethod(GetType(), name);
            return method == null ? null : EngineHost.Call(this, method, null);
        }

        internal void RunStart()
        {
            started = true;
            if (Message("Start") is IEnumerator routine)
            {
                StartCoroutine(routine);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            EngineHost.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in EngineHost.coroutines.Where(c => c.owner == this))
            {
                coroutine.finished = true;
            }
        }

        /// <summary>Calls the named method, of any access, after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            MethodInfo method = FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            EngineHost.invokes.Add(new EngineHost.Pending { target = this, method = method, due = Time.time + time });
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
