using UnityEngine;

public class MathUtil
{
    /// <summary>
    /// True when the two rectangles overlap; rectangles that only touch do not (as Rect.Overlaps).
    /// </summary>
    public static bool Intersect(ref Rect a, ref Rect b)
    {
        return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
    }
}
