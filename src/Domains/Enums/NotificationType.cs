/*
 * Lists the kinds of notification. Each member carries a French title in its Description
 * attribute, and EnumLabelExtensions.GetLabel returns that title as the display text.
 */
using System.ComponentModel;

namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Kind of a notification; the description is the title shown to the user.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>
        /// Members have no explicit numbers, so they count from zero in declaration order, giving
        /// Abonner 0 and Suppression 12. A member inserted before the end shifts the number of
        /// every member after it.
        /// </summary>
        [Description("Nouvel abonnement")]
        Abonner,
        [Description("Avancement du projet")]
        Avancer,
        [Description("Clôture du projet")]
        Cloture,
        [Description("Nouveau commentaire")]
        Commentaire,
        [Description("Nouvelle contribution")]
        Contribution,
        [Description("Nouveau financement")]
        Financement,
        [Description("Informations")]
        Informations,
        [Description("Mise à jour")]
        MiseAJour,
        [Description("Nouvel utilisateur")]
        NewUser,
        [Description("Nouvelle publication")]
        Publication,
        [Description("Projet réalisé")]
        Realiser,
        [Description("Signalement")]
        Signalement,
        [Description("Suppression")]
        Suppression
    }
}
