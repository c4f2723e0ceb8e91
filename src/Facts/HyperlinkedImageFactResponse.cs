/*
 * Holds an image's base64 text and its link. Required.Always makes deserialization throw unless
 * both are present and non-null.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts
{
  internal class HyperlinkedImageFactResponse
  {
    [JsonProperty("base64", Required = Required.Always)]
    public string Base64EncodedImage { get; set; }

    [JsonProperty("href", Required = Required.Always)]
    public string ImageHyperlink { get; set; }
  }
}
