// Stand-in for LeanTween's easing curve names: the ones src/ uses.
/// <summary>
/// Easing curves. linear comes first, so a serialized field nobody set eases linearly.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInExpo,
    easeInBack,
    easeOutBack,
    easeInOutBack,
    easeOutBounce,
    easeOutElastic,
    easeSpring
}
