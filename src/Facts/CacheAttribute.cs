/*
 * Caches the results of Excel worksheet functions per workbook, using a PostSharp boundary aspect
 * on each fact method. At compile time it records the method's type and name. On each call,
 * OnEntry builds a key from the arguments and looks it up in the calling workbook's FactCache. On
 * a hit it returns the stored value without running the method. On a miss the key travels in
 * MethodExecutionTag to OnSuccess, which stores the result unless it is #N/A or an
 * ApiErrorResponse. An argument of an unhandled type switches caching off for the whole
 * application through DisableExcelCaching, which both hooks check first.
 */
using System;
using System.Linq;
using System.Text;
using Common.Logging;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using PostSharp.Aspects;
using PostSharp.Serialization;

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// PSerializable lets PostSharp store the fields set in CompileTimeInitialize in the woven
    /// assembly, so they are available at run time without reflection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [PSerializable]
    public sealed class CacheAttribute : OnMethodBoundaryAspect
    {
        private string _methodName;

        private string _declaringType;

        /// <summary>
        /// Built once from the declaring type's full name and the method name, e.g.
        /// "Ns.Funcs.Price:"; OnEntry passes it as the instance argument of GetCacheKey.
        /// </summary>
        private string _prefix;

        public override void CompileTimeInitialize(System.Reflection.MethodBase method,
            AspectInfo aspectInfo)
        {
            this._methodName = method.Name;
            this._declaringType = method.DeclaringType != null ? method.DeclaringType.FullName : string.Empty;
            this._prefix = this._declaringType + "." + this._methodName + ":";
        }

        /// <summary>
        /// Returns null instead of a key when an argument has a type it cannot encode, after
        /// switching caching off; callers treat null as a cache miss.
        /// </summary>
        private string GetCacheKey(object instance, Arguments arguments)
        {

            if (instance == null || arguments.Count == 0)
            {
                throw new ArgumentNullException("All information missing for Fact request");
            }

            // The key is argument 1's text followed by each element of the argument 2 array, each
            // after a "|", with "_" for blank, empty or missing values so they all give the same key.
            var stringBuilder = new StringBuilder(arguments.GetArgument(1).ToString());
            // Example: argument 1 "PX" with argument 2 {"", 2.5, ExcelMissing} gives "PX|_|2.5|_".
            if (arguments.GetArgument(2) is object[] array && array.Any())
            {
                foreach(object parameter in array)
                {
                    stringBuilder.Append('|');
                    if (parameter is string)
                    {
                        stringBuilder.Append(string.IsNullOrEmpty(parameter.ToString()) ? "_" : parameter.ToString());
                    }
                    else if (parameter is double)
                    {
                        stringBuilder.Append(parameter);
                    }
                    else if (parameter is DateTime)
                    {
                        // Only the date part is kept, formatted with the current culture's short
                        // date pattern, so two times on the same day share a key.
                        stringBuilder.Append(((DateTime) parameter).Date.ToShortDateString());
                    }
                        
                    else if (parameter is ExcelEmpty || parameter is ExcelMissing)
                    {
                        stringBuilder.Append("_");
                    }
                    else
                    {
                        LogManager.GetLogger<CacheAttribute>().Fatal("Unexpected data-type encountered in caching: " + 
                                           parameter + " is type: " + parameter.GetType() + ". Caching disabled.");

                        // OnEntry and OnSuccess check this flag first, so from now on no call
                        // reads or writes the cache.
                        AddIn.GetRalvoNorApplication().CurrentApplicationConfig.DisableExcelCaching = true;
                        return null;
                    }
                }
            }
            else
            {
                // Reached when argument 2 is not an object array or is empty, so such a call
                // throws instead of being looked up.
                throw new ArgumentNullException("All parameters missing for Fact request");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Runs before the wrapped method. A hit short-circuits it with FlowBehavior.Return, while
        /// a miss or a disabled cache lets it run.
        /// </summary>
        public override void OnEntry(MethodExecutionArgs args)
        {
            if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.DisableExcelCaching)
            {
                args.FlowBehavior = FlowBehavior.Default;
            }
            else if (XlCall.Excel(XlCall.xlfCaller) is ExcelReference excelReference)
            {
                // xlSheetNm gives the calling sheet's name, and group 1 of WorkbookNameRegex takes
                // the workbook part from it, which selects that book's cache.
                object sheetName = XlCall.Excel(XlCall.xlSheetNm, new object[] {excelReference});
                string bookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match((string) sheetName).Groups[1].Value;
                string key = GetCacheKey(this._prefix, args.Arguments);
                // A null key, from an unsupported argument type, skips the lookup and acts as a
                // miss.
                object cachedValue = key == null
                    ? null
                    : AddIn.GetRalvoNorApplication().FactCache.GetItemForBook(bookName, key);

                if (cachedValue != null)
                {
                    args.ReturnValue = cachedValue;
                    args.FlowBehavior = FlowBehavior.Return;
                }
                else
                {
                    // The key reaches OnSuccess through the per-call tag instead of being rebuilt
                    // there. It is null when caching was just disabled, but OnSuccess then returns
                    // early on the flag.
                    args.MethodExecutionTag = key;
                }
            }
            else
            {
                args.FlowBehavior = FlowBehavior.Default;
            }
        }

        /// <summary>
        /// Runs only after the method returns without throwing, so exceptions are never cached.
        /// </summary>
        public override void OnSuccess(MethodExecutionArgs args)
        {
            if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.DisableExcelCaching)
                return;

            // Calls not made from a worksheet cell were not looked up in OnEntry and are not
            // stored either.
            if (!(XlCall.Excel(XlCall.xlfCaller) is ExcelReference excelReference))
            {
                return;
            }

            object sheetName = XlCall.Excel(XlCall.xlSheetNm, new object[] {excelReference});
            string bookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match((string) sheetName).Groups[1].Value;
            string key = (string) args.MethodExecutionTag;

            // #N/A and ApiErrorResponse results are not stored, so the next calculation calls the
            // method again instead of reusing the failure.
            if (args.ReturnValue.Equals(ExcelError.ExcelErrorNA))
            {
                return;
            }

            if (args.ReturnValue is ApiErrorResponse)
            {
                return;
            }

            AddIn.GetRalvoNorApplication().FactCache.AddItemForBook(bookName, key, args.ReturnValue);
        }
    }
}
