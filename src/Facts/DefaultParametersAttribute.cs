using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Domain;
using PostSharp.Aspects;
using PostSharp.Aspects.Configuration;
using PostSharp.Aspects.Dependencies;
using PostSharp.Aspects.Serialization;
using PostSharp.Serialization;

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// Ordered before the "Validate" aspect so validation sees the filled-in defaults.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [AspectRoleDependency(AspectDependencyAction.Order, AspectDependencyPosition.Before, "Validate")]
    [ProvideAspectRole("Default")]
    [PSerializable]
    internal sealed class DefaultParametersAttribute : MethodInterceptionAspect
    {
        public override void OnInvoke(MethodInterceptionArgs args)
        {
            // Add default parameters if optional ones missing

            if (!(XlCall.Excel(XlCall.xlfCaller) is ExcelReference reference))
            {
                // Calls not made from a cell run unchanged, with no login check and no defaults.
                args.Proceed();
                return;
            }

            RalvoNorApplication ralvoNorApp = AddIn.GetRalvoNorApplication();
            object sheetName = XlCall.Excel(XlCall.xlSheetNm, new object[]{reference});
            string workbookName = ralvoNorApp.WorkbookNameRegex.Match((string)sheetName).Groups[1].Value;
            
            // Recalculation on book open event must happen before login dialog can be shown
            if (ralvoNorApp.BooksCalculatingOnOpening.IsBookCalculating(workbookName))
            {
                // Books still calculating on open skip the login prompt and the default filling.
                args.Proceed();
                return;
            }

            if (!ralvoNorApp.ActiveBooks.IsBookActivated(workbookName))
            {
                // Do a calc even if not authenticated - facts won't work, but some functions will.
                // Register the book so the login dialog is not triggered while it is calculating on opening.
                ralvoNorApp.BooksCalculatingOnOpening.AddBook(workbookName);
                args.Proceed();
                return;
            }
            else
            {
                // The login dialog is shown at most once at a time: SetTrueIfFalseLogInDialogOpen guards against
                // every calculating cell opening its own dialog.
                if (!ralvoNorApp.UserAuthentication.UserIsAuthenticated && ralvoNorApp.UserAuthentication.TriggerLoginFromFactCall && ralvoNorApp.UserAuthentication.SetTrueIfFalseLogInDialogOpen())
                {
                    // Remove any previously cached user authentication before logging in again.
                    ralvoNorApp.LogOut(false, true);
                    
                    // On success the book gets a cache, which Cache.OnSuccess needs before it can
                    // store results.
                    ralvoNorApp.LogInOutProcess(new ApiProcess(ralvoNorApp, workbookName));                    
                    if (ralvoNorApp.UserAuthentication.UserIsAuthenticated)
                    {
                        ralvoNorApp.FactCache.AddWorkbookToCache(workbookName);
                    }
                    else
                    {
                        // Login is triggered from a fact call only once per session.
                        ralvoNorApp.UserAuthentication.TriggerLoginFromFactCall = false;
                    }
                }
            }
            
            // Defaults are filled only once a book is activated, including while the user is not
            // logged in.
            ParameterInfo[] parameterInfos = args.Method.GetParameters();
            Arguments arguments = args.Arguments;
            for (int i = 0; i < parameterInfos.Count(); i++)
            {
                ParameterInfo parameterInfo = parameterInfos[i];
                object o = arguments.GetArgument(i);

                if (Attribute.IsDefined(parameterInfo, typeof(OptionalFactParameterAttribute)))
                {
                    // Throws if a string argument is null, since ToString is called on it.
                    if (parameterInfo.ParameterType == typeof(string) && string.IsNullOrWhiteSpace(o.ToString()))
                    {
                        object oDefault = ((OptionalFactParameterAttribute) Attribute.GetCustomAttribute(parameterInfo, 
                            typeof(OptionalFactParameterAttribute))).Default;
                        if (oDefault != null && oDefault.ToString() != null)
                        {
                            arguments.SetArgument(i, oDefault.ToString());
                        }
                    }
                    else if (parameterInfo.ParameterType == typeof(object))
                    {
                        // Reference comparison works because ExcelMissing and ExcelEmpty are
                        // single shared values.
                        if (o == ExcelMissing.Value || o == ExcelEmpty.Value)
                        {
                            object oDefault = ((OptionalFactParameterAttribute) Attribute.GetCustomAttribute(parameterInfo, 
                                typeof(OptionalFactParameterAttribute))).Default;
                            if (oDefault != null)
                            {
                                arguments.SetArgument(i, oDefault);
                            }
                        }
                    }
                }
            }

            args.Proceed();
        }  
    }
}
