using System;

namespace Redemption
{
    /// <summary>
    /// The declarations here carry [TypeIdentifier], the mark of interop types embedded into the
    /// assembly that uses them. Built as a library of their own, types with that mark are not visible
    /// to the projects that reference it, so inside this namespace the mark binds to this plain
    /// attribute instead and the declarations stay as they are.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Delegate, Inherited = false)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute()
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }
}
