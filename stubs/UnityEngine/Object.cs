// Stand-in for the Unity engine: objects, components, transforms and the messages Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }

    public enum Space { World, Self }

    public class Object
    {
        private string objectName = string.Empty;
        internal bool isDestroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original is Component c ? c.gameObject : original as GameObject;
            // A ScriptableObject or other asset that is neither a GameObject nor a Component
            // throws here, while Unity's Instantiate clones any Object.
            if (source == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var clone = Cloner.Clone(source, parent);
            if (original is Component component)
                return (T)(Object)clone.components[source.components.IndexOf(component)];
            return (T)(Object)clone;
        }

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            go.transform.root.gameObject.ownScene = Engine.DontDestroyScene;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            // Unity leaves the name of a new ScriptableObject empty, while this stub names it
            // after its type.
            instance.name = typeof(T).Name;
            Serialization.InitDefaults(instance);
            return instance;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneManagement.Scene ownScene;
        private bool active = true;

        internal SceneManagement.Scene scene
        {
            get => transform.parent == null ? ownScene : transform.root.gameObject.ownScene;
            set => ownScene = value;
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            ownScene = Engine.CreationScene;
            // Every GameObject gets a RectTransform in this stub, while Unity gives a plain
            // Transform and uses RectTransform only for UI objects.
            transform = new RectTransform();
            Attach(transform);
            Engine.OnObjectCreated(this);
            foreach (var type in types)
                AddComponent(type);
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Serialization.InitDefaults(component);
            Attach(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>()).FirstOrDefault();

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy)
                Engine.OnHierarchyActiveChanged(this, !before);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                Engine.OnEnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // World position here is just the local positions added up the parent chain. Unity
            // also applies each parent's rotation and scale, so the two agree only under
            // unrotated, unscaled parents.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, so the world position moves
        /// with the new parent. Unity does that only when the argument is false.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            bool before = gameObject.activeInHierarchy;
            if (newParent == null && parentTransform != null)
                gameObject.ownScene = parentTransform.gameObject.scene;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (before != gameObject.activeInHierarchy)
                Engine.OnHierarchyActiveChanged(gameObject, !before);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        /// <summary>
        /// relativeTo is ignored and the angles are added component by component. Unity composes
        /// the rotation as a quaternion in the given space, so results differ once more than one
        /// axis turns.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => localEulerAngles += eulers;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in children.ToList())
                foreach (var t in child.SelfAndDescendants())
                    yield return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }

    /// <summary>Finds and calls the messages Unity sends by name, on the most-derived class that declares them.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found))
                return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null)
                    break;
            }
            return cache[(type, name)] = found;
        }

        public static object Call(MonoBehaviour target, string name)
        {
            var method = Find(target.GetType(), name);
            if (method == null || method.GetParameters().Length != 0)
                return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public static bool Send(MonoBehaviour target, string name, object value)
        {
            var method = Find(target.GetType(), name);
            if (method == null)
                return false;
            var parameters = method.GetParameters();
            try
            {
                var result = method.Invoke(target, parameters.Length == 0 ? null : new[] { value });
                if (result is IEnumerator routine)
                    target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }

    /// <summary>Object.Instantiate: clones a GameObject hierarchy and remaps the references inside it.</summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CloneHierarchy(source, parent, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            Engine.OnInstantiated(clone);
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone;
            using (Engine.Building(parent != null ? parent.gameObject.scene : Engine.CreationScene))
            {
                clone = new GameObject(map.Count == 0 ? source.name + "(Clone)" : source.name);
                if (!source.activeSelf)
                    clone.SetActive(false);
                clone.transform.SetParent(parent);
                var st = (RectTransform)source.transform;
                var ct = (RectTransform)clone.transform;
                ct.localPosition = st.localPosition;
                ct.localScale = st.localScale;
                ct.localEulerAngles = st.localEulerAngles;
                ct.sizeDelta = st.sizeDelta;
                map[source] = clone;
                map[source.transform] = clone.transform;
                foreach (var component in source.components.Where(c => !(c is Transform)))
                {
                    var copy = clone.AddComponent(component.GetType());
                    map[component] = copy;
                    if (component is Behaviour b && !b.enabled)
                        ((Behaviour)copy).enabled = false;
                }
            }
            foreach (var child in source.transform.children.ToList())
                CloneHierarchy(child.gameObject, clone.transform, map);
            return clone;
        }

        // 엔진의 컴포넌트는 상태 전부를, 게임의 스크립트는 직렬화되는 필드만 복사한다.
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                bool isEngine = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (isEngine ? typeof(Delegate).IsAssignableFrom(field.FieldType) : !Serialization.IsSerialized(field))
                        continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(CopyValue(item, map));
                    return newList;
            }
            var valueType = value.GetType();
            bool isEngine = valueType.Assembly == typeof(Object).Assembly;
            if (valueType.IsPrimitive || valueType.IsEnum || !(isEngine || valueType.IsDefined(typeof(SerializableAttribute), false)) || value is Delegate)
                return value;
            var copy = valueType.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(valueType);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
