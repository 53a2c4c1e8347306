namespace MapData
{
    /// <summary>
    /// Geometry of a vector layer. The files name it in three spellings, one per version, so each
    /// spelling is an alias of the same value; values are the shapefile shape-type codes.
    /// </summary>
    public enum GeometryType
    {
        NOT_APPLICABLE = -1,
        POINT = 1,
        ARC = 3,
        POLYGON = 5,
        TYPE_POINT = POINT,
        TYPE_LINE = ARC,
        TYPE_POLYGON = POLYGON,
        GEOMETRY_POINT = POINT,
        GEOMETRY_LINE = ARC,
        GEOMETRY_AREA = POLYGON
    }

    /// <summary>
    /// Coordinates held by a vector layer: plane only, or plane and height.
    /// </summary>
    public enum Dimension
    {
        XY = 2,
        XYZ = 3,
        MAP_2D = XY,
        MAP_2D3D = XYZ
    }

    /// <summary>
    /// Type of an attribute field, valued by its dBASE type letter. ATT_TRUE is the logical type.
    /// </summary>
    public enum AttributeType
    {
        CHARACTER = 'C',
        NUMERIC = 'N',
        DATE = 'D',
        LOGICAL = 'L',
        Text = CHARACTER,
        Number = NUMERIC,
        Date = DATE,
        Boolean = LOGICAL,
        ATT_TEXT = CHARACTER,
        ATT_NUMBER = NUMERIC,
        ATT_TRUE = LOGICAL
    }
}
