/// <summary>
/// A card animation that also reports, through IsEnded, whether it has finished.
/// </summary>
public interface ICardAnim : IQualeniaAnim {
    bool IsEnded { get; }
}
