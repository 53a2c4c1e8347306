namespace MapData
{
    /// <summary>
    /// The features of a vector layer: one geometry type, a list of attribute fields, and per
    /// feature its points (a Line for lines and areas) and attribute values. Features and fields
    /// are numbered from 0. Every change is kept at once.
    /// </summary>
    public abstract class VectorStorage
    {
        /// <summary>
        /// Opens the existing storage for reading and writing.
        /// </summary>
        public abstract bool Open();
        /// <summary>
        /// Makes a new, empty storage, replacing any that exists.
        /// </summary>
        public abstract bool Create(GeometryType type, Dimension dimension);
        public abstract string GetFilePath();
        public abstract GeometryType GetGeometryType();
        public abstract bool HasKnownDimension();
        public abstract Dimension GetDimension();
        public abstract int GetFeatureCount();

        public abstract int GetAttributeCount();
        public abstract AttributeType GetAttributeType(int index);
        /// <summary>
        /// Gives the field name, cut to maxLength characters.
        /// </summary>
        public abstract void GetAttributeName(int index, ref string name, int maxLength);
        public abstract int GetAttributeMaxTextLength(int index);
        public abstract int GetAttributePrecision(int index);
        /// <summary>
        /// Appends a field of the given AttributeType value; existing features get no value in it.
        /// </summary>
        public abstract bool AddAttribute(int type, string name, int width, int precision);

        public abstract bool GetPoint(int index, ref double x, ref double y, ref double z);
        public abstract bool SetPoint(int index, double x, double y, double z);
        public abstract bool AddPoint(double x, double y, double z, AttributeCollection attributes);
        /// <summary>
        /// Replaces the content of line with the points of the feature.
        /// </summary>
        public abstract bool GetLine(int index, Line line);
        public abstract bool SetLine(int index, Line line);
        public abstract bool AddLine(Line line, AttributeCollection attributes);

        /// <summary>
        /// Replaces the content of attributes with the values of the feature.
        /// </summary>
        public abstract bool GetAttributes(int index, ref AttributeCollection attributes);
        public abstract bool SetAttributes(int index, AttributeCollection attributes);

        public bool GetPoint(int index, ref MapPoint point)
        {
            double z = 0.0;
            return GetPoint(index, ref point.x, ref point.y, ref z);
        }
    }
}
