/*
 * Object model that XmlSerializer turns into a KML file. The Kml root holds one Document, whose
 * name, shared styles, per-layer folders and loose placemarks are public fields with their element
 * names set by attributes. KmlBuilder creates a placemark with a styleUrl "#id" pointing at a
 * registered style and sets one of Point, LineString or Polygon on it. Every list field starts as
 * an empty list, so builders add to it without null checks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GeoDataConverter
{
    /// <summary>
    /// The part of a KML 2.2 document that KmlBuilder fills, laid out for XmlSerializer: members
    /// are written in the order the KML schema wants, and null members are left out.
    /// </summary>
    [XmlRoot("kml", Namespace = Kml.Namespace)]
    public class Kml
    {
        /// <summary>
        /// XmlRoot on Kml puts the root element in this namespace.
        /// </summary>
        public const string Namespace = "http://www.opengis.net/kml/2.2";

        [XmlElement("Document")]
        public KmlDocument Document = new KmlDocument();
    }

    public class KmlDocument
    {
        [XmlElement("name")]
        public string Name;
        /// <summary>
        /// These three lists are written as repeated elements directly under Document with no
        /// wrapping element, in declaration order: styles, then folders, then placemarks. An empty
        /// list writes nothing.
        /// </summary>
        [XmlElement("Style")]
        public List<KmlStyle> Styles = new List<KmlStyle>();
        [XmlElement("Folder")]
        public List<KmlFolder> Folders = new List<KmlFolder>();
        [XmlElement("Placemark")]
        public List<KmlPlacemark> Placemarks = new List<KmlPlacemark>();
    }

    public class KmlStyle
    {
        /// <summary>
        /// Written as an attribute so that a placemark's styleUrl "#" plus this id can refer to it.
        /// </summary>
        [XmlAttribute("id")]
        public string Id;
        [XmlElement("IconStyle")]
        public KmlIconStyle IconStyle;
        [XmlElement("LineStyle")]
        public KmlLineStyle LineStyle;
        [XmlElement("PolyStyle")]
        public KmlPolyStyle PolyStyle;
    }

    public class KmlIconStyle
    {
        [XmlElement("Icon")]
        public KmlIcon Icon;
    }

    public class KmlIcon
    {
        [XmlElement("href")]
        public string Href;
    }

    /// <summary>
    /// Colours are KML's aabbggrr hexadecimal text.
    /// </summary>
    public class KmlLineStyle
    {
        [XmlElement("color")]
        public string Color;
        /// <summary>
        /// Being an int, the width is always written, even when it is 0.
        /// </summary>
        [XmlElement("width")]
        public int Width;
    }

    public class KmlPolyStyle
    {
        [XmlElement("color")]
        public string Color;
        /// <summary>
        /// 1 fills the area, 0 draws its outline only.
        /// </summary>
        [XmlElement("fill")]
        public int Fill;
    }

    public class KmlFolder
    {
        [XmlElement("name")]
        public string Name;
        [XmlElement("Placemark")]
        public List<KmlPlacemark> Placemarks = new List<KmlPlacemark>();
    }

    public class KmlPlacemark
    {
        [XmlElement("name")]
        public string Name;
        [XmlElement("description")]
        public string Description;
        [XmlElement("styleUrl")]
        public string StyleUrl;
        /// <summary>
        /// Written as one ExtendedData element holding a Data element per entry, with the name as
        /// an attribute and the text in value. Null leaves ExtendedData out, while an empty list
        /// writes an empty element.
        /// </summary>
        [XmlArray("ExtendedData")]
        [XmlArrayItem("Data")]
        public List<KmlData> ExtendedData;
        /// <summary>
        /// Point and LineString share KmlCoordinates, so each writes a single coordinates child.
        /// </summary>
        [XmlElement("Point")]
        public KmlCoordinates Point;
        [XmlElement("LineString")]
        public KmlCoordinates LineString;
        [XmlElement("Polygon")]
        public KmlPolygon Polygon;
    }

    public class KmlData
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlElement("value")]
        public string Value;
    }

    /// <summary>
    /// A Point, LineString or LinearRing: "x,y[,z]" tuples separated by spaces.
    /// </summary>
    public class KmlCoordinates
    {
        [XmlElement("coordinates")]
        public string Coordinates;
    }

    public class KmlPolygon
    {
        /// <summary>
        /// Only an outer ring is modelled, so areas have no holes.
        /// </summary>
        [XmlElement("outerBoundaryIs")]
        public KmlBoundary OuterBoundary;
    }

    public class KmlBoundary
    {
        [XmlElement("LinearRing")]
        public KmlCoordinates LinearRing;
    }
}
