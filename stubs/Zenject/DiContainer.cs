// Small replacement for Zenject's DiContainer, written from its callers in src/: bindings, resolution
// with constructor and member injection, child containers, instantiation and the kernel lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Holds bindings, builds and injects objects, and asks its parent for what it does not bind.
    /// Also keeps the kernel: its singletons to initialize, tick and dispose.
    /// </summary>
    public class DiContainer
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public
            | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConditionalWeakTable<object, object> _injected = new ConditionalWeakTable<object, object>();
        private static readonly Type[] _kernelTypes =
        {
            typeof(IInitializable), typeof(ITickable), typeof(IFixedTickable), typeof(IDisposable)
        };
        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly List<Type> _building = new List<Type>();
        private readonly List<object> _injectQueue = new List<object>();
        private readonly List<object> _roots = new List<object>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
            BindInstance(this);
        }

        public Binding BindInterfacesTo<T>()
        {
            return Add(typeof(T), typeof(T).GetInterfaces());
        }

        public Binding BindInterfacesAndSelfTo<T>()
        {
            return Add(typeof(T), typeof(T).GetInterfaces().Append(typeof(T)).ToArray());
        }

        public Binding BindInstance<T>(T instance)
        {
            return Add(typeof(T), typeof(T)).FromInstance(instance);
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null, false, null, "Resolve<" + typeof(T).Name + ">");
        }

        /// <summary>Builds a new T: constructor injection, then members.</summary>
        public T Instantiate<T>()
        {
            return (T)Create(typeof(T), null, "Instantiate<" + typeof(T).Name + ">");
        }

        internal void Inject(object injectable)
        {
            InjectMembers(injectable);
        }

        public void QueueForInject(object instance)
        {
            _injectQueue.Add(instance);
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.AddComponent<T>();
            Inject(component);
            return component;
        }

        /// <summary>Clones the prefab inactive, injects its whole hierarchy, then activates it as the prefab was.</summary>
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent = null)
        {
            // Only a Component prefab is accepted here, because of the cast, while Zenject's
            // version also takes a GameObject prefab.
            var source = ((Component)prefab).gameObject;
            var wasActive = source.activeSelf;
            GameObject clone;
            source.SetActive(false);
            try
            {
                clone = parent != null ? Object.Instantiate(source, parent) : Object.Instantiate(source);
            }
            finally
            {
                source.SetActive(wasActive);
            }

            T result = default;
            foreach (var component in clone.GetComponentsInChildren<Component>(true))
            {
                InjectMembers(component);
                if (result == null && component is T match)
                {
                    result = match;
                }
            }

            clone.SetActive(wasActive);
            return result;
        }

        /// <summary>Injects queued objects, then builds NonLazy bindings and the kernel singletons in binding order.</summary>
        internal void ResolveRoots()
        {
            foreach (var queued in _injectQueue.ToArray())
            {
                InjectMembers(queued);
            }

            _injectQueue.Clear();
            foreach (var binding in _bindings.ToArray())
            {
                var kernel = binding.Single && !binding.HasInstance
                    && _kernelTypes.Any(k => k.IsAssignableFrom(binding.Concrete));
                if (binding.IsNonLazy || kernel)
                {
                    var instance = GetInstance(binding, "NonLazy " + binding.Concrete.Name);
                    if (kernel && !_roots.Contains(instance))
                    {
                        _roots.Add(instance);
                    }
                }
            }
        }

        internal void InitializeAll()
        {
            foreach (var initializable in _roots.OfType<IInitializable>().ToArray())
            {
                initializable.Initialize();
            }
        }

        internal void Tick()
        {
            foreach (var tickable in _roots.OfType<ITickable>().ToArray())
            {
                tickable.Tick();
            }
        }

        internal void FixedTick()
        {
            foreach (var tickable in _roots.OfType<IFixedTickable>().ToArray())
            {
                tickable.FixedTick();
            }
        }

        /// <summary>Disposes the IDisposable singletons this container built, newest first.</summary>
        internal void DisposeAll()
        {
            _roots.Clear();
            for (var i = _disposables.Count - 1; i >= 0; i--)
            {
                try
                {
                    _disposables[i].Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            _disposables.Clear();
        }

        private Binding Add(Type concrete, params Type[] contracts)
        {
            var binding = new Binding(concrete, contracts);
            _bindings.Add(binding);
            return binding;
        }

        private object Resolve(Type type, object id, bool optional, object fallback, string who)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (var c = this; c != null; c = c._parent)
                {
                    foreach (var binding in c.Matches(element, id))
                    {
                        list.Add(c.GetInstance(binding, who));
                    }
                }

                return list;
            }

            for (var c = this; c != null; c = c._parent)
            {
                var found = c.Matches(type, id).Select(b => c.GetInstance(b, who)).Distinct().ToList();
                if (found.Count > 1)
                {
                    throw new ZenjectException($"Found {found.Count} different bindings of '{type.FullName}' while building '{who}'; expected one.");
                }

                if (found.Count == 1)
                {
                    return found[0];
                }
            }

            if (optional)
            {
                return fallback;
            }

            var withId = id == null ? "" : $" with id '{id}'";
            throw new ZenjectException($"Unable to resolve '{type.FullName}'{withId} while building '{who}': nothing is bound to it.");
        }

        private List<Binding> Matches(Type type, object id)
        {
            return _bindings.Where(b => Equals(b.Id, id) && Array.IndexOf(b.Contracts, type) >= 0).ToList();
        }

        private object GetInstance(Binding binding, string who)
        {
            if (binding.HasInstance)
            {
                return binding.Instance;
            }

            if (!binding.Single)
            {
                return Create(binding.Concrete, binding.Arguments, who);
            }

            if (!_singletons.TryGetValue(binding.Concrete, out var instance))
            {
                instance = Create(binding.Concrete, binding.Arguments, who);
                _singletons[binding.Concrete] = instance;
                if (instance is IDisposable disposable)
                {
                    _disposables.Add(disposable);
                }
            }

            return instance;
        }

        private object Create(Type type, object[] extraArgs, string who)
        {
            if (_building.Contains(type))
            {
                var path = string.Join(" -> ", _building.Append(type).Select(t => t.Name));
                throw new ZenjectException($"Circular dependency while building '{who}': {path}");
            }

            var constructors = type.IsAbstract ? Array.Empty<ConstructorInfo>() : type.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttributeBase), false))
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw new ZenjectException($"Cannot construct '{type.FullName}' (needed by '{who}'): no public constructor.");
            }

            var args = extraArgs?.ToList() ?? new List<object>();
            object instance;
            _building.Add(type);
            try
            {
                var values = constructor.GetParameters().Select(p => ResolveParameter(p, args, type)).ToArray();
                instance = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
            }
            finally
            {
                _building.Remove(type);
            }

            InjectMembers(instance);
            return instance;
        }

        private object ResolveParameter(ParameterInfo parameter, List<object> args, Type owner)
        {
            return ResolveValue(parameter.ParameterType, parameter.GetCustomAttribute<InjectAttributeBase>(),
                parameter.HasDefaultValue, parameter.HasDefaultValue ? parameter.DefaultValue : null, args, owner);
        }

        private object ResolveValue(Type type, InjectAttributeBase attribute, bool hasDefault, object fallback,
            List<object> args, Type owner)
        {
            var index = attribute?.Id == null ? args.FindIndex(type.IsInstanceOfType) : -1;
            if (index >= 0)
            {
                var arg = args[index];
                args.RemoveAt(index);
                return arg;
            }

            var optional = hasDefault || attribute != null && attribute.Optional;
            return Resolve(type, attribute?.Id, optional, fallback, owner.Name);
        }

        /// <summary>Fills [Inject] fields, then calls [Inject] methods, base class first; once per object.</summary>
        private void InjectMembers(object target)
        {
            // An object is injected at most once, by whichever container reaches it first, while
            // Zenject's Inject fills it again on every call.
            if (target == null || _injected.TryGetValue(target, out _))
            {
                return;
            }

            _injected.Add(target, null);
            var args = new List<object>();
            var owner = target.GetType();
            var types = new List<Type>();
            for (var t = owner; t != null; t = t.BaseType)
            {
                types.Insert(0, t);
            }

            foreach (var t in types)
            {
                // Only fields and methods are injected here, while Zenject also fills properties
                // marked [Inject].
                foreach (var field in t.GetFields(Declared))
                {
                    var attribute = field.GetCustomAttribute<InjectAttributeBase>();
                    if (attribute != null)
                    {
                        field.SetValue(target, ResolveValue(field.FieldType, attribute, false, null, args, owner));
                    }
                }
            }

            foreach (var t in types)
            {
                foreach (var method in t.GetMethods(Declared).Where(m => m.IsDefined(typeof(InjectAttributeBase), false)))
                {
                    var values = method.GetParameters().Select(p => ResolveParameter(p, args, owner)).ToArray();
                    method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
                }
            }
        }
    }
}
