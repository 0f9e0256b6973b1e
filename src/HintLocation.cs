/// <summary>
/// Twelve placements, three along each of four sides, with the side named first.
/// </summary>
public enum HintLocation
{
	TopLeft,
	TopCenter,
	TopRight,
	LeftTop,
	LeftCenter,
	LeftBottom,
	BottomLeft,
	BottomCenter,
	BottomRight,
	RightTop,
	RightCenter,
	RightBottom
}
