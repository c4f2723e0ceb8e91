using System;
using System.Linq;
using System.Reflection;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Dependencies;
using PostSharp.Serialization;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// This aspect is ordered before the Validate role, so validation sees DateTime values instead
    /// of raw doubles or strings for date parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [AspectRoleDependency(AspectDependencyAction.Order, AspectDependencyPosition.Before, "Validate")]
    [ProvideAspectRole("UpdateExcelDates")]
    [SerializerAttribute(typeof(UpdateExcelDateParametersAttribute.Serializer))]
    internal sealed class UpdateExcelDateParametersAttribute : MethodInterceptionAspect
    {
        public UpdateExcelDateParametersAttribute()
        {
        }

        protected UpdateExcelDateParametersAttribute(PortableFormatterConstructorContext context)
        {
        }
       
        public override void OnInvoke(MethodInterceptionArgs args)
        {
            //Here the arguments passed to the wrapper method are updated if they are Dates.
            //Dates when passed to a function in a cell argument are converted to doubles
            //When we only get a double we have to convert it back to DateTime and to string.

            var caller = XlCall.Excel(XlCall.xlfCaller, Array.Empty<object>()) as ExcelReference;
           
            // No calling cell reference, as when the call does not come from a worksheet cell,
            // means there is no workbook to look up, so the call runs unchanged.
            if (caller == null)
            {
                args.Proceed();
                return;
            }

            var app = AddIn.GetRalvoNorApplication();
            string allSheetNames = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the regex must yield the workbook name from the sheet name; if it does
            // not match, this is an empty string.
            string workbookName = app.WorkbookNameRegex.Match(allSheetNames).Groups[1].Value;
            // While a book calculates on opening, arguments are passed through without conversion.
            if (app.BooksCalculatingOnOpening.IsBookCalculating(workbookName))
            {
                args.Proceed();
                return;
            }
            // A book that is not activated is recorded as calculating on opening, so later calls
            // from it also skip conversion until it is taken off that list.
            if (!(app.ActiveBooks.IsBookActivated(workbookName)))
            {
                app.BooksCalculatingOnOpening.AddBook(workbookName);
                args.Proceed();
                return;
            }

            var parameters = args.Method.GetParameters();
            var arguments = args.Arguments;
            //Iterates all the parameters.
            for (var i = 0; i < parameters.Count(); ++i)
            {
                var param = parameters[i];
                // Missing or empty date arguments are left alone so the validator can report them
                // as mandatory rather than as a conversion failure.
                var value = arguments.GetArgument(i);
                //Checks earlier if the function is called with empty because if it's a Date Fact
                //and it is empty it will be met with the wrong type exception in the next code.
                if (param.IsDefined(typeof(DateFactParameterAttribute)) &&
                    param.ParameterType == typeof(object) &&
                    value != ExcelMissing.Value && value != ExcelEmpty.Value)
                {
                    // A string that cannot be parsed is left as it is, for validation to report it as
                    // an invalid date.
                    arguments.SetArgument(i, GetDateTimeFromObject(value));
                }
            }

            args.Proceed();
        }
        //Converts a double or string into DateTime
        private static object GetDateTimeFromObject(object date)
        {
            if (date is double)
            {
                // Excel serial dates are OLE Automation dates; for example 45000.0 becomes 15
                // March 2023 and 0.0 becomes 30 December 1899.
                return DateTime.FromOADate((double)date);
            }
            // Text dates are parsed with the user's culture, so "03/04/2024" is March 4 or 3 April
            // depending on that culture.
            return DateTime.TryParse(date.ToString(), AddIn.GetRalvoNorApplication().GetCurrentUserCultureInfo(),
                System.Globalization.DateTimeStyles.None, out var parsed) ? parsed : date;
        }

        /// <summary>
        /// Serializes instances of the current aspect.
        /// </summary>
        public class Serializer : ReferenceTypeSerializer
        {
            public override void SerializeObject(object obj,
                IArgumentsWriter constructorArguments, IArgumentsWriter initializationArguments)
            {
                // obj is a fully constructed instance of our aspect.
                UpdateExcelDateParametersAttribute castObj = (UpdateExcelDateParametersAttribute) obj;
            }

            public override void DeserializeFields(object obj, IArgumentsReader initializationArguments)
            {
                // obj is a newly allocated uninitialized instance of our aspect.
                UpdateExcelDateParametersAttribute castObj = (UpdateExcelDateParametersAttribute) obj;
            }

            public override object CreateInstance(Type type, IArgumentsReader constructorArguments)
            {
                // The aspect has no fields, so nothing is written or read and a fresh instance is
                // enough.
                return new UpdateExcelDateParametersAttribute(null);
            }
        }
    }
}
