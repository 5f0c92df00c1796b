namespace Com.Brimedor.Domains.Enums
{
    /// <summary>
    /// Side of the card an annotation is anchored to; the matching Card* offset holds its position.
    /// </summary>
    public enum CardPositionType
    {
        Top,
        Right,
        Bottom,
        Left
    }
}
