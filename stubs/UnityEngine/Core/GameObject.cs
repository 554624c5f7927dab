// Stand-in for Unity's engine (UnityEngine.GameObject): runs the game's code, renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal int SceneHandle;
        internal bool IsPlaceholder;
        private Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, SceneManager.ActiveHandle, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, SceneManager.ActiveHandle, false, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, int sceneHandle, bool placeholder, bool rect)
        {
            this.name = name;
            SceneHandle = sceneHandle;
            IsPlaceholder = placeholder;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.Owner = this;
            Components.Add(_transform);
            All.Add(this);
        }

        internal static GameObject CreatePlaceholder(string name) => new GameObject(name, 0, true, false);

        public Transform transform => Destroyed ? throw Component.Missing(this) : _transform;

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && !Destroyed && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => _transform.root.gameObject.SceneHandle != 0;

        /// <summary>
        /// Any int is kept here, whereas Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => _tag;
            // Any non-null string is stored, whereas Unity throws when the tag is not defined in
            // the project's tag list.
            set => _tag = value ?? "Untagged";
        }

        public Scene scene => new Scene(_transform.root.gameObject.SceneHandle);

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Lifecycle.RefreshHierarchy(this);
            }
        }

        public bool CompareTag(string tag) => _tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Fired when a placeholder answers a lookup with a new blank component, before its Awake, as if the missing
        // content had carried it from the start.
        public static event Action<Component> PlaceholderComponentAdded;

        public Component AddComponent(Type componentType) => AddComponent(componentType, null);

        private Component AddComponent(Type componentType, Action<Component> beforeAwake)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.Owner = this;
                    _transform.MoveTo(rect);
                    Components[0] = rect;
                    _transform = rect;
                }
                return _transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed is not null && GetComponent(needed) is null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Owner = this;
            Components.Add(component);
            SerializedFill.Fill(component);
            beforeAwake?.Invoke(component);
            PlayerLoopDriver.Register(component);
            Lifecycle.Refresh(component);
            return component;
        }

        private static bool CanCreate(Type type) =>
            typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters;

        private Component Blank(Type type) =>
            IsPlaceholder && !Destroyed && CanCreate(type) ? AddComponent(type, c => PlaceholderComponentAdded?.Invoke(c)) : null;

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// Unity's GetComponent gives null for a missing type. Here a live placeholder adds a blank
        /// component of that type and raises PlaceholderComponentAdded before its Awake.
        /// </summary>
        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType) ?? Blank(type);

        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)Components.FirstOrDefault(c => c is T);
            return component is not null;
        }

        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public void GetComponents<T>(List<T> result)
        {
            result.Clear();
            result.AddRange(Components.OfType<T>());
        }

        public Component[] GetComponents(Type type) => Components.Where(type.IsInstanceOfType).ToArray();

        // Unity's rule for the InChildren lookups: the object itself is always searched; below it, a child that is not
        // active (and all under it) is skipped unless includeInactive.
        private IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            yield return this;
            foreach (Transform child in _transform.Children.ToArray())
            {
                if (!includeInactive && !child.gameObject.activeSelf)
                {
                    continue;
                }
                foreach (GameObject go in child.gameObject.Descendants(includeInactive))
                {
                    yield return go;
                }
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        /// <summary>
        /// A placeholder also searches its inactive children, and when nothing matches it grows a
        /// blank child through BlankChild; Unity just returns null.
        /// </summary>
        public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
            Descendants(includeInactive || IsPlaceholder).SelectMany(g => g.Components).FirstOrDefault(type.IsInstanceOfType) ?? BlankChild(type);

        // A placeholder's missing child content: each blank component looked up in the children gets its own child.
        private Component BlankChild(Type type)
        {
            if (!IsPlaceholder || Destroyed || !CanCreate(type))
            {
                return null;
            }
            GameObject child = CreatePlaceholder(type.Name);
            child.transform.SetParent(transform, false);
            return child.Blank(type);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.Components).OfType<T>().ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (Transform t = _transform; t is not null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.Components.OfType<T>());
                }
            }
            return result.ToArray();
        }

        private static IEnumerable<GameObject> SceneObjects() =>
            All.Where(g => !g.Destroyed && g.InScene).ToArray();

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                return SceneObjects().Where(g => g._transform.parent is null && g.activeInHierarchy && g.name == parts[0])
                    .Select(g => parts.Length == 1 ? g : g._transform.Find(parts[1])?.gameObject)
                    .FirstOrDefault(g => g is not null && g.activeInHierarchy);
            }
            return SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
    }
}
