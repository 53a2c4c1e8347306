/*
 * Turns map layers into calls on a GeoDataBuilder. Parse builds one map, then one layer per map
 * layer and one point, line or area per feature, reporting Progress over all features of all
 * layers and stopping when Cancelled is set. Each vertex passes through AddVertex, which converts
 * it to WGS 84 degrees when ConvertToLGH is true, and GetAttributes reads the feature's typed
 * field values. A feature whose geometry cannot be read or converted still counts toward progress
 * but is not sent to the builder. ConvertToLGH must be set before Parse.
 */
using System;
using System.Collections.Generic;
using GeoDataConverter;
using GNSS;
using MapData;
using TransfoProxy;

namespace MMO
{
    /// <summary>
    /// Walks the features of map layers and hands them to a GeoData builder: one layer per map
    /// layer, a point, line or area per feature, with the layer's fields as custom attributes.
    /// Coordinates go out in WGS 84 longitude, latitude and height (ConvertToLGH, the default), or
    /// as they are in the map's system.
    /// </summary>
    public class VectorLayerParser : GeoDataParser
    {
        private string name;
        private MCoordSystemEx coordSystem;
        private VectorLayerCollection layers;
        /// <summary>
        /// True by default; when false, coordinates stay in the map's own system.
        /// </summary>
        private bool convertToLGH = true;

        public VectorLayerParser(string name, MCoordSystemEx coordSystem, VectorLayerCollection layers, GeoDataBuilder builder)
            : base(builder)
        {
            this.name = name;
            this.coordSystem = coordSystem;
            this.layers = layers;
        }

        /// <summary>
        /// Wraps the single layer in a new collection so that Parse has one path for both
        /// constructors.
        /// </summary>
        public VectorLayerParser(string name, MCoordSystemEx coordSystem, VectorLayer layer, GeoDataBuilder builder)
            : this(name, coordSystem, new VectorLayerCollection(), builder)
        {
            layers.Add(layer);
        }

        public bool ConvertToLGH
        {
            get { return convertToLGH; }
            set { convertToLGH = value; }
        }

        /// <summary>
        /// Registers the style of a layer's features, from its colour, line, fill and symbol.
        /// </summary>
        public static void SetKmlStyle(VectorLayer layer, KmlBuilder builder)
        {
            // The layer colour is passed for both colour arguments, and the last argument is true
            // only for the SOLID fill style.
            builder.AddLayerStyle(layer.LayerName, layer.GetWebStyleIdentifier(), layer.GetWebIconPath(),
                                  layer.GetColor(), layer.GetLineThickness(), layer.GetColor(),
                                  layer.GetFillStyle() == MapData.VectorLayer.FillStyle.SOLID);
        }

