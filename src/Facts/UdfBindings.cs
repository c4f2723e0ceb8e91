using System.Reflection;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.Screens;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings;

namespace PostSharp.ImplementationDetails.UdfBindings
{
    // What the weaver bound for the worksheet functions that run their validation aspect inline:
    // the function's method and the aspect instance whose OnEntry the function calls.

    internal static class McScreenerListTickersBinding
    {
        /// <summary>
        /// Type.GetMethod by name alone throws AmbiguousMatchException once the class has an
        /// overload of this function, and the binding class then fails to initialise.
        /// </summary>
        internal static readonly MethodBase McScreenerListTickersMethod = typeof(McScreenerListTickersClass).GetMethod(nameof(McScreenerListTickersClass.McScreenerListTickers));
        /// <summary>
        /// One instance per function, shared by every call of that function, so any state the
        /// aspect keeps is shared across calls.
        /// </summary>
        internal static readonly ValidateParametersAttribute McScreenerListTickersValidation = new ValidateParametersAttribute();
    }

    internal static class SecSearchNameBinding
    {
        internal static readonly MethodBase SecSearchNameMethod = typeof(SecSearchNameClass).GetMethod(nameof(SecSearchNameClass.SecSearchName));
        internal static readonly ValidateParametersAttribute SecSearchNameValidation = new ValidateParametersAttribute();
    }

    internal static class SecSearchNumberResultsBinding
    {
        internal static readonly MethodBase SecSearchNumberResultsMethod = typeof(SecSearchNumberResultsClass).GetMethod(nameof(SecSearchNumberResultsClass.SecSearchNumberResults));
        internal static readonly ValidateParametersAttribute SecSearchNumberResultsValidation = new ValidateParametersAttribute();
    }

    internal static class SecSearchRecentDateBinding
    {
        internal static readonly MethodBase SecSearchRecentDateMethod = typeof(SecSearchRecentDateClass).GetMethod(nameof(SecSearchRecentDateClass.SecSearchRecentDate));
        internal static readonly ValidateParametersAttribute SecSearchRecentDateValidation = new ValidateParametersAttribute();
    }
}
