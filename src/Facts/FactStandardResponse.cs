/*
 * Turns a raw API fact response into a typed result through WrapMe. The response holds a dynamic
 * value, an error text and a declared type. A set error or a missing value becomes an error-only
 * wrapper. Otherwise the declared type picks a cast or a nested parse, and array and hyperlink
 * payloads go to their own response classes. Bad dates and exceptions raised during conversion are
 * returned as ApiProcessError objects instead of propagating.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalvoNor.Addin.Excel.ApiClient;


namespace RalvoNor.Addin.Excel.Facts
{
  [SuppressMessage("ReSharper", "InvalidXmlDocComment")]
  internal class FactStandardResponse : IFactResponse
  {
    public string RequestId
    {
      get; set;
    }

    [DefaultValue(null)]
    [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public dynamic Value
    {
      get; set;
    }

    [DefaultValue(null)]
    [JsonProperty("error", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Error
    {
      get; set;
    }

    [DefaultValue(null)]
    [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public FactResponseTypeEnum Type
    {
      get; set;
    }

    /// <summary>
    /// Error takes precedence over Value. Any non-null Error, or a null Value, gives an untyped
    /// wrapper holding only the error text, which is null when just the value was missing.
    /// </summary>
    public dynamic WrapMe()
    {
      dynamic wrappedResult;
      if (Value == null || Error != null)
        return new ApiRequestTypeWrapper<dynamic>(null, Error);
      try
      {
        // Each branch casts the dynamic Value to the CLR type its declared Type implies. A
        // mismatch, such as a JSON object declared as String, throws and ends up in the catch
        // below.
        switch (Type)
        {
          case FactResponseTypeEnum.String:
            wrappedResult = new ApiRequestTypeWrapper<TextFactResponse>(new TextFactResponse { TextValue = (string)Value }, FactResponseTypeEnum.String, Error);
            break;
          // All six numeric kinds share one double wrapper but keep their own Type value in it.
          case FactResponseTypeEnum.Double:
          case FactResponseTypeEnum.Dollarvalue:
          case FactResponseTypeEnum.Price:
          case FactResponseTypeEnum.Percent:
          case FactResponseTypeEnum.Score:
          case FactResponseTypeEnum.Shares:
            wrappedResult = new ApiRequestTypeWrapper<double>((double)Value, Type, Error);

            break;
          case FactResponseTypeEnum.Date:
            var dateText = (string)Value;
            // Only an exact yyyy-MM-dd string parses. An empty string, slashes or a trailing time
            // part yield a BadDateFormat error object instead of a wrapper.
            if (dateText == "" || !DateTime.TryParseExact(dateText, "yyyy-MM-dd", null,
                  DateTimeStyles.None, out var datevalue))
            {
              wrappedResult = new ApiProcessError(new ApiErrorResponse
              {
                Message = "Empty or badly formatted date: " + dateText
              }, ApiErrorTypeEnum.BadDateFormat, true);
              break;
            }
            wrappedResult = new ApiRequestTypeWrapper<DateTime>(datevalue, FactResponseTypeEnum.Date, Error);
            break;

          // The value must be a JSON object here. ToObject throws when base64 or href is absent,
          // and the catch reports that as BadResponse.
          case FactResponseTypeEnum.HyperlinkImage:
            wrappedResult = new ApiRequestTypeWrapper<HyperlinkedImageFactResponse>(((JObject)Value).ToObject<HyperlinkedImageFactResponse>(), FactResponseTypeEnum.HyperlinkImage, Error);
            break;

          // Array and Hyperlink payloads are turned back into JSON text with ToString and parsed
          // again by their own classes.
          case FactResponseTypeEnum.Array:
            wrappedResult = new ApiRequestTypeWrapper<ArrayFactResponse>(new ArrayFactResponse(Value.ToString()).Deserialize(), FactResponseTypeEnum.Array, Error);
            break;

          case FactResponseTypeEnum.Hyperlink:
            wrappedResult = new ApiRequestTypeWrapper<HyperlinkFactResponse>(new HyperlinkFactResponse(Value.ToString()).Deserialize(), FactResponseTypeEnum.Hyperlink, Error);
            break;

          // Any other declared type is treated as text and labelled String, so the wrapper no
          // longer carries the original Type.
          default:
            wrappedResult = new ApiRequestTypeWrapper<TextFactResponse>(new TextFactResponse { TextValue = (string)Value }, FactResponseTypeEnum.String, Error);
            break;
        }
      }
      catch (Exception e)
      {
        // Catches failed casts and JSON errors from the nested array or hyperlink parsing alike.
        // These are returned as a BadResponse error object rather than thrown to the caller.
        wrappedResult = new ApiProcessError
        (
          new ApiErrorResponse
          {
            Message = "Unable to convert api response value: " + e.ExceptionInfo()
          }, ApiErrorTypeEnum.BadResponse, true
        );
      }

      return wrappedResult;
    }
  }
}
