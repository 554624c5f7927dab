// Stand-in for Unity's engine objects (UnityEngine.Object, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Equality and the bool conversion treat destroyed instances as
    /// null, Instantiate and Destroy hand off to Cloner and PlayerLoopDriver, and the Find methods
    /// walk GameObject.All and ScriptableObject.All. Components forward lookups and tags to their
    /// owning GameObject, and MonoBehaviour runs coroutines and Invoke through Coroutines.
    /// </summary>
    public class Object
    {
        private static int _nextId;
        private int _instanceId = Interlocked.Increment(ref _nextId);
        private string _name = "";
        internal bool Destroyed;

        public string name
        {
            get => this is Component c && c.Owner is not null ? c.Owner.name : _name;
            set
            {
                if (this is Component c && c.Owner is not null)
                {
                    c.Owner.name = value;
                }
                else
                {
                    _name = value ?? "";
                }
            }
        }

        internal void NewInstanceId() => _instanceId = Interlocked.Increment(ref _nextId);

        public override string ToString() => $"{name} ({GetType().FullName})";

        public static bool operator ==(Object a, Object b)
        {
            if (a is null)
            {
                return b is null || b.Destroyed;
            }
            if (b is null)
            {
                return a.Destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj is not null && !obj.Destroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && Destroyed;

        public override int GetHashCode() => _instanceId;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, (position, rotation));

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, true, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, (position, rotation));

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj is not null && !obj.Destroyed)
            {
                PlayerLoopDriver.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored here, and every object goes to Lifecycle.DestroyNow,
        /// whereas Unity uses the flag to permit destroying assets.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Lifecycle.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is not null)
            {
                go.transform.root.gameObject.SceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
                Lifecycle.RefreshHierarchy(go.transform.root.gameObject);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();

        private static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (go.Destroyed || !go.InScene || !includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                result.AddRange(go.Components.Where(c => type.IsInstanceOfType(c) && !c.Destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)));
            }
            result.AddRange(ScriptableObject.All.Where(s => !s.Destroyed && type.IsInstanceOfType(s)));
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject Owner;
        internal bool Awoken;
        internal bool EnabledCalled;
        internal bool Started;

        public GameObject gameObject => Destroyed ? throw Missing(this) : Owner;

        public Transform transform => Destroyed ? throw Missing(this) : Owner?.transform;

        internal static MissingReferenceException Missing(Object o) =>
            new MissingReferenceException($"The object of type '{o.GetType().Name}' has been destroyed but you are still trying to access it.");

        public string tag
        {
            get => Owner.tag;
            set => Owner.tag = value;
        }

        public bool CompareTag(string tag) => Owner.CompareTag(tag);

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public Component GetComponent(Type type) => Owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => Owner.TryGetComponent(out component);

        public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => Owner.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Owner.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Owner.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => Owner.GetComponentsInChildren(includeInactive, result);

        public void GetComponentsInChildren<T>(List<T> result) => Owner.GetComponentsInChildren(false, result);

        public T GetComponentInParent<T>() => Owner.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Owner.GetComponentsInParent<T>(includeInactive);

        public T[] GetComponents<T>() => Owner.GetComponents<T>();

        public void GetComponents<T>(List<T> result) => Owner.GetComponents(result);

    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Lifecycle.Refresh(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (Destroyed || Owner is null || !Owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine, null);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, null, routine);

        public void Invoke(string methodName, float time) => StartInvoke(methodName, time, -1f);

        public void CancelInvoke() => Coroutines.StopInvokes(this, null);

        public void CancelInvoke(string methodName) => Coroutines.StopInvokes(this, methodName);

        public bool IsInvoking(string methodName) => Coroutines.IsInvoking(this, methodName);

        private void StartInvoke(string methodName, float time, float repeatRate)
        {
            Coroutine c = Coroutines.Start(this, InvokeRoutine(Messages.Find(GetType(), methodName), time, repeatRate));
            c.InvokeName = methodName;
        }

        private IEnumerator InvokeRoutine(System.Reflection.MethodInfo method, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Messages.Invoke(this, method);
                if (repeatRate < 0f)
                {
                    yield break;
                }
                yield return new WaitForSeconds(repeatRate);
            }
        }

    }

    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> All = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => Create(type, true);

        internal static ScriptableObject Create(Type type, bool fill)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            All.Add(so);
            if (fill)
            {
                SerializedFill.Fill(so);
            }
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }
}
