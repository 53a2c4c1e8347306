using System;

namespace GeoDataConverter
{
    /// <summary>
    /// Solution status of a GNSS position, from no solution to a fixed ambiguity solution.
    /// </summary>
    public enum KnownStatusEnum
    {
        NONE,
        APPROXIMATED,
        DGPS,
        FLOAT,
        FIXED
    }
}
