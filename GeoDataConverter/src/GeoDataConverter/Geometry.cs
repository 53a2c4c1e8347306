using System;
using System.Collections.Generic;

namespace GeoDataConverter
{
    /// <summary>
    /// A position (x east or longitude, y north or latitude, z height) or a sequence of such
    /// vertices for a line or an area. A position is its own single vertex.
    /// </summary>
    public class Geometry
    {
        public enum CoordinateKindEnum
        {
            Local,
            Geographic84
        }

        private double x;
        private double y;
        private double z;
        private int dimension;
        private CoordinateKindEnum coordinateKind;
        private List<Geometry> vertices;

        public Geometry(double x, double y, double z, CoordinateKindEnum coordinateKind)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.dimension = 3;
            this.coordinateKind = coordinateKind;
        }

        public Geometry(double x, double y, CoordinateKindEnum coordinateKind)
        {
            this.x = x;
            this.y = y;
            this.dimension = 2;
            this.coordinateKind = coordinateKind;
        }

        /// <summary>
        /// A line or area; X, Y, Z, Dimension and CoordinateKind are those of the first vertex.
        /// </summary>
        public Geometry(List<Geometry> vertices)
        {
            this.vertices = vertices;
            x = vertices[0].X;
            y = vertices[0].Y;
            z = vertices[0].Z;
            dimension = vertices[0].Dimension;
            coordinateKind = vertices[0].CoordinateKind;
        }

        public double X { get { return x; } }
        public double Y { get { return y; } }
        public double Z { get { return z; } }
        public int Dimension { get { return dimension; } }
        public CoordinateKindEnum CoordinateKind { get { return coordinateKind; } }

        /// <summary>
        /// The number of vertices.
        /// </summary>
        public int Length
        {
            get { return (vertices == null) ? 1 : vertices.Count; }
        }

        public Geometry this[int index]
        {
            get
            {
                if (vertices != null)
                {
                    return vertices[index];
                }
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return this;
            }
        }
    }
}
