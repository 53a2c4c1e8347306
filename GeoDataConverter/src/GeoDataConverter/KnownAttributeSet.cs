using System;

namespace GeoDataConverter
{
    /// <summary>
    /// The GNSS attributes a parser fills and the builders read, named as in KnownAttributeEnum;
    /// a null value is an attribute the source did not give.
    /// </summary>
    public class KnownAttributeSet
    {
        public string DESCRIPTION { get; set; }
        public double? LATITUDE_WGS84 { get; set; }
        public double? LONGITUDE_WGS84 { get; set; }
        public double? ALTITUDE_WGS84 { get; set; }
        public double? DELTA_X_VECTOR { get; set; }
        public double? DELTA_Y_VECTOR { get; set; }
        public double? DELTA_Z_VECTOR { get; set; }
        public int? SATELLITES { get; set; }
        public double? PDOP { get; set; }
        public double? HDOP { get; set; }
        public KnownStatusEnum? SOLUTION_STATUS { get; set; }
        public double? HRMS { get; set; }
        public double? VRMS { get; set; }
        public DateTime? LOCAL_TIME { get; set; }
        public DateTime? UTC_TIME { get; set; }
        public TimeSpan? SPAN { get; set; }
        public double? ANTENNA_HEIGHT { get; set; }
        public double? OFFSET { get; set; }
        public double? GEOID_SEPARATION { get; set; }
    }
}
