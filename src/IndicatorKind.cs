/// <summary>
/// How a locked item is unlocked. Video, Ad and Purchase index PremiumItem's lock icons, so they keep
/// the values 0, 1 and 2; None marks an unlocked item.
/// </summary>
public enum IndicatorKind
{
    Video = 0,
    Ad = 1,
    Purchase = 2,
    None
}
