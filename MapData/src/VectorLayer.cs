using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MapData
{
    /// <summary>
    /// A layer of point, line or area features held in a VectorStorage. The subclass gives the
    /// storage, the drawing style and the point symbols; this class draws, hit-tests and shows the
    /// selection. Layers sort in the order they were made, so the first one made is drawn first.
    /// </summary>
    public abstract class VectorLayer : MapLayer, IComparable<VectorLayer>
    {
        public enum FillStyle
        {
            SOLID,
            TRANSPARENT
        }

        /// <summary>
        /// The scales a layer can be limited to, as 1:n denominators, largest first.
        /// </summary>
        public static int[] scales = new int[] {
            10000000, 5000000, 2000000, 1000000, 500000, 200000, 100000, 50000, 20000, 10000,
            5000, 2000, 1000, 500, 200, 100, 50, 20, 10, 5
        };

        /// <summary>
        /// The layer is drawn only at scales 1:n with n at most minScale.
        /// </summary>
        protected int minScale = 10000000;

        /// <summary>
        /// A click this close to a feature, in screen pixels, hits it.
        /// </summary>
        const double HIT_TOLERANCE = 5.0;
        /// <summary>
        /// A point symbol fits in this many pixels, as in the 16 by 16 layer picture.
        /// </summary>
        const float SYMBOL_SIZE = 16.0f;

        static int createdCount;
        readonly int creationIndex;

        public VectorLayer()
        {
            creationIndex = createdCount++;
        }

        public abstract Color GetColor();
        public abstract DashStyle GetLineStyle();
        public abstract int GetLineThickness();
        public abstract FillStyle GetFillStyle();
        public abstract HatchStyle GetFillPattern();
        public abstract string GetWebStyleIdentifier();
        public abstract string GetWebIconPath();
        public abstract VectorStorage GetStorage();
        public abstract Line NewLine();

        protected abstract void DrawPointSymbol(Graphics graph, Point screenPoint);
        protected abstract void DrawPointSymbolAsSelected(Graphics graph, Point screenPoint);
        /// <summary>
        /// Draws the symbol with its top-left corner at screenPoint.
        /// </summary>
        protected abstract void DrawPointSymbolAsImage(Graphics graph, Point screenPoint);

        /// <summary>
        /// Draws the line sample of the layer picture across screenRect.
        /// </summary>
        protected virtual void DrawLinesAsImage(Graphics graph, Pen pen, Rectangle screenRect)
        {
            graph.DrawLine(pen, screenRect.Left, screenRect.Bottom, screenRect.Right, screenRect.Top);
        }

        public int CompareTo(VectorLayer other)
        {
            return creationIndex.CompareTo(other.creationIndex);
        }

        public override void Draw(Graphics graph, Rectangle rectClient, double scale, double xCenter, double yCenter)
        {
            if (!isVisible || Math.Round(1.0 / scale) > minScale)
                return;

            VectorStorage storage = GetStorage();
            GeometryType type = storage.GetGeometryType();
            Line line = NewLine();
            using (Pen pen = NewPen())
            using (Brush brush = NewBrush())
            {
                int count = storage.GetFeatureCount();
                for (int i = 0; i < count; i++)
                {
                    if (storage.GetLine(i, line))
                        DrawFeature(graph, line, type, pen, brush, false);
                }
            }
        }

        /// <summary>
        /// Draws one feature over the layer in the selection colour.
        /// </summary>
        public void DrawSelection(Graphics graph, int index)
        {
            VectorStorage storage = GetStorage();
            Line line = NewLine();
            if (!storage.GetLine(index, line))
                return;

            using (Pen pen = new Pen(selectionColor, GetLineThickness() + 2))
                DrawFeature(graph, line, storage.GetGeometryType(), pen, null, true);
        }

        /// <summary>
        /// Returns the index of the feature nearest to the point within the hit tolerance, or -1.
        /// A point inside an area is at distance 0 from it.
        /// </summary>
        public int HitTest(MapPoint point)
        {
            VectorStorage storage = GetStorage();
            GeometryType type = storage.GetGeometryType();
            double tolerance = HIT_TOLERANCE / pixelsPerUnit;
            Line line = NewLine();
            int result = -1;
            double best = 0.0;

            int count = storage.GetFeatureCount();
            for (int i = 0; i < count; i++)
            {
                if (!storage.GetLine(i, line))
                    continue;

                double distance = Distance(point, line, type);
                if (distance <= tolerance && (result < 0 || distance < best))
                {
                    result = i;
                    best = distance;
                }
            }

            return result;
        }

        public override Image GetLayerImage()
        {
            Bitmap image = new Bitmap(16, 16);
            using (Graphics graph = Graphics.FromImage(image))
            using (Pen pen = NewPen())
            {
                Rectangle rect = new Rectangle(1, 1, 13, 13);
                switch (GetStorage().GetGeometryType())
                {
                    case GeometryType.POINT:
                        DrawPointSymbolAsImage(graph, new Point(0, 0));
                        break;
                    case GeometryType.ARC:
                        DrawLinesAsImage(graph, pen, rect);
                        break;
                    case GeometryType.POLYGON:
                        using (Brush brush = NewBrush())
                            graph.FillRectangle(brush, rect);
                        graph.DrawRectangle(pen, rect);
                        break;
                }
            }
            return image;
        }

        Pen NewPen()
        {
            Pen pen = new Pen(GetColor(), GetLineThickness());
            pen.DashStyle = GetLineStyle();
            return pen;
        }

        Brush NewBrush()
        {
            if (GetFillStyle() == FillStyle.SOLID)
                return new SolidBrush(GetColor());
            return new HatchBrush(GetFillPattern(), GetColor(), Color.Transparent);
        }

        /// <summary>
        /// Points get their symbol, lines are drawn part by part, and areas are filled (unless
        /// selected) and outlined ring by ring. Points whose symbol lies outside the drawn area are
        /// skipped: far off, their pixel position would not fit the int that a symbol is drawn at.
        /// </summary>
        void DrawFeature(Graphics graph, Line line, GeometryType type, Pen pen, Brush brush, bool selected)
        {
            List<int> bounds = line.GetPartBounds();
            double x = 0.0, y = 0.0, z = 0.0;

            if (type == GeometryType.POINT)
            {
                RectangleF drawn = graph.VisibleClipBounds;
                drawn.Inflate(SYMBOL_SIZE, SYMBOL_SIZE);
                Point p = new Point();
                for (int i = 0; i < line.GetPointCount(); i++)
                {
                    line.GetPoint(i, ref x, ref y, ref z);
                    if (!drawn.Contains(ToScreen(x, y)))
                        continue;
                    LayerToScreen(new MapPoint(x, y), ref p);
                    if (selected)
                        DrawPointSymbolAsSelected(graph, p);
                    else
                        DrawPointSymbol(graph, p);
                }
                return;
            }

            using (GraphicsPath path = new GraphicsPath())
            {
                for (int part = 0; part + 1 < bounds.Count; part++)
                {
                    if (bounds[part + 1] - bounds[part] < 2)
                        continue;

                    PointF[] points = new PointF[bounds[part + 1] - bounds[part]];
                    for (int i = 0; i < points.Length; i++)
                    {
                        line.GetPoint(bounds[part] + i, ref x, ref y, ref z);
                        points[i] = ToScreen(x, y);
                    }
                    path.StartFigure();
                    path.AddLines(points);
                    if (type == GeometryType.POLYGON)
                        path.CloseFigure();
                }

                if (type == GeometryType.POLYGON && brush != null)
                    graph.FillPath(brush, path);
                graph.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// Distance in map units from a point to a feature: to its nearest vertex for points, to
        /// its nearest segment for lines and areas, and 0 inside an area.
        /// </summary>
        static double Distance(MapPoint point, Line line, GeometryType type)
        {
            List<int> bounds = line.GetPartBounds();
            double best = double.MaxValue;
            bool inside = false;
            MapPoint a = new MapPoint();
            MapPoint b = new MapPoint();

            for (int part = 0; part + 1 < bounds.Count; part++)
            {
                int first = bounds[part];
                int last = bounds[part + 1] - 1;
                for (int i = first; i <= last; i++)
                {
                    line.GetPoint(i, ref a);
                    if (type == GeometryType.POINT || first == last)
                    {
                        best = Math.Min(best, SegmentDistance(point, a, a));
                        continue;
                    }
                    if (i == last && type != GeometryType.POLYGON)
                        break;

                    // Areas are closed from their last point back to their first.
                    line.GetPoint(i < last ? i + 1 : first, ref b);
                    best = Math.Min(best, SegmentDistance(point, a, b));
                    if (type == GeometryType.POLYGON && ((a.y > point.y) != (b.y > point.y)) &&
                        point.x < a.x + (point.y - a.y) * (b.x - a.x) / (b.y - a.y))
                        inside = !inside;
                }
            }

            return inside ? 0.0 : best;
        }

        static double SegmentDistance(MapPoint p, MapPoint a, MapPoint b)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared > 0.0 ? ((p.x - a.x) * dx + (p.y - a.y) * dy) / lengthSquared : 0.0;
            t = Math.Max(0.0, Math.Min(1.0, t));
            double ex = a.x + t * dx - p.x;
            double ey = a.y + t * dy - p.y;
            return Math.Sqrt(ex * ex + ey * ey);
        }
    }
}
