/// <summary>
/// The hair tool a toggle selects; GamePlayManager applies the current one while the pointer is held.
/// </summary>
public enum ToggleItemKind
{
    None,
    Soap,
    ShowerFaucet,
    HairDrayer,
    Towel,
    Comb,
    Scisors,
    HairGrow,
    Razor,
    Shaver,
    CurlerSmall,
    CurlerBig,
    Straitener,
    HairSpray
}
