// Stand-in for Excel: the add-in's own interop declarations (src/Microsoft/...) are compiled into
// this stand-in as its Excel types. Their [TypeIdentifier] would make the compiler treat them as
// embedded copies of a type library type that does not exist here, so within this assembly the
// attribute is a plain one of its own, whose constructors the compiler does not take for it.
using System;

namespace System.Runtime.InteropServices
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute(int unused = 0)
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier, int unused = 0)
        {
        }
    }
}
