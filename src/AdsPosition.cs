/// <summary>
/// Names six screen placements, valued 0 through 5 in declared order.
/// </summary>
public enum AdsPosition
{
    Top=0,
    Bottom,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
