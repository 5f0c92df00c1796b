/*
 * Outgoing shape of one annotation item: backslash-stripped content, status name, like counters,
 * author, reports and attached source documents.
 */
using Com.Brimedor.Domains.DTOs;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Dtos
{
    public record AnnotationItemDto : DateActionDto
    {
        public long Id { get; init; }
        public string Content { get; init; }
        public string Status { get; init; }
        public int NbLike { get; init; }
        public int NbDislike { get; init; }
        /// <summary>
        /// Tri-state for the requesting user: true for an active like, false for only an active
        /// dislike, null otherwise.
        /// </summary>
        public bool? IsLikedOrDisliked { get; set; }
        public UserLightDto User { get; init; }
        public List<DocumentDto> Sources { get; set; }
        public List<SignalementDto> Signalements { get; init; }
    }
}
