/*
 * PostSharp aspect that runs before a fact function called from a worksheet cell and decides
 * whether the call goes ahead or returns an error value instead. OnEntry finds the calling
 * workbook and lets the call through untouched when there is no calling cell, when the book is
 * still calculating on opening, or when it is not activated. For an activated book it may first
 * offer a login, then checks every argument, collecting at most one error per parameter name, with
 * TestSuppliedValue doing the type-specific checks. If any error is collected, the method body is
 * skipped and FactUdf.ReturnHelper's value becomes the cell result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using PostSharp.Serialization;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Properties;

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// The "Validate" role is the one UpdateExcelDateParametersAttribute orders itself before, so
    /// date arguments may reach this aspect already converted to DateTime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [ProvideAspectRole("Validate")]
    [SerializerAttribute(typeof(ValidateParametersAttribute.Serializer))]
    internal sealed class ValidateParametersAttribute : OnMethodBoundaryAspect
    {
        public ValidateParametersAttribute()
        {
        }

        /// <summary>
        /// Used by Serializer.CreateInstance with a null context; the aspect has no fields, so
        /// there is nothing to restore.
        /// </summary>
        protected ValidateParametersAttribute(PortableFormatterConstructorContext context)
        {
        }

        /// <summary>
        /// Runs before the method is called. Checks all parameters to make sure they pass validation.
        /// </summary>
        /// <param name="args"></param>
        public override void OnEntry(MethodExecutionArgs args)
        {
            // The cast gives null when the function is not invoked from a cell, and such calls are
            // not validated.
            var caller = XlCall.Excel(XlCall.xlfCaller, Array.Empty<object>()) as ExcelReference;
            if (caller == null)
            {
                args.FlowBehavior = FlowBehavior.Continue;
                return;
            }

            var app = AddIn.GetRalvoNorApplication();
            var allSheetNames = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var workbookName = app.WorkbookNameRegex.Match(allSheetNames).Groups[1].Value;
            if (app.BooksCalculatingOnOpening.IsBookCalculating(workbookName))
            {
                args.FlowBehavior = FlowBehavior.Continue;
                return;
            }
            // A book that is not activated is registered as calculating on opening, so later calls
            // from it take the earlier early-return branch.
            if (!(app.ActiveBooks.IsBookActivated(workbookName)))
            {
                app.BooksCalculatingOnOpening.AddBook(workbookName);
                args.FlowBehavior = FlowBehavior.Continue;
                return;
            }

            //Login from the fact function is offered when TriggerLoginFromFactCall is set.
            if (!app.UserAuthentication.UserIsAuthenticated &&
                app.UserAuthentication.TriggerLoginFromFactCall &&
                app.UserAuthentication.SetTrueIfFalseLogInDialogOpen())
            {
                // The login dialog is opened only when SetTrueIfFalseLogInDialogOpen returns true;
                // the user is logged out first, then the login runs for this workbook.
                app.LogOut(false,true);
                app.LogInOutProcess(new ApiProcess(app, workbookName));
                if (app.UserAuthentication.UserIsAuthenticated)
                {
                    // After a successful login the workbook is added to the fact cache.
                    app.FactCache.AddWorkbookToCache(workbookName);
                }
                else
                {
                    // After a failed login the flag is cleared, so later calls no longer meet the
                    // condition above and do not reopen the dialog.
                    app.UserAuthentication.TriggerLoginFromFactCall = false;
                }
            }

            var parameters = args.Method.GetParameters();
            var arguments = args.Arguments;
            var parametersErrors = new Dictionary<string, FactParameterErrorsEnum>();

            //Check all the parameters of the method.
            for (var i = 0; i < parameters.Count(); ++i)
            {
                var param = parameters[i];
                var value = arguments.GetArgument(i);

                // An argument showing the loading text or the dependent-function text comes from a
                // cell that is not finished yet; the call returns at once, without checking the
                // remaining parameters.
                if (value.ToString() == Resources.FactLoadingMessage || value.ToString() == FactParameterErrorsEnum.DependentFunction.EnumDescription())
                {
                    args.ReturnValue = FactUdf.ReturnHelper(FactParameterErrorsEnum.DependentFunction);
                    args.FlowBehavior = FlowBehavior.Return;
                    return;
                }

                //If the parameter is referring to another Fact that contains errors we deem the parameter to be errornous.
                if (FactUdf.FactErrorMessageRegex.IsMatch(value.ToString()))
                {
                    // Because of the else-if chain, a parameter marked here gets no further
                    // checks.
                    parametersErrors[param.Name] = FactParameterErrorsEnum.ReferencedFactWithErrors;
                }else if (param.IsDefined(typeof(OptionalFactParameterAttribute)))
                {
                    // An optional parameter left blank, missing or empty is skipped; only a
                    // supplied value is checked.
                    if (param.ParameterType == typeof(string) && string.IsNullOrWhiteSpace(value.ToString()))
                    {
                        continue;
                    }
                    if (param.ParameterType == typeof(object))
                    {
                        if (value == ExcelMissing.Value)
                            continue;
                        if (value == ExcelEmpty.Value)
                            continue;
                    }
                    TestSuppliedValue(param, value, ref parametersErrors);
                }
                else if (!param.IsDefined(typeof(DateFactParameterAttribute)) &&
                         param.ParameterType == typeof(string) &&
                         String.IsNullOrEmpty(value.ToString()))
                {
                    // Uses IsNullOrEmpty, so a whitespace-only string such as " " is not caught
                    // here but goes to TestSuppliedValue, where IsNullOrWhiteSpace marks it
                    // Mandatory.
                    parametersErrors[param.Name] = FactParameterErrorsEnum.Mandatory;
                }else 
                    TestSuppliedValue(param, value, ref parametersErrors);
            }

            //If there's at least 1 error we throw it to UDF.
            if (parametersErrors.Count > 0)
            {
                // The whole dictionary is passed, so every failing parameter is reported in one
                // result.
                args.ReturnValue =FactUdf.ReturnHelper(parametersErrors);
                args.FlowBehavior = FlowBehavior.Return;
            }
            else
            {
                args.FlowBehavior = FlowBehavior.Continue;
            }
        }

        /// <summary>
        /// This method tests for invalid values passed to the parameters of the fact method.
        /// </summary>
        /// <param name="parameter">Parameter to be tested.</param>
        /// <param name="value">Value of the parameter.</param>
        /// <param name="parameterErrors">Collection with all the parameter errors for the wrapper methid.</param>
        private void TestSuppliedValue(ParameterInfo parameter, object value, ref Dictionary<string, FactParameterErrorsEnum> parameterErrors)
        {
            // The date, day and quarter attributes are tested before the plain type checks, so a
            // marked string parameter never reaches the generic Mandatory check at the end.
            if (parameter.IsDefined(typeof(DateFactParameterAttribute)))
            {
                if (parameter.ParameterType == typeof(object))
                {
                    if (value.GetType() == typeof(ExcelEmpty))
                    {
                        // Only reachable for a non-optional date parameter, because optional ones
                        // skip ExcelEmpty before calling this method.
                        parameterErrors[parameter.Name] = FactParameterErrorsEnum.Mandatory;
                        return;
                    }
                    try
                    {
                        //Excel reference passes dates as doubles.
                        if (value is double)
                        {
                            // Serial number 0 counts as the default date: 0.0 gives DefaultDate,
                            // while 45000.0 passes.
                            if (DateTime.FromOADate((double)value) == DateTime.FromOADate(0))
                            {
                                parameterErrors[parameter.Name] = FactParameterErrorsEnum.DefaultDate;
                            }
                        }else if (value is DateTime)
                        {
                            // The date aspect runs first and has already turned the date into a
                            // DateTime.
                            if ((DateTime)value == DateTime.FromOADate(0))
                            {
                                parameterErrors[parameter.Name] = FactParameterErrorsEnum.DefaultDate;
                            }
                        }else if (value is string)
                        {
                            // A string reaches here when the date aspect could not parse it, or
                            // when it never ran for this call; it is parsed with the user's
                            // culture.
                            var isvalid =  DateTime.TryParse((string) value,
                                AddIn.GetRalvoNorApplication().GetCurrentUserCultureInfo(), DateTimeStyles.None,
                                out var result);
                            if (isvalid)
                            {
                                if (result == DateTime.FromOADate(0))
                                {
                                    parameterErrors[parameter.Name] = FactParameterErrorsEnum.DefaultDate;
                                }
                            }
                            else
                            {
                                parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidDate;
                            }
                        }
                        else
                        {
                            // Any other type, such as a boolean, is not a date.
                            parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidDate;
                        }
                    }
                    catch (Exception)
                    {
                        // DateTime.FromOADate throws for doubles outside its supported range; that
                        // exception becomes InvalidDate here.
                        parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidDate;
                    }
                }
            }
            else if (parameter.IsDefined(typeof(DayFactParameterAttribute)))
            {
                if (parameter.ParameterType == typeof(object))
                {
                    // A day parameter declared as object is always flagged, whatever its value.
                    parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidDay;
                    return;
                }
                if (parameter.ParameterType == typeof(string))
                {
                    var day = value as string;
                    if (day == null)
                    {
                        parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidDay;
                        return;
                    }

                    // Any string that int.TryParse accepts passes; no day range is checked here,
                    // so "45" is accepted and "4.5" is not.
                    var isInt = int.TryParse(day, out var result);
                    if (!isInt)
                    {
                        parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidDay;
                        return;
                    }
                }
            }
            else if (parameter.IsDefined(typeof(QuarterFactParameterAttribute)))
            {
                //If the parameter is an object it means that the user didn't pass a value
                //and the value was taken from excel.
                if (parameter.ParameterType == typeof(object))
                {
                    // As with days, an object-typed quarter parameter is always rejected.
                    parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidQuarter;
                    return;
                }

                //If it's a string the user has passed a quarter.
                if (parameter.ParameterType == typeof(string))
                {
                    var quarter = value as string;
                    if (quarter == null)
                    {
                        parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidQuarter;
                        return;
                    }
                    // The quarter format is decided entirely by the application's
                    // QuarterFactParameterRegex.
                    var isValid = AddIn.GetRalvoNorApplication().QuarterFactParameterRegex.IsMatch(quarter);
                    if (!isValid)
                    {
                        parameterErrors[parameter.Name] = FactParameterErrorsEnum.InvalidQuarter;
                        return;
                    }
                }
            }
            else if (parameter.ParameterType == typeof(string))
            {
                if (string.IsNullOrWhiteSpace(value.ToString()))
                {
                    parameterErrors[parameter.Name] = FactParameterErrorsEnum.Mandatory;
                    return;
                }
            }
            else if (parameter.ParameterType == typeof(object))
            {
                // Missing means the argument was omitted in the formula; empty means it points to
                // an empty cell.
                if (value == ExcelMissing.Value || value == ExcelEmpty.Value)
                {
                    parameterErrors[parameter.Name] = FactParameterErrorsEnum.Mandatory;
                }
            }
        }

        /// <summary>
        /// Serializes instances of the current aspect.
        /// </summary>
        public class Serializer : ReferenceTypeSerializer
        {
            /// <summary>
            /// Nothing is written because the aspect holds no state.
            /// </summary>
            public override void SerializeObject(object obj,
                IArgumentsWriter constructorArguments, IArgumentsWriter initializationArguments)
            {
                // obj is a fully constructed instance of our aspect.
                ValidateParametersAttribute castObj = (ValidateParametersAttribute) obj;
            }

            public override void DeserializeFields(object obj, IArgumentsReader initializationArguments)
            {
                // obj is a newly allocated uninitialized instance of our aspect.
                ValidateParametersAttribute castObj = (ValidateParametersAttribute)obj;
            }

            /// <summary>
            /// The protected constructor is used so that no initialization runs.
            /// </summary>
            public override object CreateInstance(Type type, IArgumentsReader constructorArguments)
            {
                return new ValidateParametersAttribute(null);
            }
        }
    }
}
