/*
 * Parses a hyperlink fact's JSON into a link location, a display type and a display name converted
 * to match that type. Construction only stores the text. Deserialize must run before LinkUri or
 * DisplayType are read, since both read the parsed object. During name conversion, a missing name
 * or a failed cast is logged and replaced by a resource message, and a bad date by an explanatory
 * string.
 */
using System;
using Newtonsoft.Json;
using Common.Logging;
using RalvoNor.Addin.Excel.Properties;

namespace RalvoNor.Addin.Excel.Facts
{
  internal class HyperlinkFactResponse
  {
    private static ILog _commonLogger = LogManager.GetLogger<HyperlinkFactResponse>();

    private string SourceJson { get; }
    private HyperlinkFactResponseDeSerialization DeserializedJson { get; set; }

    internal string LinkUri => DeserializedJson.LinkUrlLocation;
    internal FactResponseTypeEnum DisplayType => DeserializedJson.DisplayType;
    internal dynamic DisplayName { get; private set; }

    internal HyperlinkFactResponse(string sourceJson)
    {
      SourceJson = sourceJson;
    }

    /// <summary>
    /// Returns this so that construction, parsing and wrapping fit in one expression. Malformed
    /// JSON makes JsonConvert throw out of this method.
    /// </summary>
    internal HyperlinkFactResponse Deserialize()
    {
      DeserializedJson = JsonConvert.DeserializeObject<HyperlinkFactResponseDeSerialization>(SourceJson);
      DisplayName = ConvertDisplayName();
      return this;
    }

    private dynamic ConvertDisplayName()
    {
      if (DeserializedJson.DisplayName == null)
      {
        _commonLogger.Error(Resources.HyperlinkFactResponseNoValueMessage);
        return Resources.HyperlinkFactResponseNoValueMessage;
      }

      try
      {
        switch (DeserializedJson.DisplayType)
        {
          case FactResponseTypeEnum.String:
            return (string)DeserializedJson.DisplayName;

          case FactResponseTypeEnum.Double:
          case FactResponseTypeEnum.Dollarvalue:
          case FactResponseTypeEnum.Price:
          case FactResponseTypeEnum.Percent:
          case FactResponseTypeEnum.Score:
          case FactResponseTypeEnum.Shares:
            return (double)DeserializedJson.DisplayName;

          // The name must be exactly yyyy-MM-dd, otherwise an unlogged error string is returned.
          // As a result, DisplayName may be text even when DisplayType is Date.
          case FactResponseTypeEnum.Date:
            var dateText = (string)DeserializedJson.DisplayName;
            if (dateText == "" || !DateTime.TryParseExact(dateText, "yyyy-MM-dd", null,
                  System.Globalization.DateTimeStyles.None, out var datevalue))
            {
              return "Empty or badly formatted date: " + dateText;
            }
            return datevalue;

          default:
            return (string)DeserializedJson.DisplayName;
        }
      }
      catch (Exception e)
      {
        _commonLogger.Error(
          Resources.HyperlinkFactResponseUnableToConvertMessage + e.ExceptionInfo());
        return Resources.HyperlinkFactResponseUnableToConvertMessage;
      }
    }

  }

  internal class HyperlinkFactResponseDeSerialization
  {
    [JsonProperty("location")]
    public string LinkUrlLocation { get; set; }

    [JsonProperty("type")]
    public FactResponseTypeEnum DisplayType { get; set; }

    [JsonProperty("name")]
    public dynamic DisplayName { get; set; }

  }
}
