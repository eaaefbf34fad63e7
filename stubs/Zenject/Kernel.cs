// Small replacement for Zenject's kernel interfaces and ZenjectException, written from their callers in src/.
using System;

namespace Zenject
{
    /// <summary>A singleton whose Initialize runs when its context starts, in binding order.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>A singleton ticked in every Update of its context.</summary>
    public interface ITickable
    {
        void Tick();
    }

    /// <summary>A singleton ticked in every FixedUpdate of its context.</summary>
    public interface IFixedTickable
    {
        void FixedTick();
    }

    /// <summary>Thrown when the container cannot build or resolve what was asked.</summary>
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
