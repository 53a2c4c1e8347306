namespace MapData
{
    /// <summary>
    /// An axis-aligned extent in layer coordinates.
    /// </summary>
    public struct MapRectangle
    {
        public double XMin;
        public double YMin;
        public double XMax;
        public double YMax;

        public MapPoint Center
        {
            get { return new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2); }
        }

        /// <summary>
        /// True when the given extent lies wholly inside this one.
        /// </summary>
        public bool Contains(MapRectangle rect)
        {
            return rect.XMin >= XMin && rect.XMax <= XMax && rect.YMin >= YMin && rect.YMax <= YMax;
        }
    }
}