        public override void Parse()
        {
            // Features of all layers are counted first so that Progress runs from 0 to 1 over the
            // whole job; with no features at all the division below is never reached.
            int total = 0;
            foreach (VectorLayer layer in layers)
            {
                total += layer.GetStorage().GetFeatureCount();
            }

            Progress = 0f;
            object map = builder.BuildMap(name, layers.Count, true);
            int done = 0;
            for (int layerIndex = 0; layerIndex < layers.Count; layerIndex++)
            {
                VectorLayer layer = (VectorLayer)layers[layerIndex];
                VectorStorage storage = layer.GetStorage();
                int count = storage.GetFeatureCount();
                object owner = builder.BuildLayer(map, layerIndex, layer.LayerName, null, count);
                // Z is kept only when the storage has a known dimension equal to MAP_2D3D;
                // otherwise vertices are built in 2D and any z read is dropped.
                bool is3D = storage.HasKnownDimension() && storage.GetDimension() == Dimension.MAP_2D3D;
                GeometryType geometryType = storage.GetGeometryType();
                // GetLine is handed this same Line object for every feature of the layer.
                Line line = layer.NewLine();

                for (int index = 0; index < count; index++)
                {
                    // Cancelling returns at once without setting Progress to 1, leaving the
                    // builder with the features built so far.
                    if (Cancelled)
                        return;

                    Feature feature = new Feature();
                    feature.CustomAttributes = GetAttributes(storage, index);
                    List<Geometry> vertices = new List<Geometry>();
                    double x = 0.0, y = 0.0, z = 0.0;
                    bool ok = true;
                    switch (geometryType)
                    {
                        case GeometryType.POINT:
                            // && stops at the first failure: AddVertex is not called when the
                            // point cannot be read, and a false ok drops the feature.
                            ok = storage.GetPoint(index, ref x, ref y, ref z) && AddVertex(vertices, x, y, z, is3D);
                            break;
                        // Every non-point type is read as a line, but only ARC and POLYGON are
                        // built below; other types are read and skipped.
                        default:
                            ok = storage.GetLine(index, line);
                            // One failed vertex read or conversion ends the loop and drops the
                            // whole feature, not just that vertex.
                            for (int i = 0; ok && i < line.GetPointCount(); i++)
                            {
                                ok = line.GetPoint(i, ref x, ref y, ref z) && AddVertex(vertices, x, y, z, is3D);
                            }
                            break;
                    }

                    // A feature that yields no vertices, such as an empty line, is skipped as
                    // well.
                    if (ok && vertices.Count > 0)
                    {
                        switch (geometryType)
                        {
                            case GeometryType.POINT:
                                feature.Geometry = vertices[0];
                                builder.BuildPoint(owner, index, feature);
                                break;
                            case GeometryType.ARC:
                                // Lines and areas both get a Geometry built from the vertex list
                                // as read; no closing vertex is added for an area.
                                feature.Geometry = new Geometry(vertices);
                                builder.BuildLine(owner, index, feature);
                                break;
                            case GeometryType.POLYGON:
                                feature.Geometry = new Geometry(vertices);
                                builder.BuildArea(owner, index, feature);
                                break;
                        }
                    }

                    done++;
                    // Counted after every feature, built or skipped; with 50 features over all
                    // layers each one adds 0.02.
                    Progress = (float)done / total;
                }
            }
            Progress = 1.0f;
        }

        /// <summary>
        /// Adds a vertex, converted to WGS 84 longitude and latitude in degrees and ellipsoidal
        /// height when asked; false when the map's system cannot convert it.
        /// </summary>
        private bool AddVertex(List<Geometry> vertices, double x, double y, double z, bool is3D)
        {
            if (convertToLGH)
            {
                double wgsX = 0.0, wgsY = 0.0, wgsZ = 0.0;
                if (!coordSystem.LocalToWgs(x, y, z, ref wgsX, ref wgsY, ref wgsZ))
                    return false;
                WGS84Position position = new WGS84Position();
                // dG goes to x and dL to y, each multiplied by 180/π, so 0.5 gives about 28.65
                // degrees; the height is taken unchanged.
                position.SetXYZ(wgsX, wgsY, wgsZ);
                x = position.dG * 180.0 / Math.PI;
                y = position.dL * 180.0 / Math.PI;
                z = position.dH;
            }
            // The kind tells the builder which system the numbers are in: Geographic84 after
            // conversion, Local when the map's coordinates are passed through.
            Geometry.CoordinateKindEnum kind = convertToLGH ? Geometry.CoordinateKindEnum.Geographic84 : Geometry.CoordinateKindEnum.Local;
            vertices.Add(is3D ? new Geometry(x, y, z, kind) : new Geometry(x, y, kind));
            return true;
        }

        private static List<CustomAttribute> GetAttributes(VectorStorage storage, int index)
        {
            List<CustomAttribute> result = new List<CustomAttribute>();
            MapData.AttributeCollection attributes = new MapData.AttributeCollection();
            // When the values cannot be read, the feature gets an empty list, not null.
            if (!storage.GetAttributes(index, ref attributes))
                return result;

            for (int i = 0; i < storage.GetAttributeCount(); i++)
            {
                string fieldName = "";
                storage.GetAttributeName(i, ref fieldName, 50);
                object value;
                // The storage's field type chooses the typed getter, so numbers, dates and logical
                // values keep their types; every other type is read as text.
                switch (storage.GetAttributeType(i))
                {
                    case AttributeType.NUMERIC: value = attributes.GetNumber(i); break;
                    case AttributeType.DATE: value = attributes.GetDate(i); break;
                    case AttributeType.LOGICAL: value = attributes.IsTrue(i); break;
                    default: value = attributes.GetText(i); break;
                }
                result.Add(new CustomAttribute(fieldName, value));
            }
            return result;
        }
    }
}
