// Small replacement for Zenject's [Inject] and [InjectOptional] attributes, written from their callers in src/.
using System;

namespace Zenject
{
    /// <summary>Shared part of the injection attributes: optional or not, and the binding id.</summary>
    public abstract class InjectAttributeBase : Attribute
    {
        public bool Optional { get; set; }

        public object Id { get; set; }
    }

    /// <summary>Marks a constructor, method, field or parameter to be filled by the container.</summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field
        | AttributeTargets.Parameter)]
    public class InjectAttribute : InjectAttributeBase
    {
    }

    /// <summary>Like [Inject], but an unbound type leaves the default value instead of failing.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }
}
