// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform). Not a renderer: objects, hierarchy, activation and the
// lifecycle calls behave as in Unity; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// No == operator is defined here, so a destroyed object still differs from null, unlike Unity,
    /// where destroyed objects compare equal to null.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Clones the original's whole hierarchy; references that point inside it are pointed at the clones.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            Engine.holdRefresh++;
            GameObject clone = CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is Component component)
                {
                    RemapFields(component, map);
                }
            }
            clone.transform.SetParent(parent);
            Engine.holdRefresh--;
            Engine.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false);
            clone.activeSelf = source.activeSelf;
            map[source] = clone;
            foreach (var component in source.components)
            {
                // MemberwiseClone copies every field, serialized or not, and leaves plain
                // reference values such as a List<int> shared with the original, while Unity
                // copies only serialized fields and gives the clone its own copies.
                var copy = component is Transform ? clone.transform : (Component)component.CloneShallow();
                if (!(component is Transform))
                {
                    copy.gameObject = clone;
                    clone.components.Add(copy);
                    if (copy is Behaviour behaviour)
                    {
                        behaviour.awoken = behaviour.started = behaviour.enabledCalled = false;
                    }
                }
                map[component] = copy;
            }
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)clone.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localEulerAngles = from.localEulerAngles;
            to.sizeDelta = from.sizeDelta;
            foreach (var child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(clone.transform);
            }
            return clone;
        }

        static void RemapFields(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object obj)
                    {
                        field.SetValue(component, map.TryGetValue(obj, out var mapped) ? mapped : obj);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is Object item && map.TryGetValue(item, out var mappedItem))
                            {
                                copy.SetValue(mappedItem, i);
                            }
                        }
                        field.SetValue(component, copy);
                    }
                    else if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
                    {
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list)
                        {
                            copy.Add(item is Object o && map.TryGetValue(o, out var mappedItem) ? mappedItem : item);
                        }
                        field.SetValue(component, copy);
                    }
                    else if (value is Events.UnityEvent)
                    {
                        // The clone's events start with no listeners here, while Unity keeps the
                        // listeners set in the inspector.
                        field.SetValue(component, Activator.CreateInstance(value.GetType()));
                    }
                }
            }
        }

        public static void Destroy(Object obj)
        {
            // Destruction is immediate here, while Unity's Destroy waits until the end of the
            // frame.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                // Behaviours get OnDisable through this deactivation, but OnDestroy is never
                // called, unlike Unity.
                go.SetActive(false);
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyImmediate(child.gameObject);
                }
                go.transform.SetParent(null);
                Engine.objects.Remove(go);
                foreach (var component in go.components)
                {
                    component.destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                if (component is Behaviour behaviour)
                {
                    behaviour.enabled = false;
                }
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Empty here, while Unity moves the object to a scene kept across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.objects.ToList())
            {
                if (go.activeInHierarchy && !go.InPrefab)
                {
                    var found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal object CloneShallow()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        public bool activeSelf { get; internal set; } = true;
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool refresh)
        {
            this.name = name;
            // Every new object gets a RectTransform here, while in Unity a new GameObject gets a
            // plain Transform.
            var rectTransform = new RectTransform();
            rectTransform.gameObject = this;
            components.Add(rectTransform);
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InPrefab
        {
            get { return prefab || (transform.parent != null && transform.parent.gameObject.InPrefab); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public new string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public override string ToString()
        {
            return gameObject.name;
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken;
        internal bool started;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                enabledValue = value;
                Engine.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The returned Coroutine is not tied to the run, and the engine waits only on
            // WaitForSeconds, so yielding it resumes the caller next frame, not after the nested
            // routine ends as in Unity.
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.coroutines.RemoveAll(c => c.routine == routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }
    }

    public class Transform : Component
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        /// <summary>
        /// Local position, scale and rotation stay as they were here, while Unity's SetParent by
        /// default keeps the world position and adjusts the local values.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            Engine.Refresh(gameObject);
        }

        public void SetAsFirstSibling()
        {
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Insert(0, this);
            }
        }
    }

    /// <summary>
    /// Every object's transform. anchoredPosition is the x/y of localPosition.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
