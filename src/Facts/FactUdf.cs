/*
 * Turns the untyped results of fact worksheet functions into values an Excel cell can show, and
 * decides whether a function call may go ahead at all. ReturnHelper takes an error enum, an API
 * process error, a dictionary of parameter errors, #N/A or a typed response wrapper and maps it to
 * a message string or a cell value, formatting the calling cell on the way when it is given one.
 * HandleFunctionWizardAndNoAuthentication checks the calling workbook's opening state, the
 * Function Wizard and user sign-in, in that order. It returns a status message that stops the
 * call, or null to let it proceed.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using System.Text.RegularExpressions;
using RalvoNor.Addin.Excel.Properties;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using System.Runtime.CompilerServices;
using DateTime = System.DateTime;

namespace RalvoNor.Addin.Excel.Facts;

public static class FactUdf
{
    private static readonly ILog Commonlogger = LogManager.GetLogger(typeof(FactUdf));

    /// <summary>
    /// A single batch runner shared by every call in the process, built on FactIdentities.RunBatch
    /// for standard fact responses.
    /// </summary>
    internal static readonly AsyncBatchUtil<FactStandardResponse> BatchRunner = new (FactIdentities.RunBatch<FactStandardResponse>);

    /// <summary>
    /// Matches messages of two shapes: text starting with "Errors: " followed by the quarter or day
    /// description, or text containing " is " followed by one of the other listed parameter-error
    /// descriptions.
    /// </summary>
    public static Regex FactErrorMessageRegex = new Regex(
        $"^Errors: ({FactParameterErrorsEnum.InvalidQuarter.EnumDescription()}|{FactParameterErrorsEnum.InvalidDay.EnumDescription()})|.* is ({FactParameterErrorsEnum.DefaultDate.EnumDescription()}|{FactParameterErrorsEnum.ReferencedFactWithErrors.EnumDescription()}|{FactParameterErrorsEnum.InvalidDate.EnumDescription()}|{FactParameterErrorsEnum.Mandatory.EnumDescription()}|{FactParameterErrorsEnum.WhiteSpace.EnumDescription()}).*", RegexOptions.Compiled);
    /// <summary>
    /// Checks run from specific error types to wrappers, and the first match wins; any value no
    /// branch recognises is logged and shown as the generic Failed description.
    /// </summary>
    internal static object ReturnHelper(object returnValue, ExcelReference excref = null)
    {
        // Only DependentFunction is handled among FactParameterErrorsEnum values; any other single
        // enum value falls through to the generic failure at the end.
        if (returnValue is FactParameterErrorsEnum error && error == FactParameterErrorsEnum.DependentFunction)
        {
            return FactParameterErrorsEnum.DependentFunction.EnumDescription();
        }

        if (returnValue is ApiErrorTypeEnum apError)
        {
            return apError.EnumDescription();
        }

        if (returnValue is ApiProcessError processError)
        {
            if (processError.PluginErrorType == ApiErrorTypeEnum.UseLocalisedWebApiMessage)
            {
                // The server's own message is passed straight through, with a resource fallback
                // when it is null.
                return processError.ErrorResponse.Message ?? Properties.Resources.UdfFailedNoMessageProvided;
            }

            return processError.PluginErrorType.EnumDescription();
        }

        if (returnValue is Dictionary<string, FactParameterErrorsEnum> errors)
        {
            // For example, {"date": Mandatory, "q": InvalidQuarter} becomes UdfErrors + "Date" +
            // UdfErrorIs + the Mandatory description + "; " + the InvalidQuarter description, so
            // quarter and day entries drop their key.
            return Resources.UdfErrors + string.Join("; ", errors.Select(r =>
                {
                    if (r.Value == FactParameterErrorsEnum.InvalidQuarter || r.Value == FactParameterErrorsEnum.InvalidDay)
                    {
                        return r.Value.EnumDescription();
                    }

                    return r.Key.UpperCaseFirstLetter() + Resources.UdfErrorIs + r.Value.EnumDescription();
                }));
        }

        if (returnValue != null && returnValue.Equals(ExcelError.ExcelErrorNA))
        {
            return Resources.FactLoadingMessage;
        }

        // Matching on the open generic type accepts any ApiRequestTypeWrapper<T> or subclass, and
        // because T is unknown here its members are read through dynamic.
        if (returnValue != null && returnValue.GetType().IsSubclassOfRawGeneric(typeof(ApiRequestTypeWrapper<>))) // includes subinstances
        {
            Type resultType = ((dynamic)returnValue).Type;

            // A wrapper over object carries no usable data, so only its ErrorData can be returned.
            if (resultType == typeof(object))
            {
                if (((ApiRequestTypeWrapper<object>)returnValue).ErrorData is { } genVal)
                {
                    return genVal;
                }
                Commonlogger.Error(Resources.UdfUnexpectedResult);
                return Resources.UdfUnexpectedResult;

            }

            var rdata = ((dynamic)returnValue).WrappedData;
            var edata = ((dynamic)returnValue).ErrorData;
            if (edata != null)
            {
                return edata;
            }

            // && binds tighter than ||, so a null rdata is rejected for every type but an empty
            // string only when the result type is string.
            if (resultType == typeof(string) && rdata == "" || rdata == null)
            {
                Commonlogger.Error(Resources.UdfUnexpectedResult);
                return Resources.UdfUnexpectedResult;
            }

            if (excref != null)
            {
                // The cell is formatted before the value is returned, and only when the caller
                // supplied a reference.
                FactFormatting.FormatCell(excref, resultType, returnValue);
            }

            if (resultType == typeof(DateTime))
            {
                return FormatDateFact(rdata);
            }

            if (resultType == typeof(TextFactResponse))
            {
                return rdata.TextValue;
            }

            if (resultType == typeof(double))
            {
                return rdata;
            }

            if (resultType == typeof(HyperlinkedImageFactResponse))
            {
                // Image facts leave the cell text empty.
                return "";
            }

            if (resultType == typeof(ArrayFactResponse))
            {
                return rdata.RowsObject;
            }

            if (resultType == typeof(HyperlinkFactResponse))
            {
                return rdata.DisplayName;
            }

            Commonlogger.Error(Resources.UdfUnexpectedReturnType + resultType.Name);
            return Resources.UdfUnexpectedReturnType + resultType.Name;
        }

        if (returnValue is InvalidOperationException)
        {
            Commonlogger.Fatal("InvalidOperationException: " + ((InvalidOperationException)returnValue).ExceptionInfo());
            return ApiErrorTypeEnum.Failed.EnumDescription();
        }

        Commonlogger.Error("Invalid Web Request return type: " + returnValue?.ToString());
        return ApiErrorTypeEnum.Failed.EnumDescription();
    }

    /// <summary>
    /// Gives back the boxed DateTime, or null for a null or non-DateTime input, which leaves the
    /// cell blank.
    /// </summary>
    private static object? FormatDateFact(dynamic inputDate)
    {
        if (inputDate == null)
        {
            return null;
        }

        if (inputDate is not DateTime)
        {
            return null;
        }

        return (DateTime)inputDate;
    }

    // The Function Wizard Context of Excel does not allow interactions with the Excel object model, so we have to
    // pretend like everything is fine so the call could make it's way to the first statement in the Excel function.
    // Under this sinario we do not check against the server to see if their trial has expired.
    public static object HandleFunctionWizardAndNoAuthentication()
    {
        // xlfCaller gives the calling cell's reference; the as-cast yields null when the caller is
        // not a cell, which the overload reports as NullExcelReference.
        return HandleFunctionWizardAndNoAuthentication(XlCall.Excel(XlCall.xlfCaller) as
            ExcelReference);
    }

    public static object HandleFunctionWizardAndNoAuthentication(ExcelReference excref)
    {
        // This occurs during Excel pre and post calc phase and during Excel unknown failure scenarios.
        if (excref is null)
        {
            return ReturnHelper(ApiErrorTypeEnum.NullExcelReference);
        }

        var iSApp = AddIn.GetRalvoNorApplication();

        var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, excref);

        var workbookNameMatch = iSApp.WorkbookNameRegex.Match(sheetName);

        // Group 1 of the application's workbook-name pattern, applied to the sheet name, is used
        // as the key for both book registries.
        var name = workbookNameMatch.Groups[1].Value;

        if (iSApp.BooksCalculatingOnOpening.IsBookCalculating(name))
        {
            return ReturnHelper(ApiErrorTypeEnum.OnOpeningRecalc);
        }

        if (!iSApp.ActiveBooks.IsBookActivated(name))
        {
            // Registering the book means later calls from it return OnOpeningRecalc at the earlier
            // check for as long as it stays registered.
            iSApp.BooksCalculatingOnOpening.AddBook(name);
            return ReturnHelper(ApiErrorTypeEnum.OnOpeningRecalc);
        }

        if (ExcelDnaUtil.IsInFunctionWizard())
        {
            return ReturnHelper(ApiErrorTypeEnum.WaitingForUser);
        }

        if (!AddIn.GetRalvoNorApplication().UserAuthentication.UserIsAuthenticated)
        {
            return ReturnHelper(ApiErrorTypeEnum.UserNotAuthenticated);
        }

        // Null signals that every gate passed and the function may run its request.
        return null;
    }
}
