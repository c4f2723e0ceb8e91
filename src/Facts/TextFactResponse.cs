namespace RalvoNor.Addin.Excel.Facts
{
    //This is the object type of the attribute Data in the json response from the API for a Text Fact.
    internal class TextFactResponse
    {
        /// <summary>
        /// Null when the response data holds no text value.
        /// </summary>
        public string TextValue { get; set; }
    }
}
