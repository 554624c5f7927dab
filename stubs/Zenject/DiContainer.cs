// Replaces Zenject's container (Zenject.DiContainer): bindings, resolution and injection as the game's installers use them.
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }

        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }

        public ZenjectException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class InjectContext
    {
        public DiContainer Container { get; internal set; }

        internal Type MemberType;
        internal object Id;
        internal Type ObjectType;
        internal bool Optional;
        internal object DefaultValue;
    }

    public class LazyInject<T>
    {
        private readonly DiContainer _container;
        private readonly InjectContext _context;
        private bool _resolved;
        private T _value;

        internal LazyInject(DiContainer container, InjectContext context)
        {
            _container = container;
            _context = context;
        }

        public T Value
        {
            get
            {
                if (!_resolved)
                {
                    _value = (T)_container.Resolve(new InjectContext { MemberType = typeof(T), Id = _context.Id, ObjectType = _context.ObjectType, Optional = _context.Optional });
                    _resolved = true;
                }
                return _value;
            }
        }
    }

    public class DiContainer
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, List<Binding>> _byContract = new Dictionary<Type, List<Binding>>();
        private readonly HashSet<Type> _signals = new HashSet<Type>();
        internal readonly Dictionary<Type, int> LateTickOrders = new Dictionary<Type, int>();
        internal readonly DiContainer Parent;

        public DiContainer(DiContainer parent = null)
        {
            Parent = parent;
        }

        public Transform DefaultParent { get; set; }

        public Binder<T> Bind<T>() => NewBinding<T>(new[] { typeof(T) });

        public Binder<T> BindInterfacesTo<T>() => NewBinding<T>(typeof(T).GetInterfaces());

        public Binder<T> BindInterfacesAndSelfTo<T>() => NewBinding<T>(typeof(T).GetInterfaces().Append(typeof(T)));

        public Binder<T> BindInstance<T>(T instance)
        {
            Binder<T> binder = Bind<T>();
            binder.Binding.Kind = ProviderKind.Instance;
            binder.Binding.Instance = instance;
            return binder;
        }

        public void BindInstances(params object[] instances)
        {
            foreach (object instance in instances)
            {
                Add(new Binding(this, new[] { instance.GetType() }, instance.GetType()) { Kind = ProviderKind.Instance, Instance = instance });
            }
        }

        public Binder<TValue> BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue> => HolderBinding<TValue, TFactory>();

        public Binder<TValue> BindFactory<TParam1, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TValue> => HolderBinding<TValue, TFactory>();

        public Binder<TItem> BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem> => HolderBinding<TItem, TPool>();

        // A signal declared where no SignalBus is bound is declared on the bus that its container resolves.
        internal void Declare(Type signal)
        {
            DiContainer owner = this;
            while (owner.Parent != null && !owner._byContract.ContainsKey(typeof(SignalBus)))
            {
                owner = owner.Parent;
            }
            owner._signals.Add(signal);
        }

        public void BindLateTickableExecutionOrder<T>(int order) => LateTickOrders[typeof(T)] = order;

        internal bool IsDeclared(Type signal) => _signals.Contains(signal) || Parent != null && Parent.IsDeclared(signal);

        private Binder<T> NewBinding<T>(IEnumerable<Type> contracts) => new Binder<T>(Add(new Binding(this, contracts.ToArray(), typeof(T))));

        private Binder<T> HolderBinding<T, THolder>() => new Binder<T>(Add(new Binding(this, new[] { typeof(THolder) }, typeof(T)) { Holder = typeof(THolder), Scope = Scope.Cached }));

        private Binding Add(Binding binding)
        {
            _bindings.Add(binding);
            foreach (Type contract in binding.Contracts)
            {
                if (!_byContract.TryGetValue(contract, out List<Binding> list))
                {
                    _byContract[contract] = list = new List<Binding>();
                }
                list.Add(binding);
            }
            return binding;
        }

        private List<Binding> Matches(InjectContext context) =>
            _byContract.TryGetValue(context.MemberType, out List<Binding> list) ? list.Where(b => b.Matches(context)).ToList() : new List<Binding>();

        /// <summary>
        /// This does nothing in this stub because each Bind call registers its binding at once,
        /// unlike Zenject, where FlushBindings finishes bindings that are still being built.
        /// </summary>
        public void FlushBindings()
        {
        }

        public void ResolveRoots()
        {
            foreach (Binding binding in _bindings.Where(b => b.NonLazy).ToList())
            {
                binding.GetInstance(new InjectContext { Container = this, MemberType = binding.Contracts.FirstOrDefault() ?? binding.Concrete });
            }
        }

        public T Resolve<T>() => (T)Resolve(new InjectContext { MemberType = typeof(T) });

        public T TryResolve<T>() => (T)Resolve(new InjectContext { MemberType = typeof(T), Optional = true });

        public List<T> ResolveAll<T>() => ResolveAll(typeof(T), null, false).Cast<T>().ToList();

        public T Instantiate<T>(params object[] extraArgs) => (T)Instantiate(typeof(T), extraArgs);

        public void Inject(object target) => InjectMembers(target, null);

        internal object Resolve(InjectContext context)
        {
            Type type = context.MemberType;
            if (type == typeof(DiContainer) && context.Id == null)
            {
                return this;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
            {
                return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this, context }, null);
            }
            for (DiContainer container = this; container != null; container = container.Parent)
            {
                List<Binding> matches = container.Matches(context);
                if (matches.Count > 1)
                {
                    throw new ZenjectException($"Found multiple matches when only one was expected for type '{type}'{Describe(context)}");
                }
                if (matches.Count == 1)
                {
                    return matches[0].GetInstance(new InjectContext { Container = container, MemberType = type, Id = context.Id, ObjectType = context.ObjectType });
                }
            }
            Type element = ElementType(type);
            if (element != null)
            {
                IList all = ResolveAll(element, context, false);
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, all.Count);
                    all.CopyTo(array, 0);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in all)
                {
                    list.Add(item);
                }
                return list;
            }
            if (context.Optional)
            {
                return context.DefaultValue ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
            throw new ZenjectException($"Unable to resolve '{type}'{Describe(context)}");
        }

        private static string Describe(InjectContext context) =>
            (context.Id != null ? $" with ID '{context.Id}'" : "") + (context.ObjectType != null ? $" while building object with type '{context.ObjectType}'" : "");

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        internal IList ResolveAll(Type type, InjectContext context, bool localOnly)
        {
            var result = new List<object>();
            var request = new InjectContext { MemberType = type, Id = context?.Id, ObjectType = context?.ObjectType };
            for (DiContainer container = this; container != null; container = localOnly ? null : container.Parent)
            {
                foreach (Binding binding in container.Matches(request))
                {
                    result.Add(binding.GetInstance(new InjectContext { Container = container, MemberType = type, Id = request.Id, ObjectType = request.ObjectType }));
                }
            }
            return result;
        }

        internal object Instantiate(Type type, object[] extraArgs, Action<object> constructed = null)
        {
            TypeInfo info = TypeInfo.Get(type);
            if (info.Constructor == null)
            {
                throw new ZenjectException($"Unable to find a constructor for '{type}'");
            }
            var args = new List<object>(extraArgs ?? Array.Empty<object>());
            object[] values = info.Constructor.GetParameters().Select(p => ResolveMember(type, p.ParameterType, p, args)).ToArray();
            object instance;
            try
            {
                instance = info.Constructor.Invoke(values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            constructed?.Invoke(instance);
            InjectMembers(instance, args);
            return instance;
        }

        internal void InjectMembers(object target, List<object> args)
        {
            Type type = target.GetType();
            TypeInfo info = TypeInfo.Get(type);
            foreach (FieldInfo field in info.Fields)
            {
                field.SetValue(target, ResolveMember(type, field.FieldType, field, args));
            }
            foreach (PropertyInfo property in info.Properties)
            {
                property.SetValue(target, ResolveMember(type, property.PropertyType, property, args));
            }
            foreach (MethodInfo method in info.Methods)
            {
                object[] values = method.GetParameters().Select(p => ResolveMember(type, p.ParameterType, p, args)).ToArray();
                try
                {
                    method.Invoke(target, values);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private object ResolveMember(Type objectType, Type memberType, ICustomAttributeProvider member, List<object> args)
        {
            var attribute = (InjectAttribute)member.GetCustomAttributes(typeof(InjectAttribute), true).FirstOrDefault();
            if (attribute?.Id == null && args != null)
            {
                int index = args.FindIndex(a => a != null && memberType.IsInstanceOfType(a));
                if (index >= 0)
                {
                    object arg = args[index];
                    args.RemoveAt(index);
                    return arg;
                }
            }
            var parameter = member as ParameterInfo;
            bool hasDefault = parameter != null && parameter.HasDefaultValue;
            return Resolve(new InjectContext
            {
                MemberType = memberType,
                Id = attribute?.Id,
                ObjectType = objectType,
                Optional = attribute != null && attribute.Optional || hasDefault,
                DefaultValue = hasDefault ? parameter.DefaultValue : null
            });
        }

        // The container that injected each game object: a blank component that a placeholder adds later is injected
        // by it, as the missing prefab's own component would have been.
        private static readonly ConditionalWeakTable<GameObject, DiContainer> Injectors = new ConditionalWeakTable<GameObject, DiContainer>();
        private static readonly ConditionalWeakTable<MonoBehaviour, object> InjectedBlanks = new ConditionalWeakTable<MonoBehaviour, object>();

        static DiContainer()
        {
            GameObject.PlaceholderComponentAdded += component =>
            {
                for (Transform transform = component.transform; transform != null; transform = transform.parent)
                {
                    if (Injectors.TryGetValue(transform.gameObject, out DiContainer container))
                    {
                        if (component is MonoBehaviour behaviour && !(behaviour is Context))
                        {
                            InjectedBlanks.AddOrUpdate(behaviour, null);
                            container.InjectMembers(behaviour, null);
                        }
                        return;
                    }
                }
            };
        }

        internal void InjectHierarchy(GameObject gameObject, Component main, object[] args, bool contextRoot, HashSet<object> done = null)
        {
            Injectors.AddOrUpdate(gameObject, this);
            if (!contextRoot)
            {
                var context = gameObject.GetComponents<GameObjectContext>().FirstOrDefault();
                if (context != null)
                {
                    if (context.Container == null)
                    {
                        context.Run(this, main, args);
                    }
                    return;
                }
            }
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                InjectHierarchy(transform.GetChild(i).gameObject, main, args, false, done);
            }
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                if (!(behaviour is Context) && !InjectedBlanks.TryGetValue(behaviour, out _) && (done == null || done.Add(behaviour)))
                {
                    InjectMembers(behaviour, behaviour == main && args != null ? new List<object>(args) : null);
                }
            }
        }

        internal GameObject InstantiatePrefab(Object prefab, Transform parent, string name, out bool active)
        {
            GameObject original = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (original == null)
            {
                throw new ZenjectException("Tried to instantiate a null prefab");
            }
            active = original.activeSelf;
            original.SetActive(false);
            GameObject instance = Object.Instantiate(original, parent ?? DefaultParent);
            original.SetActive(active);
            if (name != null)
            {
                instance.name = name;
            }
            return instance;
        }

        internal GameObject NewGameObject(string name, Transform parent)
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            if (parent ?? DefaultParent)
            {
                gameObject.transform.SetParent(parent ?? DefaultParent, false);
            }
            return gameObject;
        }
    }

    internal enum Scope
    {
        Transient,
        Cached
    }

    internal enum ProviderKind
    {
        New,
        Instance,
        Method,
        ResolveGetter,
        ComponentInNewPrefab,
        NewComponentOnNewPrefab,
        NewComponentOnNewGameObject,
        NewComponentOn,
        SubContainerPrefab
    }

    internal class Binding
    {
        public readonly DiContainer Container;
        public readonly Type[] Contracts;
        public Type Concrete;
        public Type Holder;
        public ProviderKind Kind;
        public Scope Scope;
        public object Id;
        public Type WhenInto;
        public bool NonLazy;
        public object[] Arguments;
        public object Instance;
        public Func<InjectContext, object> Method;
        public Type GetterSource;
        public Func<object, object> Getter;
        public Object Prefab;
        public Func<InjectContext, GameObject> Target;
        public Func<InjectContext, Transform> Parent;
        public string GameObjectName;
        public MemoryPoolSettings PoolSettings = new MemoryPoolSettings();
        private bool _hasValue;
        private object _value;
        private bool _creating;

        public Binding(DiContainer container, Type[] contracts, Type concrete)
        {
            Container = container;
            Contracts = contracts;
            Concrete = concrete;
        }

        public bool Matches(InjectContext context) =>
            Equals(Id, context.Id) &&
            (WhenInto == null || context.ObjectType != null && WhenInto.IsAssignableFrom(context.ObjectType));

        public object GetInstance(InjectContext context)
        {
            if (Scope == Scope.Cached && _hasValue)
            {
                return _value;
            }
            if (_creating)
            {
                throw new ZenjectException($"Circular dependency while building '{Concrete}'");
            }
            _creating = Scope == Scope.Cached;
            try
            {
                if (Holder == null)
                {
                    return Create(context, Arguments, Keep);
                }
                object holder = Container.Instantiate(Holder, Arguments, Keep);
                Func<object[], object> create = args => Create(new InjectContext { Container = Container, MemberType = Concrete }, args, null);
                if (holder is IPlaceholderFactory factory)
                {
                    factory.Setup(create);
                }
                else
                {
                    ((IMemoryPoolSetup)holder).Setup(PoolSettings, () => create(null));
                }
                return holder;
            }
            finally
            {
                _creating = false;
            }
        }

        private void Keep(object value)
        {
            if (Scope == Scope.Cached)
            {
                _value = value;
                _hasValue = true;
                _creating = false;
            }
        }

        private object Create(InjectContext context, object[] args, Action<object> keep)
        {
            context.Container = Container;
            switch (Kind)
            {
                case ProviderKind.Instance:
                    keep?.Invoke(Instance);
                    return Instance;
                case ProviderKind.Method:
                    return Kept(Method(context), keep);
                case ProviderKind.ResolveGetter:
                    return Kept(Getter(Container.Resolve(new InjectContext { MemberType = GetterSource })), keep);
                case ProviderKind.NewComponentOn:
                {
                    Component component = Target(context).AddComponent(Concrete);
                    keep?.Invoke(component);
                    Container.InjectMembers(component, args?.ToList());
                    return component;
                }
                case ProviderKind.New:
                {
                    if (typeof(Component).IsAssignableFrom(Concrete))
                    {
                        throw new ZenjectException($"Tried to create component '{Concrete}' with new; bind it with a component provider");
                    }
                    return Container.Instantiate(Concrete, args, keep);
                }
            }
            Transform parent = Parent?.Invoke(context);
            bool active = true;
            GameObject gameObject = Kind == ProviderKind.NewComponentOnNewGameObject
                ? Container.NewGameObject(GameObjectName ?? Concrete.Name, parent)
                : Container.InstantiatePrefab(Prefab ?? throw new ZenjectException($"Null prefab for {Concrete}"), parent, GameObjectName, out active);
            object result;
            if (Kind == ProviderKind.SubContainerPrefab)
            {
                var subContext = gameObject.GetComponent<GameObjectContext>() ?? gameObject.AddComponent<GameObjectContext>();
                subContext.Run(Container, null, null);
                result = subContext.Container.Resolve(new InjectContext { MemberType = Concrete });
                keep?.Invoke(result);
            }
            else
            {
                Component component = Kind == ProviderKind.ComponentInNewPrefab ? FindComponent(gameObject) : null;
                component ??= gameObject.AddComponent(Concrete);
                keep?.Invoke(component);
                Container.InjectHierarchy(gameObject, component, args, false);
                result = component;
            }
            gameObject.SetActive(active);
            return result;
        }

        private Component FindComponent(GameObject gameObject)
        {
            Component found = gameObject.GetComponents(Concrete).FirstOrDefault();
            if (found != null)
            {
                return found;
            }
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount && found == null; i++)
            {
                found = FindComponent(transform.GetChild(i).gameObject);
            }
            return found;
        }

        private static object Kept(object value, Action<object> keep)
        {
            keep?.Invoke(value);
            return value;
        }
    }

    public class Binder<T>
    {
        internal readonly Binding Binding;

        internal Binder(Binding binding)
        {
            Binding = binding;
        }

        private Binder<T> Set(Action<Binding> change)
        {
            change(Binding);
            return this;
        }

        public Binder<T> FromMethod<TConcrete>(Func<InjectContext, TConcrete> method) where TConcrete : T =>
            Set(b =>
            {
                b.Kind = ProviderKind.Method;
                b.Method = c => method(c);
            });

        public Binder<T> FromResolveGetter<TObject>(Func<TObject, T> getter) => FromResolveGetter<TObject, T>(getter);

        public Binder<T> FromResolveGetter<TObject, TResult>(Func<TObject, TResult> getter) where TResult : T =>
            Set(b =>
            {
                b.Kind = ProviderKind.ResolveGetter;
                b.GetterSource = typeof(TObject);
                b.Getter = o => getter((TObject)o);
            });

        public Binder<T> FromComponentInNewPrefab(Object prefab) => FromPrefab(prefab, ProviderKind.ComponentInNewPrefab);

        public Binder<T> FromNewComponentOnNewPrefab(Object prefab) => FromPrefab(prefab, ProviderKind.NewComponentOnNewPrefab);

        public Binder<T> FromNewComponentOnNewGameObject() => Set(b => b.Kind = ProviderKind.NewComponentOnNewGameObject);

        public Binder<T> FromNewComponentOn(Func<InjectContext, GameObject> target) =>
            Set(b =>
            {
                b.Kind = ProviderKind.NewComponentOn;
                b.Target = target;
            });

        public SubContainerBinder<T> FromSubContainerResolve() => new SubContainerBinder<T>(this);

        internal Binder<T> FromPrefab(Object prefab, ProviderKind kind) =>
            Set(b =>
            {
                b.Kind = kind;
                b.Prefab = prefab;
            });

        public Binder<T> UnderTransform(Func<InjectContext, Transform> parent) => Set(b => b.Parent = parent);

        public Binder<T> WithGameObjectName(string name) => Set(b => b.GameObjectName = name);

        public Binder<T> WithId(object id) => Set(b => b.Id = id);

        public Binder<T> WithArguments(params object[] arguments) => Set(b => b.Arguments = arguments);

        public Binder<T> WithInitialSize(int size) => Set(b => b.PoolSettings.InitialSize = size);

        public Binder<T> WithMaxSize(int size) => Set(b => b.PoolSettings.MaxSize = size);

        public Binder<T> WhenInjectedInto<TTarget>() => Set(b => b.WhenInto = typeof(TTarget));

        /// <summary>
        /// In this stub AsSingle caches per binding exactly as AsCached does, unlike Zenject, where
        /// AsSingle shares one instance across every binding of the same concrete type. Here,
        /// binding one type twice with AsSingle, such as through Bind and BindInterfacesTo, builds
        /// two separate instances.
        /// </summary>
        public Binder<T> AsSingle() => Set(b => b.Scope = Scope.Cached);

        public Binder<T> AsCached() => Set(b => b.Scope = Scope.Cached);

        public Binder<T> NonLazy() => Set(b => b.NonLazy = true);

        public Binder<T> Lazy() => Set(b => b.NonLazy = false);
    }

    public class SubContainerBinder<T>
    {
        private readonly Binder<T> _binder;

        internal SubContainerBinder(Binder<T> binder)
        {
            _binder = binder;
        }

        public Binder<T> ByNewContextPrefab(Object prefab) => _binder.FromPrefab(prefab, ProviderKind.SubContainerPrefab);
    }

    internal class TypeInfo
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, TypeInfo> Cache = new Dictionary<Type, TypeInfo>();
        public ConstructorInfo Constructor;
        public readonly List<FieldInfo> Fields = new List<FieldInfo>();
        public readonly List<PropertyInfo> Properties = new List<PropertyInfo>();
        public readonly List<MethodInfo> Methods = new List<MethodInfo>();

        public static TypeInfo Get(Type type)
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue(type, out TypeInfo info))
                {
                    Cache[type] = info = new TypeInfo(type);
                }
                return info;
            }
        }

        private TypeInfo(Type type)
        {
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                          ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                          ?? constructors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                Fields.AddRange(t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                Properties.AddRange(t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute), true)));
                Methods.AddRange(t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute), true)));
            }
        }
    }
}
