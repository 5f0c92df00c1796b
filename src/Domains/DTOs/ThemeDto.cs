/*
 * Theme record whose every property is init-only, so its values are fixed once built.
 */
namespace Com.Brimedor.Domains.Dtos {
    public record ThemeDto {
        public long Id { get; init; }
        public string Name { get; init; }
        public string Code { get; init; }
        public DateTime CreationDate { get; init; }
        public DateTime? LastModificationDate { get; init; }
    }
}
