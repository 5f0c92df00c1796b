using System.ComponentModel;

namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Life cycle of an article, a contribution, an annotation item or a comment. On is the state of
    /// a new record, before any decision.
    /// </summary>
    public enum Status
    {
        [Description("En attente")]
        On,
        [Description("Publié")]
        Activer,
        [Description("Non validé")]
        NoValider,
        [Description("Clôturé")]
        Terminer,
        [Description("Arrêté")]
        NoContinue,
        [Description("Réalisé")]
        Realiser,
        [Description("Échoué")]
        Echouer
    }
}
