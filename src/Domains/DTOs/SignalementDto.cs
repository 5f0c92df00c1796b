/*
 * Report (signalement) as sent to clients, with its reason and state carried as enum names.
 */
using System.Text.Json.Serialization;
namespace Com.Brimedor.Domains.DTOs
{
    public class SignalementDto
    {
        public long Id { get; set; }
        public string RaisonSignalement { get; set; }
        public string? AutreRaison { get; set; }
        public string Statut { get; set; }
    }
}
