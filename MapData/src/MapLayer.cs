using System;
using System.Drawing;

namespace MapData
{
    /// <summary>
    /// Base of every map layer. The screen transform is shared by all layers: it is set once per
    /// paint by SetTransformParam and then used by every layer and by the view. North is up, and
    /// the same scale holds in x and y.
    /// No public properties here: the program's property grid lists every public property of a
    /// layer object.
    /// </summary>
    public abstract class MapLayer
    {
        /// <summary>
        /// The map's coordinates are longitude and latitude in degrees.
        /// </summary>
        public static bool isLatLon;
        /// <summary>
        /// Metres in one map unit, for projected maps.
        /// </summary>
        public static double unitsToMeters = 1.0;
        /// <summary>
        /// The map extent shown by the last SetTransformParam.
        /// </summary>
        public static MapRectangle DisplayArea;

        public static event EventHandler SettingsChanged;

        /// <summary>
        /// Metres in one degree along a meridian or the equator, on a sphere of the WGS 84 semi-major
        /// axis.
        /// </summary>
        internal const double METERS_PER_DEGREE = 6378137.0 * Math.PI / 180.0;
        /// <summary>
        /// Two points closer than this in both directions are the same point.
        /// </summary>
        const double COINCIDENCE_TOLERANCE = 0.01;  // metres

        internal static double pixelsPerUnit = 1.0;
        static double xCenter;
        static double yCenter;
        static double xScreenCenter;
        static double yScreenCenter;

        public bool isVisible = true;
        protected Color selectionColor = Color.Cyan;

        /// <summary>
        /// Sets the transform for a view: scale is screen metres per ground metre (2e-3 is 1:500),
        /// and the centre point of the layer coordinates is drawn at the centre of rectClient.
        /// </summary>
        public static void SetTransformParam(Graphics graph, Rectangle rectClient, double scale, double xCenter, double yCenter)
        {
            // Metres per screen pixel from the device resolution (0.0254 m per inch), the same
            // as the view's scale bar.
            double pixelSize = 0.0254 / graph.DpiX;
            pixelsPerUnit = scale * MetersPerUnit() / pixelSize;
            MapLayer.xCenter = xCenter;
            MapLayer.yCenter = yCenter;
            xScreenCenter = rectClient.Left + rectClient.Width / 2.0;
            yScreenCenter = rectClient.Top + rectClient.Height / 2.0;

            DisplayArea.XMin = xCenter - rectClient.Width / 2.0 / pixelsPerUnit;
            DisplayArea.XMax = xCenter + rectClient.Width / 2.0 / pixelsPerUnit;
            DisplayArea.YMin = yCenter - rectClient.Height / 2.0 / pixelsPerUnit;
            DisplayArea.YMax = yCenter + rectClient.Height / 2.0 / pixelsPerUnit;
        }

        public static void ScreenToLayer(Point screenPoint, ref MapPoint layerPoint)
        {
            layerPoint.x = xCenter + (screenPoint.X - xScreenCenter) / pixelsPerUnit;
            layerPoint.y = yCenter - (screenPoint.Y - yScreenCenter) / pixelsPerUnit;
        }

        public static void LayerToScreen(MapPoint layerPoint, ref Point screenPoint)
        {
            PointF p = ToScreen(layerPoint.x, layerPoint.y);
            screenPoint.X = (int)Math.Round(p.X);
            screenPoint.Y = (int)Math.Round(p.Y);
        }

        internal static PointF ToScreen(double x, double y)
        {
            return new PointF((float)(xScreenCenter + (x - xCenter) * pixelsPerUnit),
                              (float)(yScreenCenter - (y - yCenter) * pixelsPerUnit));
        }

        /// <summary>
        /// Metres in one map unit: a degree on lat/lon maps, else unitsToMeters.
        /// </summary>
        internal static double MetersPerUnit()
        {
            return isLatLon ? METERS_PER_DEGREE : unitsToMeters;
        }

        /// <summary>
        /// True when two positions in map units are the same point within 1 cm.
        /// </summary>
        public static bool AreCoincidingPoints(double x1, double y1, double x2, double y2)
        {
            double tolerance = COINCIDENCE_TOLERANCE / MetersPerUnit();
            return Math.Abs(x1 - x2) <= tolerance && Math.Abs(y1 - y2) <= tolerance;
        }

        /// <summary>
        /// Moves a position in map units by a horizontal offset in metres along a bearing in
        /// degrees clockwise from north, and adds the vertical offset in metres to the height. On
        /// lat/lon maps the metres are turned into degrees at the position's latitude.
        /// </summary>
        public static void ApplyOffset(ref double x, ref double y, ref double z, double horizontalOffset, double bearing, double verticalOffset)
        {
            double east = horizontalOffset * Math.Sin(bearing * Math.PI / 180.0);
            double north = horizontalOffset * Math.Cos(bearing * Math.PI / 180.0);

            if (isLatLon)
            {
                x += east / (METERS_PER_DEGREE * Math.Cos(y * Math.PI / 180.0));
                y += north / METERS_PER_DEGREE;
            }
            else
            {
                x += east / unitsToMeters;
                y += north / unitsToMeters;
            }
            z += verticalOffset;
        }

        public abstract string GetName();
        public abstract string GetFilePath();
        /// <summary>
        /// The layer's coordinate system as WKT, "" when it has none.
        /// </summary>
        public abstract string GetCoordSystemWkt();
        /// <summary>
        /// Returns false, leaving bounds as they are, when the layer has no extent to report.
        /// </summary>
        public abstract bool GetBounds(ref MapRectangle bounds);
        public abstract void Close();
        /// <summary>
        /// Draws the layer with the transform last set by SetTransformParam.
        /// </summary>
        public abstract void Draw(Graphics graph, Rectangle rectClient, double scale, double xCenter, double yCenter);
        /// <summary>
        /// A small picture of the layer for the layer list.
        /// </summary>
        public abstract Image GetLayerImage();

        protected virtual void OnSettingsChanged(EventArgs e)
        {
            if (SettingsChanged != null)
                SettingsChanged(this, e);
        }
    }
}
