/*
 * Shows one feature of a vector layer as editable properties, for a property grid that goes
 * through ICustomTypeDescriptor. GetProperties loads the layer's field definitions and the
 * feature's record, then builds one descriptor per field; each descriptor reads and writes that
 * field through the layer's VectorStorage at the feature's index. The field's type picks the
 * converter and editor: drop-down menus, localized yes/no, or a media-file opener. Layers named as
 * vector layers get read-only descriptors with localized GNSS field names and coordinate or
 * distance converters. PointCount and GetCurrentPoint read the feature's geometry, with pointIndex
 * choosing the vertex of a line or polygon.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using MapData;
using GNSS;

namespace MMO
{
    public class VectorFeature : ICustomTypeDescriptor
    {
        /// <summary>
        /// Binds one field of one feature to the grid. The fields are public because
        /// MenuAttributeConverter reads attributes and indexField back from the descriptor it is
        /// handed.
        /// </summary>
        public class AttributeCollectionPropertyDescriptor : PropertyDescriptor
        {
            public VectorStorage storage = null;
            public VectorLayer.MapLayerAttributeCollection attributes = null;
            public MapData.AttributeCollection values = null;
            public int indexFeature = -1;
            public int indexField = -1;

            public AttributeCollectionPropertyDescriptor(
                VectorStorage storage, int indexFeature,
                VectorLayer.MapLayerAttributeCollection attributes,
                MapData.AttributeCollection values, int indexField)
                : base("#" + indexField.ToString(), null)
            {
                this.storage = storage;
                this.indexFeature = indexFeature;
                this.attributes = attributes;
                this.values = values;
                this.indexField = indexField;
            }

            public override System.ComponentModel.AttributeCollection Attributes
            {
                get
                {
                    // The layer-level kind decides the converter. A menu field with no items gets
                    // no converter and is edited as plain text.
                    if (attributes[indexField].LayerAttributeType == VectorLayer.MapLayerAttributeType.Menu
                        && attributes[indexField].menuItems.Count > 0)
                    {
                        Attribute[] arr = new Attribute[1];
                        arr[0] = new TypeConverterAttribute(typeof(MenuAttributeConverter));
                        return new System.ComponentModel.AttributeCollection(arr);
                    }
                    else if (attributes[indexField].LayerAttributeType == VectorLayer.MapLayerAttributeType.Boolean)
                    {
                        Attribute[] arr = new Attribute[1];
                        arr[0] = new TypeConverterAttribute(typeof(YesNoAttributeConverter));
                        return new System.ComponentModel.AttributeCollection(arr);
                    }
                    // A collection built from null holds no attributes, so other fields get no
                    // converter from here and keep their type's default.
                    return new System.ComponentModel.AttributeCollection(null);
                }
            }

            public override bool CanResetValue(object component)
            {
                return true;
            }

            public override Type ComponentType
            {
                // Reports the field collection's type as the component type, not VectorFeature.
                get { return attributes.GetType(); }
            }

            public override string DisplayName
            {
                get { return attributes[indexField].name; }
            }

            public override string Description
            {
                get { return ""; }
            }

            public override object GetValue(object component)
            {
                // Each stored type is read with its own accessor from the values snapshot taken
                // when the descriptor was built, or refreshed by SetValue. An unknown type reads
                // as "", which matches the string that PropertyType reports for it.
                switch (attributes[indexField].type)
                {
                    case MapData.AttributeType.Text: return values.GetText(indexField);
                    case MapData.AttributeType.Number: return values.GetNumber(indexField);
                    case MapData.AttributeType.Date: return values.GetDate(indexField);
                    case MapData.AttributeType.Boolean: return values.IsTrue(indexField);
                }
                return "";
            }

            public override bool IsReadOnly
            {
                get 
                {
                    // Only Number fields can be locked. Matching is by localized name: Length on
                    // line layers, Perimeter and Area on polygon layers. A field whose stored name
                    // differs from the resource string stays editable.
                    if (attributes[indexField].type == MapData.AttributeType.Number)
                    {
                        if (storage.GetGeometryType() == MapData.GeometryType.TYPE_LINE)
                        {
                            if (attributes[indexField].name == Properties.Resources.Length)
                                return true;
                        }
                        else if (storage.GetGeometryType() == MapData.GeometryType.TYPE_POLYGON)
                        {
                            if (attributes[indexField].name == Properties.Resources.Perimeter)
                                return true;
                            if (attributes[indexField].name == Properties.Resources.Area)
                                return true;
                        }
                    }
                    return false; 
                }
            }

            public override string Name
            {
                get { return "#" + indexField.ToString(); }
            }

            public override Type PropertyType
            {
                get
                {
                    // Must agree with GetValue and SetValue: the grid converts edits to this type,
                    // and SetValue drops any value not of the matching CLR type.
                    switch (attributes[indexField].type)
                    {
                        case MapData.AttributeType.Text: return typeof(string);
                        case MapData.AttributeType.Number: return typeof(double);
                        case MapData.AttributeType.Date: return typeof(DateTime);
                        case MapData.AttributeType.Boolean: return typeof (bool);
                    }
                    return typeof(string);
                }
            }

            public override object GetEditor(Type editorBaseType)
            {
                // Picture and Sound fields get a MediaEditor rooted at the folder of the layer's
                // storage file, so stored file names resolve there rather than next to the map
                // file, as MediaEditor's parameterless constructor would.
                if (attributes[indexField].name == Properties.Resources.Picture
                    || attributes[indexField].name == Properties.Resources.Sound)
                {
                    return new MediaEditor(Path.GetDirectoryName(storage.GetFilePath()));
                }
                return base.GetEditor(editorBaseType);
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            public override void SetValue(object component, object value)
            {
                // The feature's record is read again first, so that fields edited through other
                // descriptors since this one was made keep their values.
                storage.GetAttributes(indexFeature, ref values);
                // A value whose CLR type does not match the field type falls through without
                // writing anything. For example, a string for a Number field leaves the record as
                // it was.
                switch (attributes[indexField].type)
                {
                    case MapData.AttributeType.Text:
                        if (value is string)
                        {
                            values.SetText(indexField, (string)value);
                            // The whole values collection is written back for this feature.
                            storage.SetAttributes(indexFeature, values);
                        }
                        break;
                    case MapData.AttributeType.Number:
                        if (value is double)
                        {
                            values.SetNumber(indexField, (double)value);
                            storage.SetAttributes(indexFeature, values);
                        }
                        break;
                    case MapData.AttributeType.Date:
                        if (value is DateTime)
                        {
                            values.SetDate(indexField, (DateTime)value);
                            storage.SetAttributes(indexFeature, values);
                        }
                        break;
                    case MapData.AttributeType.Boolean:
                        if (value is bool)
                        {
                            values.SetTrue(indexField, (bool)value);
                            storage.SetAttributes(indexFeature, values);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Used for layers named Vectors, GoodVectors or BadVectors. All of its fields are
        /// read-only and the stored English field names are shown under localized labels.
        /// </summary>
        public class VectorsAttributeCollectionPropertyDescriptor : AttributeCollectionPropertyDescriptor
        {
            public VectorsAttributeCollectionPropertyDescriptor(
                VectorStorage storage, int indexFeature,
                VectorLayer.MapLayerAttributeCollection attributes,
                MapData.AttributeCollection values, int indexField)
                : base(storage, indexFeature, attributes, values, indexField)
            {
            }

            public override string DisplayName 
            {
                get 
                {
                    // Unknown names pass through unchanged. Suffix 1 maps to the Base labels and
                    // suffix 2 to the Rover labels, with easting and northing becoming longitude
                    // and latitude when MapLayer.isLatLon is set.
                    switch (base.DisplayName)
                    {
                        case "Length": return Properties.Resources.Length;
                        case "Easting 1": return MapLayer.isLatLon ? Properties.Resources.BaseLongitude : Properties.Resources.BaseEasting;
                        case "Northing 1": return MapLayer.isLatLon ? Properties.Resources.BaseLatitude : Properties.Resources.BaseNorthing;
                        case "Height 1": return Properties.Resources.BaseHeight;
                        case "Easting 2": return MapLayer.isLatLon ? Properties.Resources.RoverLongitude : Properties.Resources.RoverEasting;
                        case "Northing 2": return MapLayer.isLatLon ? Properties.Resources.RoverLatitude : Properties.Resources.RoverNorthing;
                        case "Height 2": return Properties.Resources.RoverHeight;
                        case "Time": return Properties.Resources.Time;
                        case "Span": return Properties.Resources.VectorSpan;
                        case "Epochs": return Properties.Resources.EpochCount;
                        case "SVs": return Properties.Resources.SatelliteCount;
                    }
                    return base.DisplayName; 
                } 
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override TypeConverter Converter
            {
                get
                {
                    // Keys on the stored English name from base.DisplayName, not the localized
                    // label returned above, so the match does not depend on the UI language.
                    switch (base.DisplayName)
                    {
                        case "Length":
                        case "Height 1":
                        case "Height 2": return new DistanceConverter();
                        case "Easting 1":
                        case "Easting 2": return new XConverter();
                        case "Northing 1":
                        case "Northing 2": return new YConverter();
                    }
                    // Other fields fall back to the base converter, which comes from Attributes,
                    // so a menu or boolean field still gets the menu or yes/no converter.
                    return base.Converter;
                }
            }
        }

        /// <summary>
        /// Turns a menu field into a closed drop-down of its menuItems. For descriptors of any
        /// other kind it behaves as a plain StringConverter.
        /// </summary>
        public class MenuAttributeConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                if (context.PropertyDescriptor is AttributeCollectionPropertyDescriptor)
                    return true;

                return base.GetStandardValuesSupported(context);
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Exclusive means the grid offers only the listed items and no free text.
                if (context.PropertyDescriptor is AttributeCollectionPropertyDescriptor)
                    return true;

                return base.GetStandardValuesExclusive(context);
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                if (context.PropertyDescriptor is AttributeCollectionPropertyDescriptor)
                {
                    AttributeCollectionPropertyDescriptor pd = (AttributeCollectionPropertyDescriptor)context.PropertyDescriptor;
                    return new StandardValuesCollection(pd.attributes[pd.indexField].menuItems);
                }
                return base.GetStandardValues(context);
            }
        }

        /// <summary>
        /// Shows booleans as the localized Yes and No strings.
        /// </summary>
        public class YesNoAttributeConverter : BooleanConverter 
        {
            public override object ConvertFrom(ITypeDescriptorContext context,
               System.Globalization.CultureInfo culture, object value)
            {
                if (value is string)
                {
                    // Only an exact match with the Yes resource gives true; any other string gives
                    // false, including "" or a different casing.
                    if ((string)value == Properties.Resources.Yes)
                        return true;
                    else
                        return false;
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context,
               System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    // The value is cast to bool without a check, so this branch expects a boolean
                    // value.
                    if ((bool)value)
                        return Properties.Resources.Yes;
                    else
                        return Properties.Resources.No;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>
        /// The feature is identified by layer and index; index -1 means no feature is selected.
        /// </summary>
        public VectorLayer layer = null;
        public int index = -1;
        /// <summary>
        /// Vertex position inside a line or polygon; point features ignore it.
        /// </summary>
        public int pointIndex = 0;

        public bool IsValid
        {
            get { return layer != null && index >= 0; }
        }

        public int PointCount
        {
            // A point counts as 1. A line or polygon counts its vertices once its geometry has
            // been read into a fresh Line. A failed read, another geometry type or no selection
            // gives 0.
            get
            {
                if (layer != null && index >= 0)
                {
                    switch (layer.GetStorage().GetGeometryType())
                    {
                        case MapData.GeometryType.TYPE_POINT:
                            return 1;
                        case MapData.GeometryType.TYPE_LINE:
                        case MapData.GeometryType.TYPE_POLYGON:
                            Line l = layer.NewLine();
                            if (layer.GetStorage().GetLine(index, l))
                                return l.GetPointCount();
                            break;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Fills x, y and z with the current point and returns whether that worked. For lines and
        /// polygons it returns the result of Line.GetPoint at pointIndex.
        /// </summary>
        public bool GetCurrentPoint(ref double x, ref double y, ref double z)
        {
            if (layer != null && index >= 0)
            {
                switch (layer.GetStorage().GetGeometryType())
                {
                    case MapData.GeometryType.TYPE_POINT:
                        return layer.GetStorage().GetPoint(index, ref x, ref y, ref z);
                    case MapData.GeometryType.TYPE_LINE:
                    case MapData.GeometryType.TYPE_POLYGON:
                        Line l = layer.NewLine();
                        if (layer.GetStorage().GetLine(index, l))
                            return l.GetPoint(pointIndex, ref x, ref y, ref z);
                        break;
                }
            }
            return false;
        }

        #region ICustomTypeDescriptor Members

        public string GetClassName()
        {
            // These members pass true for noCustomTypeDesc, so TypeDescriptor uses reflection on
            // this class instead of calling back into this ICustomTypeDescriptor implementation.
            return TypeDescriptor.GetClassName(this, true);
        }

        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor reads and writes storage itself, so the owner handed to it is only
            // this feature.
            return this;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored and every field is returned.
            return GetProperties();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // With no layer the grid receives an empty collection.
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
            if (layer != null)
            {
                VectorStorage storage = layer.GetStorage();
                VectorLayer.MapLayerAttributeCollection attributes = new VectorLayer.MapLayerAttributeCollection();
                attributes.LoadUnlessAlreadyDone(storage);
                // One values object is shared by all descriptors built in this call. SetValue
                // refreshes it through ref before each write, so the fields see each other's
                // changes.
                MapData.AttributeCollection values = new MapData.AttributeCollection();
                storage.GetAttributes(index, ref values);
                for (int i = 0; i < attributes.Count; i++)
                {
                    AttributeCollectionPropertyDescriptor pd = CreatePropertyDescriptor(storage, index, attributes, values, i);
                    pdc.Add(pd);
                }
            }
            return pdc;
        }

        private AttributeCollectionPropertyDescriptor CreatePropertyDescriptor(VectorStorage storage, int indexFeature, VectorLayer.MapLayerAttributeCollection attributes, MapData.AttributeCollection values, int indexField)
        {
            // The layer name is compared with the localized resource strings, so renaming a layer
            // changes which descriptor its fields get.
            if (layer.LayerName == Properties.Resources.Vectors
                || layer.LayerName == Properties.Resources.GoodVectors
                || layer.LayerName == Properties.Resources.BadVectors)
                return new VectorsAttributeCollectionPropertyDescriptor(storage, indexFeature, attributes, values, indexField);
            else
                return new AttributeCollectionPropertyDescriptor(storage, indexFeature, attributes, values, indexField);
        }

        #endregion
    }
}
