namespace RalvoNor.Addin.Excel.Authentication;

/// <summary>
/// The user's language: an IETF tag such as "en-US" and its English name. Two locales with the
/// same tag and name are equal.
/// </summary>
internal record Locale
{
    internal string Id { get; set; }

    internal string Name { get; set; }
}
