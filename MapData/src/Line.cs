using System.Collections.Generic;

namespace MapData
{
    /// <summary>
    /// The vertices of one line or area feature, with their heights. A feature read from a file
    /// may have several parts (or rings); the points of all parts follow one another and the start
    /// of each part after the first is kept, so the parts survive being written back.
    /// </summary>
    public class Line
    {
        private List<double> xs = new List<double>();
        private List<double> ys = new List<double>();
        private List<double> zs = new List<double>();
        private List<int> partStarts = new List<int>();

        public int GetPointCount()
        {
            return xs.Count;
        }

        public bool GetPoint(int index, ref double x, ref double y, ref double z)
        {
            if (index < 0 || index >= xs.Count)
                return false;

            x = xs[index];
            y = ys[index];
            z = zs[index];
            return true;
        }

        public bool GetPoint(int index, ref MapPoint point)
        {
            double z = 0.0;
            return GetPoint(index, ref point.x, ref point.y, ref z);
        }

        public bool SetPoint(int index, double x, double y, double z)
        {
            if (index < 0 || index >= xs.Count)
                return false;

            xs[index] = x;
            ys[index] = y;
            zs[index] = z;
            return true;
        }

        public void AddPoint(double x, double y, double z)
        {
            xs.Add(x);
            ys.Add(y);
            zs.Add(z);
        }

        internal void Clear()
        {
            xs.Clear();
            ys.Clear();
            zs.Clear();
            partStarts.Clear();
        }

        /// <summary>
        /// Points added from now on form a new part.
        /// </summary>
        internal void StartPart()
        {
            if (xs.Count > 0)
                partStarts.Add(xs.Count);
        }

        /// <summary>
        /// The first index of every part followed by the point count, so part i runs from
        /// bounds[i] to bounds[i + 1] - 1.
        /// </summary>
        internal List<int> GetPartBounds()
        {
            List<int> bounds = new List<int>();
            bounds.Add(0);
            bounds.AddRange(partStarts);
            bounds.Add(xs.Count);
            return bounds;
        }

        internal void CopyFrom(Line line)
        {
            xs = new List<double>(line.xs);
            ys = new List<double>(line.ys);
            zs = new List<double>(line.zs);
            partStarts = new List<int>(line.partStarts);
        }
    }
}
