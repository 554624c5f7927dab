// Stand-in for Unity's serializer: default values and placeholders for missing scene content, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Serialization
{
    /// <summary>
    /// FormerlySerializedAs only records the old name in this stub; Unity uses it to load data
    /// saved under that name into the renamed field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }

    public static class SerializedFill
    {
        /// <summary>
        /// Filling stops once more than four nested types are on the stack, so deep chains of
        /// serializable classes are left unfilled sooner than under Unity's own nesting limit.
        /// </summary>
        private const int MaxDepth = 4;
        private static readonly Assembly _stubs = typeof(Object).Assembly;
        private static readonly Type[] _roots = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(ScriptableObject), typeof(Object), typeof(object), typeof(ValueType) };
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _serialized = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _copied = new ConcurrentDictionary<Type, FieldInfo[]>();
        [ThreadStatic]
        private static List<Type> _stack;

        public static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static bool IsSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;

        private static FieldInfo[] Declared(Type type, Func<FieldInfo, bool> keep)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t is not null && !_roots.Contains(t); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(keep));
            }
            return list.ToArray();
        }

        internal static FieldInfo[] SerializedFields(Type type) => _serialized.GetOrAdd(type, t => Declared(t, IsSerialized));

        internal static FieldInfo[] CopiedFields(Type type) => _copied.GetOrAdd(type, t => Declared(t, f =>
            f.DeclaringType.Assembly == _stubs ? !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f)));

        public static void Fill(object target)
        {
            _stack ??= new List<Type>();
            if (_stack.Count > MaxDepth)
            {
                return;
            }
            _stack.Add(target.GetType());
            try
            {
                foreach (FieldInfo f in SerializedFields(target.GetType()))
                {
                    Type t = f.FieldType;
                    bool game = f.DeclaringType.Assembly != _stubs;
                    if (t.IsValueType)
                    {
                        if (game && !t.IsPrimitive && !t.IsEnum && t.Assembly != _stubs && IsSerializable(t) && SerializedFields(t).Length > 0)
                        {
                            object boxed = f.GetValue(target);
                            Fill(boxed);
                            f.SetValue(target, boxed);
                        }
                        continue;
                    }
                    object value = f.GetValue(target);
                    // A null or destroyed reference gets a default value here, and for fields
                    // declared outside the stub assembly a missing UnityEngine.Object reference
                    // becomes a placeholder object; Unity leaves an unassigned reference null.
                    if (value is null || value is Object o && !o)
                    {
                        value = Default(t, game);
                        if (value is not null)
                        {
                            f.SetValue(target, value);
                        }
                    }
                }
            }
            finally
            {
                _stack.RemoveAt(_stack.Count - 1);
            }
        }

        private static object Default(Type t, bool placeholders)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                // For a Component type, the placeholder is a new GameObject with that component
                // added; for a GameObject, it is a bare placeholder object; Unity never makes
                // objects for unassigned references.
                return placeholders ? Placeholder(t) : null;
            }
            if (IsSerializable(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t) &&
                !_stack.Contains(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is not null)
            {
                object value = Activator.CreateInstance(t, true);
                Fill(value);
                return value;
            }
            return null;
        }

        internal static Object Placeholder(Type t)
        {
            _stack ??= new List<Type>();
            if (_stack.Count > MaxDepth || _stack.Contains(t) || t.IsAbstract || t.ContainsGenericParameters)
            {
                return null;
            }
            if (t == typeof(GameObject))
            {
                return GameObject.CreatePlaceholder("Placeholder");
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                _stack.Add(t);
                try
                {
                    return GameObject.CreatePlaceholder(t.Name).AddComponent(t);
                }
                finally
                {
                    _stack.RemoveAt(_stack.Count - 1);
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                return ScriptableObject.CreateInstance(t);
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is null)
            {
                return null;
            }
            var blank = (Object)Activator.CreateInstance(t, true);
            blank.name = t.Name;
            return blank;
        }
    }

    internal static class Cloner
    {
        private static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? placement)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject root = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, pair.Value, map);
                    }
                }
                root.name = source.name + "(Clone)";
                root.SceneHandle = SceneManagement.SceneManager.ActiveHandle;
                root.transform.SetParent(parent, false);
                if (placement is not null)
                {
                    root.transform.SetPositionAndRotation(placement.Value.position, placement.Value.rotation);
                }
                else if (worldPositionStays)
                {
                    root.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
                }
                foreach (Object o in map.Values)
                {
                    if (o is Component c)
                    {
                        PlayerLoopDriver.Register(c);
                    }
                }
                root.SetActive(source.activeSelf);
                return map[original];
            }
            Object copy;
            if (original is ScriptableObject)
            {
                var so = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, so, null);
                ScriptableObject.All.Add(so);
                copy = so;
            }
            else
            {
                // Objects that are neither GameObject, Component nor ScriptableObject are copied
                // with MemberwiseClone, so reference-type fields stay shared with the original;
                // Unity's Instantiate duplicates the serialized data instead.
                copy = (Object)_memberwiseClone.Invoke(original, null);
                copy.NewInstanceId();
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Messages.Call(copy, "Awake");
                Messages.Call(copy, "OnEnable");
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, 0, source.IsPlaceholder, source.transform is RectTransform);
            go.SetActive(false);
            go.tag = source.tag;
            go.layer = source.layer;
            go.transform.CopyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.Components)
            {
                if (!(c is Transform) && !c.Destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Owner = go;
                    go.Components.Add(copy);
                    map[c] = copy;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in source.transform.Children)
            {
                if (!child.gameObject.Destroyed)
                {
                    GameObject childCopy = CopyTree(child.gameObject, map);
                    childCopy.transform.SetParent(go.transform, false);
                    childCopy.SetActive(child.gameObject.activeSelf);
                }
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFill.CopiedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map is not null && map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    }
                    return newArray;
            }
            Type t = value.GetType();
            // Past nesting depth eight, the original reference is returned rather than a copy, so
            // deeply nested objects end up shared between original and clone.
            if (t.IsValueType || depth > 8)
            {
                return value;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (SerializedFill.IsSerializable(t) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is null
                    ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
