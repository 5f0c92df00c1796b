namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Language of a translation resource file (assets/resources/Translation-{name}.resx).
    /// </summary>
    public enum TranslateLanguage
    {
        French
    }
}
