namespace MapData
{
    /// <summary>
    /// A point in layer coordinates (easting or longitude in x, northing or latitude in y).
    /// </summary>
    public struct MapPoint
    {
        public double x;
        public double y;

        public MapPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
