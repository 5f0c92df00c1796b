/*
 * Outgoing shape of an annotation, filled by the assembler with backslash-stripped text, its
 * creator summary and its items ordered by Id.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Com.Brimedor.Domains.Dtos
{
    public record AnnotationDto : DateActionDto
    {
        public long Id { get; init; }
        public string AnnotationId { get; init; }
        public string Text { get; init; }
        public bool IsHighlighted { get; init; }
        public List<AnnotationItemDto> AnnotationItems { get; init; }
        public UserLightDto Creator { get; init; }
    }
}
