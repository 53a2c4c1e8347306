using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace MapData
{
    /// <summary>
    /// A vector storage on an ESRI shapefile (.shp, .shx, .dbf, and .prj for the coordinate
    /// system), read and written through NetTopologySuite.IO.Esri.Shapefile. Its readers and
    /// writers run forward only, so Open reads the whole file into memory and every change writes
    /// the whole file again at once.
    /// Point, polyline and polygon files are handled, with or without Z; M values are not kept.
    /// </summary>
    public class ShapeStorage : VectorStorage
    {
        private string filePath;
        private bool isOpen;
        private GeometryType geometryType = GeometryType.NOT_APPLICABLE;
        private Dimension dimension = Dimension.XY;
        private Encoding encoding;
        private List<DbfField> fields = new List<DbfField>();
        private List<Line> shapes = new List<Line>();
        private List<List<object>> records = new List<List<object>>();

        public ShapeStorage(string filePath)
        {
            this.filePath = filePath;
        }

        public override bool Open()
        {
            Close();
            try
            {
                using (ShapefileReader reader = Shapefile.OpenRead(filePath))
                {
                    // Shape types are 1, 3, 5 for point, polyline, polygon, plus 10 with Z and
                    // 20 with M only.
                    int type = (int)reader.ShapeType;
                    if (type > 30 || (type % 10 != 1 && type % 10 != 3 && type % 10 != 5))
                        return false;

                    geometryType = (GeometryType)(type % 10);
                    dimension = (type / 10 == 1) ? Dimension.XYZ : Dimension.XY;
                    encoding = reader.Encoding;
                    foreach (DbfField field in reader.Fields)
                        fields.Add(NewField((char)field.FieldType, field.Name, field.Length, field.NumericScale));

                    while (reader.Read(out bool deleted))
                    {
                        Line line = new Line();
                        AddParts(reader.Geometry, line);
                        shapes.Add(line);

                        List<object> record = new List<object>();
                        foreach (DbfField field in reader.Fields)
                            record.Add(field.Value);
                        records.Add(record);
                    }
                }
                isOpen = true;
            }
            catch
            {
                Close();
            }
            return isOpen;
        }

        public override bool Create(GeometryType type, Dimension dimension)
        {
            Close();
            geometryType = type;
            this.dimension = dimension;
            isOpen = Write();
            return isOpen;
        }

        /// <summary>
        /// Drops the content held in memory; the path stays, and Open reads the file again.
        /// </summary>
        public void Close()
        {
            isOpen = false;
            encoding = null;
            fields.Clear();
            shapes.Clear();
            records.Clear();
        }

        public override string GetFilePath()
        {
            return filePath;
        }

        /// <summary>
        /// The file name without folder and extension.
        /// </summary>
        public string GetFileName()
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// The WKT of the .prj file beside the shapefile, "" when there is none.
        /// </summary>
        public string GetWkt()
        {
            string prjPath = Path.ChangeExtension(filePath, ".prj");
            return File.Exists(prjPath) ? File.ReadAllText(prjPath).Trim() : "";
        }

        /// <summary>
        /// Writes the .prj file, or removes it for an empty WKT.
        /// </summary>
        public void SetWkt(string wkt)
        {
            string prjPath = Path.ChangeExtension(filePath, ".prj");
            if (string.IsNullOrEmpty(wkt))
                File.Delete(prjPath);
            else
                File.WriteAllText(prjPath, wkt);
        }

        public Line NewLine()
        {
            return new Line();
        }

        /// <summary>
        /// The extent of all points; bounds are left as they are when there is no point.
        /// </summary>
        public void GetBounds(ref MapRectangle bounds)
        {
            bool first = true;
            double x = 0.0, y = 0.0, z = 0.0;
            foreach (Line line in shapes)
            {
                for (int i = 0; i < line.GetPointCount(); i++)
                {
                    line.GetPoint(i, ref x, ref y, ref z);
                    if (first)
                    {
                        bounds.XMin = bounds.XMax = x;
                        bounds.YMin = bounds.YMax = y;
                        first = false;
                    }
                    bounds.XMin = Math.Min(bounds.XMin, x);
                    bounds.XMax = Math.Max(bounds.XMax, x);
                    bounds.YMin = Math.Min(bounds.YMin, y);
                    bounds.YMax = Math.Max(bounds.YMax, y);
                }
            }
        }

        public override GeometryType GetGeometryType()
        {
            return geometryType;
        }

        public override bool HasKnownDimension()
        {
            return isOpen;
        }

        public override Dimension GetDimension()
        {
            return dimension;
        }

        public override int GetFeatureCount()
        {
            return shapes.Count;
        }

        public override int GetAttributeCount()
        {
            return fields.Count;
        }

        /// <summary>
        /// Float fields count as numeric.
        /// </summary>
        public override AttributeType GetAttributeType(int index)
        {
            if (fields[index].FieldType == DbfType.Float)
                return AttributeType.NUMERIC;
            return (AttributeType)fields[index].FieldType;
        }

        public override void GetAttributeName(int index, ref string name, int maxLength)
        {
            name = fields[index].Name;
            if (name.Length > maxLength)
                name = name.Substring(0, maxLength);
        }

        public override int GetAttributeMaxTextLength(int index)
        {
            return fields[index].Length;
        }

        public override int GetAttributePrecision(int index)
        {
            return fields[index].NumericScale;
        }

        /// <summary>
        /// Logical fields are 1 character wide and dates 8, whatever the width asked. A name the
        /// table already has, or one dBASE refuses (empty or over 10 characters), a width under 1
        /// or an unknown type adds nothing and returns false.
        /// </summary>
        public override bool AddAttribute(int type, string name, int width, int precision)
        {
            if (!isOpen || fields.Exists(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
                return false;

            DbfField field;
            try
            {
                field = NewField((char)type, name, width, precision);
            }
            catch (ArgumentException)
            {
                field = null;
            }
            if (field == null)
                return false;

            fields.Add(field);
            foreach (List<object> record in records)
                record.Add(null);
            return Write();
        }

        public override bool GetPoint(int index, ref double x, ref double y, ref double z)
        {
            return index >= 0 && index < shapes.Count && shapes[index].GetPoint(0, ref x, ref y, ref z);
        }

        public override bool SetPoint(int index, double x, double y, double z)
        {
            Line line = new Line();
            line.AddPoint(x, y, z);
            return SetLine(index, line);
        }

        public override bool AddPoint(double x, double y, double z, AttributeCollection attributes)
        {
            Line line = new Line();
            line.AddPoint(x, y, z);
            return AddLine(line, attributes);
        }

        public override bool GetLine(int index, Line line)
        {
            if (index < 0 || index >= shapes.Count)
                return false;

            line.CopyFrom(shapes[index]);
            return true;
        }

        public override bool SetLine(int index, Line line)
        {
            if (!isOpen || index < 0 || index >= shapes.Count)
                return false;

            shapes[index] = new Line();
            shapes[index].CopyFrom(line);
            return Write();
        }

        public override bool AddLine(Line line, AttributeCollection attributes)
        {
            if (!isOpen)
                return false;

            Line shape = new Line();
            shape.CopyFrom(line);
            shapes.Add(shape);
            records.Add(new List<object>());
            return SetAttributes(records.Count - 1, attributes);
        }

        public override bool GetAttributes(int index, ref AttributeCollection attributes)
        {
            if (index < 0 || index >= records.Count)
                return false;

            if (attributes == null)
                attributes = new AttributeCollection();
            attributes.Clear();
            for (int i = 0; i < records[index].Count; i++)
                attributes.Set(i, records[index][i]);
            return true;
        }

        public override bool SetAttributes(int index, AttributeCollection attributes)
        {
            if (!isOpen || index < 0 || index >= records.Count)
                return false;

            List<object> record = new List<object>();
            for (int i = 0; i < fields.Count; i++)
                record.Add(attributes.Get(i));
            records[index] = record;
            return Write();
        }

        /// <summary>
        /// A field of a dBASE type letter (C, N, F, D, L), or null for another letter.
        /// </summary>
        static DbfField NewField(char type, string name, int width, int precision)
        {
            switch (type)
            {
                case 'C':
                    return new DbfCharacterField(name, width);
                case 'N':
                    return new DbfNumericDoubleField(name, width, precision);
                case 'F':
                    return new DbfFloatField(name, width, precision);
                case 'D':
                    return new DbfDateField(name, 8);
                case 'L':
                    return new DbfLogicalField(name, 1);
            }
            return null;
        }

        /// <summary>
        /// Writes the whole shapefile from memory. A value that does not fit its field's type is
        /// written as no value.
        /// </summary>
        bool Write()
        {
            try
            {
                DbfField[] dbfFields = fields.ToArray();
                ShapefileWriterOptions options = new ShapefileWriterOptions((ShapeType)((int)geometryType + (dimension == Dimension.XYZ ? 10 : 0)), dbfFields);
                if (encoding != null)
                    options.Encoding = encoding;

                using (ShapefileWriter writer = Shapefile.OpenWrite(filePath, options))
                {
                    for (int i = 0; i < shapes.Count; i++)
                    {
                        writer.Geometry = ToGeometry(shapes[i]);
                        for (int j = 0; j < dbfFields.Length; j++)
                            dbfFields[j].Value = ToFieldValue(dbfFields[j].FieldType, j < records[i].Count ? records[i][j] : null);
                        writer.Write();
                    }
                }
                // The writer leaves a length of 0 in the headers of a file without records; the
                // header alone is 50 words long.
                if (shapes.Count == 0)
                {
                    foreach (string extension in new[] { ".shp", ".shx" })
                    {
                        using (FileStream file = new FileStream(Path.ChangeExtension(filePath, extension), FileMode.Open))
                        {
                            file.Position = 24;
                            file.Write(new byte[] { 0, 0, 0, 50 }, 0, 4);
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        static object ToFieldValue(DbfType type, object value)
        {
            if (value == null)
                return null;
            try
            {
                switch (type)
                {
                    case DbfType.Character:
                        return Convert.ToString(value, CultureInfo.InvariantCulture);
                    case DbfType.Date:
                        return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    case DbfType.Logical:
                        return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    default:
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the points of a geometry read from the file, one part per line string or ring
        /// (the outer ring of each polygon first, then its holes). Missing heights are 0.
        /// </summary>
        static void AddParts(Geometry geometry, Line line)
        {
            if (geometry is Polygon)
            {
                Polygon polygon = (Polygon)geometry;
                AddParts(polygon.ExteriorRing, line);
                foreach (LineString hole in polygon.InteriorRings)
                    AddParts(hole, line);
            }
            else if (geometry is GeometryCollection)
            {
                for (int i = 0; i < geometry.NumGeometries; i++)
                    AddParts(geometry.GetGeometryN(i), line);
            }
            else if (!geometry.IsEmpty)
            {
                line.StartPart();
                foreach (Coordinate c in geometry.Coordinates)
                    line.AddPoint(c.X, c.Y, double.IsNaN(c.Z) ? 0.0 : c.Z);
            }
        }

        /// <summary>
        /// The geometry to write for a feature. A line part of one point is written as a line of
        /// two equal points, and rings are closed and, when shorter than four points, completed by
        /// repeating their last point. In an area, a ring turning the other way from the first one
        /// is a hole of the polygon before it; one turning the same way starts a new polygon.
        /// </summary>
        Geometry ToGeometry(Line line)
        {
            List<int> bounds = line.GetPartBounds();
            List<Coordinate[]> parts = new List<Coordinate[]>();
            for (int part = 0; part + 1 < bounds.Count; part++)
            {
                List<Coordinate> points = new List<Coordinate>();
                for (int i = bounds[part]; i < bounds[part + 1]; i++)
                    points.Add(NewCoordinate(line, i));
                if (points.Count == 0)
                    continue;

                if (geometryType == GeometryType.ARC && points.Count == 1)
                    points.Add(points[0].Copy());
                if (geometryType == GeometryType.POLYGON)
                {
                    if (points.Count == 1 || !points[0].Equals2D(points[points.Count - 1]))
                        points.Add(points[0].Copy());
                    while (points.Count < 4)
                        points.Insert(points.Count - 1, points[points.Count - 2].Copy());
                }
                parts.Add(points.ToArray());
            }

            switch (geometryType)
            {
                case GeometryType.POINT:
                    return parts.Count > 0 ? new Point(parts[0][0]) : Point.Empty;
                case GeometryType.ARC:
                    return new MultiLineString(parts.ConvertAll(p => new LineString(p)).ToArray());
                default:
                    List<Polygon> polygons = new List<Polygon>();
                    List<LinearRing> holes = new List<LinearRing>();
                    LinearRing shell = null;
                    foreach (Coordinate[] part in parts)
                    {
                        LinearRing ring = new LinearRing(part);
                        if (shell != null && ring.IsCCW != shell.IsCCW)
                        {
                            holes.Add(ring);
                            continue;
                        }
                        if (shell != null)
                            polygons.Add(new Polygon(shell, holes.ToArray()));
                        shell = ring;
                        holes.Clear();
                    }
                    if (shell != null)
                        polygons.Add(new Polygon(shell, holes.ToArray()));
                    return new MultiPolygon(polygons.ToArray());
            }
        }

        Coordinate NewCoordinate(Line line, int index)
        {
            double x = 0.0, y = 0.0, z = 0.0;
            line.GetPoint(index, ref x, ref y, ref z);
            if (dimension == Dimension.XYZ)
                return new CoordinateZ(x, y, z);
            return new Coordinate(x, y);
        }
    }
}
