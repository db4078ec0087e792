/// <summary>
/// How ScreenLoader changes scenes: at once, or behind its sliding cover.
/// </summary>
public enum ScreenTransition
{
    None,
    Slide
}
