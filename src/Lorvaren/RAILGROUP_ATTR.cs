/*
 * Rail group attributes: None is -1, and terrain kinds, road features, start and goal run 0 to 19.
 * Limit, at 20, equals the count of those values.
 */
namespace Lorvaren
{
    public enum RAILGROUP_ATTR
    {
        None = -1,
            Forest = 0,
            Water = 1,
            Rural = 2,
            City = 3,
            Mountain = 4,
            Rock = 5,
            Veld = 6,
            Desert = 7,
            HomeStraight = 8,
            Normal = 9,
            CornerRight = 10,
            CornerLeft = 11,
            Bridge = 12,
            CliffRight = 13,
            CliffLeft = 14,
            Start = 15,
            Goal = 16,
            AutoCliffRight = 17,
            AutoCliffLeft = 18,
            TightCorner = 19,
            Limit = 20,
    }
}
