using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace GeoDataConverter
{
    /// <summary>
    /// Builds a KML 2.2 document (Result, written by XmlSerializer) in WGS 84 longitude and
    /// latitude: one folder per layer, one placemark per point, line or area. A placemark goes
    /// into the folder passed as owner (what BuildLayer returned), else into the document, and
    /// refers to the style registered for that folder's layer.
    /// </summary>
    public class KmlBuilder : GeoDataBuilder
    {
        private Kml result = new Kml();
        private Dictionary<string, string> layerStyles = new Dictionary<string, string>();

        public KmlBuilder()
        {
            wantedCoordinateKind = Geometry.CoordinateKindEnum.Geographic84;
        }

        public Kml Result
        {
            get { return result; }
        }

        /// <summary>
        /// Registers the style of a layer under the name BuildLayer will get. Layers giving the
        /// same style identifier share the style registered first. The icon is drawn for points
        /// (none when iconHref is empty), the line colour and width for lines and area outlines,
        /// the fill colour for areas when fill is set.
        /// </summary>
        public void AddLayerStyle(string layerName, string styleId, string iconHref,
                                  Color lineColor, int lineWidth, Color fillColor, bool fill)
        {
            layerStyles[layerName] = styleId;
            foreach (KmlStyle registered in result.Document.Styles)
            {
                if (registered.Id == styleId)
                {
                    return;
                }
            }

            KmlStyle style = new KmlStyle();
            style.Id = styleId;
            if (!String.IsNullOrEmpty(iconHref))
            {
                style.IconStyle = new KmlIconStyle();
                style.IconStyle.Icon = new KmlIcon();
                style.IconStyle.Icon.Href = iconHref;
            }
            style.LineStyle = new KmlLineStyle();
            style.LineStyle.Color = FormatColor(lineColor);
            style.LineStyle.Width = lineWidth;
            style.PolyStyle = new KmlPolyStyle();
            style.PolyStyle.Color = FormatColor(fillColor);
            style.PolyStyle.Fill = fill ? 1 : 0;
            result.Document.Styles.Add(style);
        }

        #region Override GeoDataBuilder Methods
        public override object BuildMap(string name, int size, bool hasLayers)
        {
            result.Document.Name = name;
            return result;
        }

        public override object BuildLayer(object owner, int index, string name, string folder, int size)
        {
            KmlFolder layerFolder = new KmlFolder();
            layerFolder.Name = name;
            result.Document.Folders.Add(layerFolder);
            return layerFolder;
        }

        public override object BuildPoint(object owner, int index, Feature point)
        {
            KmlPlacemark placemark = AddPlacemark(owner, point);
            placemark.Point = new KmlCoordinates();
            placemark.Point.Coordinates = FormatCoordinates(point.Geometry);
            return placemark;
        }

        public override object BuildLine(object owner, int index, Feature line)
        {
            KmlPlacemark placemark = AddPlacemark(owner, line);
            placemark.LineString = new KmlCoordinates();
            placemark.LineString.Coordinates = FormatCoordinates(line.Geometry);
            return placemark;
        }

        public override object BuildArea(object owner, int index, Feature area)
        {
            KmlPlacemark placemark = AddPlacemark(owner, area);
            placemark.Polygon = new KmlPolygon();
            placemark.Polygon.OuterBoundary = new KmlBoundary();
            placemark.Polygon.OuterBoundary.LinearRing = new KmlCoordinates();
            placemark.Polygon.OuterBoundary.LinearRing.Coordinates = FormatCoordinates(area.Geometry);
            return placemark;
        }
        #endregion

        #region Private Methods
        private KmlPlacemark AddPlacemark(object owner, Feature feature)
        {
            KmlPlacemark placemark = new KmlPlacemark();
            KmlFolder folder = owner as KmlFolder;
            string styleId;

            placemark.Name = feature.Name;
            if (feature.KnownAttributes != null)
            {
                placemark.Description = feature.KnownAttributes.DESCRIPTION;
            }
            if (folder != null && folder.Name != null && layerStyles.TryGetValue(folder.Name, out styleId))
            {
                placemark.StyleUrl = "#" + styleId;
            }
            if (feature.CustomAttributes != null)
            {
                placemark.ExtendedData = new List<KmlData>();
                foreach (CustomAttribute field in feature.CustomAttributes)
                {
                    KmlData data = new KmlData();
                    data.Name = field.Name;
                    data.Value = field.HasValue ? Convert.ToString(field.Value, CultureInfo.InvariantCulture) : "";
                    placemark.ExtendedData.Add(data);
                }
            }

            if (folder != null)
            {
                folder.Placemarks.Add(placemark);
            }
            else
            {
                result.Document.Placemarks.Add(placemark);
            }
            return placemark;
        }

        /// <summary>
        /// Longitude,latitude[,height] per vertex, vertices separated by spaces.
        /// </summary>
        private static string FormatCoordinates(Geometry geometry)
        {
            StringBuilder buffer = new StringBuilder();

            for (int i = 0; i < geometry.Length; i++)
            {
                Geometry vertex = geometry[i];
                if (i > 0)
                {
                    buffer.Append(' ');
                }
                buffer.Append(vertex.X.ToString(CultureInfo.InvariantCulture));
                buffer.Append(',');
                buffer.Append(vertex.Y.ToString(CultureInfo.InvariantCulture));
                if (vertex.Dimension == 3)
                {
                    buffer.Append(',');
                    buffer.Append(vertex.Z.ToString(CultureInfo.InvariantCulture));
                }
            }

            return buffer.ToString();
        }

        /// <summary>
        /// KML writes colours as aabbggrr.
        /// </summary>
        private static string FormatColor(Color color)
        {
            return String.Format("{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.B, color.G, color.R);
        }
        #endregion
    }
}
