using System;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel
{
    internal static class Extensions
    {
        /// <summary>
        /// Reads the live config on every call, so toggling LogExtraDetails takes effect without a
        /// reload.
        /// </summary>
        internal static string ExceptionInfo(this Exception exception)
        {
            // Check if we need to display the long version of the exception
            if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.LogExtraDetails)
                return exception.ToString();

            return exception.Message;
        }

        internal static string EnumDescription(this Enum enumValue)
        {
            // Throws on a value with no named field (e.g. a combined flags value), since GetField
            // returns null.
            var enumAttribute =
                (DescriptionAttribute[])enumValue.GetType()
                    .GetField(enumValue.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);

            return enumAttribute.Length > 0 ? enumAttribute[0].Description : enumValue.ToString();
        }

        /// <summary>
        /// Check if a returned value is a 'real' value or some sort of xlcv error
        /// </summary>
        internal static bool IsXlcvErr(this object obj)
        {
            // Error values from the cell reader arrive boxed as int, so any int counts as an error
            // here, not as a number.
            return obj is int;
        }

        /// <summary>
        /// Uppercase the first letter of any method name before using it to retrieve the .NET Method
        /// </summary>
        internal static string UpperCaseFirstLetter(this string sourceString)
        {
            // Throws on an empty or null string; only the first character changes, so "getData"
            // becomes "GetData".
            return char.ToUpper(sourceString[0]) + sourceString.Substring(1);
        }

        /// <summary>
        /// Check if a generic type is a subclass of another one. 
        /// </summary>
        /// <param name="toCheck">Type we want to check whether it's a sub type of Generic</param>
        /// <param name="generic">Generic type we want to check against</param>
        internal static bool IsSubclassOfRawGeneric(this Type toCheck, Type generic)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                // Open generic definitions are compared, so List<int> matches typeof(List<>); the
                // type itself counts as a match, and interfaces are never checked.
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;

                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }
    }
}
