using System.ComponentModel;

namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Who may see an article.
    /// </summary>
    public enum Regime
    {
        [Description("Public")]
        Public,
        [Description("Privé")]
        Prive
    }
}
