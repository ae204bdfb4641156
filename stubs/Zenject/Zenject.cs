// Stand-in for the Zenject dependency-injection library: not the library; a small working container
// written from the game's callers so the game's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
    }

    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    internal class Binding
    {
        public Type Concrete;
        public Func<DiContainer, object> Method;
        public object Instance;
        public bool HasInstance, Single, NewGameObject, Injected;
    }

    public class ScopeBinder
    {
        internal readonly Binding B;
        internal ScopeBinder(Binding b) { B = b; }
        public ScopeBinder AsSingle() { B.Single = true; return this; }
    }

    public class FromBinder<T> : ScopeBinder
    {
        internal FromBinder(Binding b) : base(b) { }
        public ScopeBinder FromInstance(T instance) { B.Instance = instance; B.HasInstance = true; return this; }
        public ScopeBinder FromMethod(Func<DiContainer, T> method) { B.Method = c => method(c); return this; }
        public ScopeBinder FromNewComponentOnNewGameObject() { B.NewGameObject = true; return this; }
    }

    public class ConcreteBinder<T> : FromBinder<T>
    {
        internal ConcreteBinder(Binding b) : base(b) { }
    }

    public class FactoryBinder<TValue>
    {
        internal Func<DiContainer, TValue> Create;
        public void FromMethod(Func<DiContainer, TValue> create) { Create = create; }
    }

    /// <summary>Bindings by contract type. Singletons are made on first Resolve and shared per concrete type.</summary>
    public class DiContainer
    {
        readonly Dictionary<Type, Binding> _bindings = new Dictionary<Type, Binding>();
        readonly Dictionary<object, object> _singles = new Dictionary<object, object>();
        readonly HashSet<Binding> _resolving = new HashSet<Binding>();

        public DiContainer() { Bind<DiContainer>().FromInstance(this); }

        public ConcreteBinder<T> Bind<T>()
        {
            var b = new Binding { Concrete = typeof(T) };
            // A second Bind of the same contract type replaces the first binding here, while
            // Zenject keeps both and throws when a single Resolve finds more than one.
            _bindings[typeof(T)] = b;
            return new ConcreteBinder<T>(b);
        }


        public FactoryBinder<TValue> BindFactory<TValue, TFactory>() where TFactory : Factory<TValue>
        {
            var fb = new FactoryBinder<TValue>();
            Bind<TFactory>().FromMethod(c =>
            {
                var f = c.Instantiate<TFactory>();
                f._container = c;
                f._create = fb.Create;
                return f;
            }).AsSingle();
            return fb;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!_bindings.TryGetValue(type, out var b)) throw new ZenjectException($"Unable to resolve '{type.Name}': it is not bound.");
            if (b.HasInstance)
            {
                if (!b.Injected) { b.Injected = true; Inject(b.Instance); }
                return b.Instance;
            }
            object key = b.Method != null ? b : (object)b.Concrete;
            if (b.Single && _singles.TryGetValue(key, out var made)) return made;
            if (!_resolving.Add(b)) throw new ZenjectException($"Circular dependency while resolving '{type.Name}'.");
            try
            {
                var obj = b.Method != null ? b.Method(this)
                    : b.NewGameObject ? NewComponent(b.Concrete, true)
                    : Instantiate(b.Concrete);
                if (b.Single) _singles[key] = obj;
                return obj;
            }
            finally { _resolving.Remove(b); }
        }

        Component NewComponent(Type type, bool keep)
        {
            var go = new GameObject(type.Name);
            if (keep) UnityEngine.Object.DontDestroyOnLoad(go);
            go.SetActive(false);
            var c = go.AddComponent(type);
            Inject(c);
            go.SetActive(true);
            return c;
        }

        public T Instantiate<T>() => (T)Instantiate(typeof(T));
        public object Instantiate(Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) throw new ZenjectException($"'{type.Name}' is a component: use InstantiateComponent.");
            var ctors = type.GetConstructors();
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute))) ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) throw new ZenjectException($"'{type.Name}' has no public constructor.");
            var obj = ctor.Invoke(Args(ctor));
            Inject(obj);
            return obj;
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            var c = gameObject.AddComponent<T>();
            Inject(c);
            return c;
        }


        object[] Args(MethodBase m) => m.GetParameters().Select(p =>
            _bindings.ContainsKey(p.ParameterType) || !(p.HasDefaultValue || p.IsDefined(typeof(InjectOptionalAttribute)))
                ? Resolve(p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();

        /// <summary>Fills [Inject] fields and properties, then calls [Inject] methods, base classes first.</summary>
        public void Inject(object obj)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var levels = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType) levels.Insert(0, t);
            foreach (var t in levels)
            {
                foreach (var f in t.GetFields(all))
                    if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute a && Wanted(f.FieldType, a)) f.SetValue(obj, Resolve(f.FieldType));
                foreach (var p in t.GetProperties(all))
                    if (p.GetCustomAttribute<InjectAttribute>() is InjectAttribute a && Wanted(p.PropertyType, a)) p.SetValue(obj, Resolve(p.PropertyType));
            }
            foreach (var t in levels)
                foreach (var m in t.GetMethods(all).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    try { m.Invoke(obj, Args(m)); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                }
        }

        bool Wanted(Type t, InjectAttribute a) => !a.Optional || _bindings.ContainsKey(t);
    }

    /// <summary>Creates values through the method bound by BindFactory (or the container when none is).</summary>
    public class Factory<TValue>
    {
        internal DiContainer _container;
        internal Func<DiContainer, TValue> _create;

        public virtual TValue Create() => _create != null ? _create(_container) : _container.Instantiate<TValue>();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; set; }
        public abstract void InstallBindings();
    }
}
