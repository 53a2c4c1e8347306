/*
 * Names a fixed set of point attributes: description, WGS84 position, vector deltas, GNSS quality
 * values, time and antenna data.
 */
namespace GeoDataConverter;

public enum KnownAttributeEnum
{
    /// <summary>
    /// Members take implicit values counting up from zero in this order, so reordering or inserting
    /// members changes their numbers.
    /// </summary>
    DESCRIPTION,
    LATITUDE_WGS84,
    LONGITUDE_WGS84,
    ALTITUDE_WGS84,
    DELTA_X_VECTOR,
    DELTA_Y_VECTOR,
    DELTA_Z_VECTOR,
    SATELLITES,
    PDOP,
    SOLUTION_STATUS,
    CONSTELLATION_USED,
    HRMS,
    VRMS,
    DATE_TIME,
    SPAN,
    ANTENNA,
    OFFSET,
}
