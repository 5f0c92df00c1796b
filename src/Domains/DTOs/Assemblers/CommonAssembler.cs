/*
 * Shared conversions for documents and reports (signalements) that the other assemblers use for
 * attachments, sources and moderation data. Null inputs give null, and the collection overloads
 * convert lazily.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using System.Collections.Generic;
using System.Linq;
using Transaction = Com.Brimedor.Domains.Entities.Transaction;

namespace Com.Brimedor.Domains.DTOs.Assemblers
{
    /// <summary>
    /// Documents carry their uploader as a full UserDto, so converting one also reads that user's
    /// Articles, Fans, Pdzs and Contributors collections for the counts. Reference is exposed as
    /// ChampsReference.
    /// </summary>
    public static class CommonAssembler
    {
        /// <summary>
        /// Conversions des objets Document en DocumentDto
        /// </summary>
        public static DocumentDto ToDocumentDto(this Document d) => d is null ? null : new()
        {
            Id = d.Id,
            Extension = d.Extension,
            MimeType = d.MimeType,
            Path = d.Path,
            Size = d.Size,
            Title = d.Title,
            Domain = d.Domain,
            IsOnline = d.IsOnline,
            OldPath = d.OldPath,
            User = d.User?.ToUserDto(),
            Thumbnail = d.Thumbnail,
            ChampsReference = d.Reference,
            Source = d.Source,
            CreationDate = d.CreatedAt,
            LastModificationDate = d.UpdatedAt
        };
        /// <summary>
        /// Lazy per-item conversion; a null sequence returns null.
        /// </summary>
        public static IEnumerable<DocumentDto> ToDocumentDto(this IEnumerable<Document> j)
            => j?.Select(u => u.ToDocumentDto());

        /// <summary>
        /// Conversions des objets Signalement en SignalementDto
        /// </summary>
        public static SignalementDto ToSignalementDto(this Signalement s) => s is null ? null : new()
        {
            Id = s.Id,
            RaisonSignalement = s.RaisonSignalement.ToString(),
            AutreRaison = s.AutreRaison,
            Statut = s.State.ToString(),
        };
        /// <summary>
        /// Reason and state enums are sent as their names, with State renamed Statut; a null
        /// sequence returns null.
        /// </summary>
        public static IEnumerable<SignalementDto> ToSignalementDto(this IEnumerable<Signalement> j)
            => j?.Select(u => u.ToSignalementDto());

    }
}
