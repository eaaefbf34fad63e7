// Small replacement for Zenject's fluent binders (Bind<T>().To<T>().AsSingle()...), written from their callers in src/.
using System;

namespace Zenject
{
    /// <summary>One binding: the contract types, what provides them, scope, id and extra arguments.</summary>
    public class Binding
    {
        internal Binding(Type concrete, Type[] contracts)
        {
            Concrete = concrete;
            Contracts = contracts;
        }

        internal Type[] Contracts { get; }

        internal Type Concrete { get; }

        internal object Instance { get; private set; }

        internal bool HasInstance { get; private set; }

        internal bool Single { get; private set; }

        internal bool IsNonLazy { get; private set; }

        internal object Id { get; private set; }

        internal object[] Arguments { get; private set; }

        internal Binding FromInstance(object instance)
        {
            Instance = instance;
            HasInstance = true;
            return this;
        }

        public Binding AsSingle()
        {
            Single = true;
            return this;
        }

        public Binding NonLazy()
        {
            IsNonLazy = true;
            return this;
        }

        public Binding WithArguments(params object[] args)
        {
            Arguments = args;
            return this;
        }

        public Binding WithId(object id)
        {
            Id = id;
            return this;
        }
    }
}
