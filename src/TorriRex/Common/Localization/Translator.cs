namespace Common.Localization
{
    /// <summary>Looks up the text of a key in a language; null when there is none.</summary>
    public delegate string Translator(string lang, string key);
}
