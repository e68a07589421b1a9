// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int s_nextInstanceId;

        readonly int m_instanceId;
        string m_objectName = "";
        internal bool m_destroyed;

        public Object()
        {
            m_instanceId = ++s_nextInstanceId;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_objectName;
        }

        internal virtual void SetName(string value)
        {
            m_objectName = value ?? "";
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_instanceId;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsAlive(Object o)
        {
            return !o.m_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null;
            bool yNull = y is null;
            if (xNull && yNull)
            {
                return true;
            }
            if (yNull)
            {
                return !IsAlive(x);
            }
            if (xNull)
            {
                return !IsAlive(y);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !(exists is null) && IsAlive(exists);
        }

        // Destroy happens at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.m_destroyed)
            {
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is null || obj.m_destroyed)
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go == null)
            {
                return;
            }
            go = go.transform.root.gameObject;
            go.SetSceneRecursive(SceneManager.DontDestroyOnLoadHandle);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in EngineLoop.FindLive(typeof(T)))
            {
                return (T)o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EngineLoop.FindLive(typeof(T)))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }

        // Instantiate: clone a GameObject hierarchy (or the object holding a component).
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, position, rotation);
        }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.m_destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            if (sourceObject == null && original is Component)
            {
                sourceObject = ((Component)original).gameObject;
            }
            if (sourceObject == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType(), typeof(Object), null);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> components = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObjectTree(sourceObject, map, components);
            clone.name = sourceObject.name + "(Clone)";
            clone.m_activeSelf |= sourceObject.m_isAsset;
            foreach (KeyValuePair<Component, Component> pair in components)
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(Component), map);
            }

            Transform t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
            }
            if (rotation.HasValue)
            {
                t.rotation = rotation.Value;
            }

            // Come alive as the scene would: Awake and OnEnable down the new hierarchy.
            if (clone.activeInHierarchy)
            {
                clone.ActivateTree();
            }

            if (original is Component)
            {
                return map[original];
            }
            return clone;
        }

        static GameObject CloneObjectTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> components)
        {
            GameObject copy = new GameObject(source.name, source.m_activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            foreach (Component c in source.m_components)
            {
                Component cc;
                if (c is Transform)
                {
                    cc = copy.ReplaceTransform(c.GetType());
                    Transform from = (Transform)c;
                    Transform to = (Transform)cc;
                    to.m_localPosition = from.m_localPosition;
                    to.m_localRotation = from.m_localRotation;
                    to.m_localScale = from.m_localScale;
                }
                else
                {
                    cc = copy.CreateComponent(c.GetType());
                    if (c is Behaviour)
                    {
                        ((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled;
                    }
                }
                map[c] = cc;
                components.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CloneObjectTree(child.gameObject, map, components);
                childCopy.transform.AttachTo(copy.transform);
            }
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_cloneFields = new Dictionary<Type, FieldInfo[]>();
        static readonly object s_keepOwn = new object();
        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Instance fields down to (not into) the engine's own base classes, private ones too.
        static FieldInfo[] GetCloneFields(Type type, Type stopAt)
        {
            FieldInfo[] fields;
            if (s_cloneFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            // Fields are chosen by reflection alone here, so the private and non-serialized fields
            // of the game's components are copied too; Unity's Instantiate copies only serialized
            // fields (public ones or those marked SerializeField) and leaves the rest as the new
            // object's constructor and initialisers set them.
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly)
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_cloneFields[type] = fields;
            return fields;
        }

        // Values and engine references are copied (references into the original hierarchy point
        // at the clone's counterparts); arrays, lists and the game's [Serializable] data get their
        // own copy; anything else (dictionaries, delegates, ...) stays as the clone's constructor
        // made it, so the clone shares no state with the original.
        static void CopyFields(object from, object to, Type type, Type stopAt, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in GetCloneFields(type, stopAt))
            {
                object value = Remap(f.GetValue(from), map, 0);
                if (value != s_keepOwn)
                {
                    f.SetValue(to, value);
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (!(o is null))
            {
                Object mapped;
                if (map != null && map.TryGetValue(o, out mapped))
                {
                    return mapped;
                }
                return value;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (array.Rank == 1)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(RemapElement(copy.GetValue(i), map, depth), i);
                    }
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type, list.Count);
                foreach (object item in list)
                {
                    copy.Add(RemapElement(item, map, depth));
                }
                return copy;
            }
            if (type.IsSerializable && depth < 8 && !(type.Namespace ?? "").StartsWith("System"))
            {
                object copy = s_memberwiseClone.Invoke(value, null);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object fieldValue = Remap(f.GetValue(value), map, depth + 1);
                        if (fieldValue != s_keepOwn)
                        {
                            f.SetValue(copy, fieldValue);
                        }
                    }
                }
                return copy;
            }
            return s_keepOwn;
        }

        static object RemapElement(object item, Dictionary<Object, Object> map, int depth)
        {
            object value = Remap(item, map, depth + 1);
            return value == s_keepOwn ? item : value;
        }
    }
}
