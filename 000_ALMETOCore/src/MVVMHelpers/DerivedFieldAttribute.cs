using System;

namespace MVVMHelpers
{
    /// <summary>Marks a property whose value is computed from other properties.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DerivedFieldAttribute : Attribute
    {
    }
}
