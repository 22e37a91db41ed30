namespace Common.Localization
{
    /// <summary>A value that can render itself as text of a language.</summary>
    public interface ITranslatable
    {
        string Translate(Translator t, string lang);
    }
}
