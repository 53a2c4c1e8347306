/*
 * Gives a vector map layer drawing styles that persist and can be edited in a PropertyGrid. Each
 * style choice is kept as a small integer index into shared static tables of colours, dash styles,
 * line thicknesses, hatch patterns and symbol images, and the overridden Get and Draw methods read
 * those tables. Each style property setter stores its index and calls OnSettingsChanged, which
 * writes all six values to a ".drw" text file beside the layer's data file; LoadSettings reads
 * that file back with range checks. Nested UITypeEditor and TypeConverter classes paint previews,
 * offer drop-downs and convert scale text, and the ICustomTypeDescriptor members hide properties
 * that do not fit the layer's geometry. Attribute definitions are read lazily from the layer
 * storage, edited in a modal form, and written back. The symbols image list must be assigned
 * before drawing or loading, and the attribute editor fills the shared list of predefined names
 * before its dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.ComponentModel;

namespace MMO
{
    /// <summary>
    /// Adds style state, the .drw settings file and PropertyGrid support on top of
    /// MapData.VectorLayer, which supplies the storage, the file path, minScale, selectionColor and
    /// the base drawing. Implementing ICustomTypeDescriptor lets GetProperties below choose which
    /// properties the grid shows for this layer.
    /// </summary>
    public abstract class VectorLayer : MapData.VectorLayer, ICustomTypeDescriptor
    {
        /// <summary>
        /// Shared by all layers and by the symbol editor; symbolIndex and LayerSymbolType values
        /// index into its Images. It must be assigned before any point is drawn or LoadSettings
        /// runs, because both read it.
        /// </summary>
        public static ImageList symbols;

        /// <summary>
        /// Indexed by colorIndex, so position N here is the colour for LayerColorType value N; the
        /// enum lists fifteen names in the same order as these fifteen entries.
        /// </summary>
        protected static Color[] colors = new Color[] {
            Color.FromArgb(0, 0, 0),
            Color.FromArgb(192, 192, 192),
            Color.FromArgb(128, 128, 128),
            Color.FromArgb(0, 0, 255),
            Color.FromArgb(0, 128, 0),
            Color.FromArgb(0, 0, 128),
            Color.FromArgb(255, 0, 0),
            Color.FromArgb(255, 255, 0),
            Color.FromArgb(0, 128, 128),
            Color.FromArgb(0, 255, 255),
            Color.FromArgb(128, 0, 128),
            Color.FromArgb(128, 128, 0),
            Color.FromArgb(0, 255, 0),
            Color.FromArgb(128, 0, 0),
            Color.FromArgb(255, 0, 255)
        };
        /// <summary>
        /// Indexed by lineStyleIndex: 0 is solid and 1 is dashed. The styleDashIndex table maps
        /// each LayerStyleType onto one of these two entries.
        /// </summary>
        protected static DashStyle[] lineStyles = new DashStyle[] {
            DashStyle.Solid,
            DashStyle.Dash
        };
        /// <summary>
        /// Parallel to styleDashIndex and indexed by LayerStyleType: Thin is 1 px, Medium 2 px,
        /// Thick 3 px and Dash 1 px. The pair of tables is how one enum value sets both
        /// lineThickness and lineStyleIndex.
        /// </summary>
        protected static int[] styleThickness = new int[] {
            1, 2, 3, 1
        };
        /// <summary>
        /// Dash index per LayerStyleType: only Dash (value 3) points at DashStyle.Dash; the other
        /// three point at Solid.
        /// </summary>
        protected static int[] styleDashIndex = new int[] {
            0, 0, 0, 1
        };
        /// <summary>
        /// Indexed by fillPatternIndex in LayerFillType order. Entry 0 (Solid) and the last entry
        /// (Transparent) are not drawn as hatches by LayerFillEditor, and GetFillStyle reports
        /// SOLID only for index 0.
        /// </summary>
        protected static HatchStyle[] fillPatterns = new HatchStyle[] {
            HatchStyle.Percent90,
            HatchStyle.Horizontal,
            HatchStyle.Vertical,
            HatchStyle.Cross,
            HatchStyle.BackwardDiagonal,
            HatchStyle.ForwardDiagonal,
            HatchStyle.DiagonalCross,
            HatchStyle.Percent05
        };

        /// <summary>
        /// Index into symbols.Images, kept in range 0 to Images.Count-1 when loaded from file.
        /// </summary>
        private int symbolIndex;
        /// <summary>
        /// Index into colors.
        /// </summary>
        private int colorIndex;
        /// <summary>
        /// Pen width in pixels rather than an index; LoadSettings accepts only 1 to 3.
        /// </summary>
        private int lineThickness;
        /// <summary>
        /// Index into lineStyles, set together with lineThickness by the LayerStyle setter.
        /// </summary>
        private int lineStyleIndex;
        /// <summary>
        /// Index into fillPatterns, equal to the LayerFillType value.
        /// </summary>
        private int fillPatternIndex;
        /// <summary>
        /// Filled only on first read of LayerAttributes, from whatever storage GetStorage returns
        /// at that moment.
        /// </summary>
        private MapLayerAttributeCollection attributeCollection = new MapLayerAttributeCollection();

        /// <summary>
        /// Same defaults that LoadSettings restores before it parses; minScale is not set here and
        /// keeps whatever the base class gives it.
        /// </summary>
        public VectorLayer()
        {
            symbolIndex = 0;
            colorIndex = 0;
            lineStyleIndex = 0;
            lineThickness = 1;
            fillPatternIndex = 0;
        }

        public override Color GetColor()
        {
            return colors[colorIndex];
        }
        public override DashStyle GetLineStyle()
        {
            return lineStyles[lineStyleIndex];
        }
        public override int GetLineThickness()
        {
            return lineThickness;
        }
        /// <summary>
        /// Only index 0 (Solid) gives SOLID; every other index, hatched patterns included, gives
        /// TRANSPARENT, and the hatch itself comes from GetFillPattern.
        /// </summary>
        public override FillStyle GetFillStyle()
        {
            if (fillPatternIndex == 0)
            {
                return MapData.VectorLayer.FillStyle.SOLID;
            }
            return MapData.VectorLayer.FillStyle.TRANSPARENT;
        }
        /// <summary>
        /// Returns a hatch even for index 0 and the last index, so callers decide from GetFillStyle
        /// whether to use it.
        /// </summary>
        public override HatchStyle GetFillPattern()
        {
            return fillPatterns[fillPatternIndex];
        }
        /// <summary>
        /// Writes the six style values as text; returns false instead of throwing on any exception,
        /// such as an unwritable folder or a missing file path.
        /// </summary>
        public bool SaveSettings()
        {
            try
            {
                // Keeps the folder and base name of the layer file and swaps the extension; for
                // example "C:\maps\roads.shp" becomes "C:\maps\roads.drw".
                string fileName = Path.Combine(Path.GetDirectoryName(GetFilePath()), Path.GetFileNameWithoutExtension(GetFilePath())) + ".drw";
                // One value per line, in the order LoadSettings reads them back: symbol, colour,
                // thickness, line style, fill, minimum scale. Changing this order would make
                // existing .drw files load into the wrong fields.
                string content = string.Format("{0}\n{1}\n{2}\n{3}\n{4}\n{5}", symbolIndex, colorIndex, lineThickness, lineStyleIndex, fillPatternIndex, minScale);
                File.WriteAllText(fileName, content);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Resets every style value to its default first, so a missing or unreadable file leaves a
        /// usable layer and returns false. If parsing fails partway, the fields parsed before the
        /// failure keep their new values and the rest keep their defaults.
        /// </summary>
        public bool LoadSettings()
        {
            symbolIndex = 0;
            colorIndex = 0;
            lineThickness = 1;
            lineStyleIndex = 0;
            fillPatternIndex = 0;
            // 10,000,000 is also the upper bound and the fallback used when the stored scale is
            // out of range below.
            minScale = 10000000;            
            try
            {
                string fileName = Path.Combine(Path.GetDirectoryName(GetFilePath()), Path.GetFileNameWithoutExtension(GetFilePath())) + ".drw";
                // Needs at least six lines; a shorter file throws IndexOutOfRangeException when a
                // missing line is read, and the catch returns false.
                string[] parameters = File.ReadAllLines(fileName);
                symbolIndex = int.Parse(parameters[0]);
                // Reads symbols.Images, so the shared image list must already be set; a stored
                // value of 99 with fewer images falls back to 0.
                if (symbolIndex < 0 || symbolIndex >= symbols.Images.Count)
                {
                    symbolIndex = 0;
                }
                colorIndex = int.Parse(parameters[1]);
                if (colorIndex < 0 || colorIndex >= colors.Length)
                {
                    colorIndex = 0;
                }
                lineThickness = int.Parse(parameters[2]);
                // Thickness is checked against the literal range used by the style tables, so a
                // stored 4 becomes 1.
                if (lineThickness < 1 || lineThickness > 3)
                {
                    lineThickness = 1;
                }
                lineStyleIndex = int.Parse(parameters[3]);
                if (lineStyleIndex < 0 || lineStyleIndex >= lineStyles.Length)
                {
                    lineStyleIndex = 0;
                }
                fillPatternIndex = int.Parse(parameters[4]);
                if (fillPatternIndex < 0 || fillPatternIndex >= fillPatterns.Length)
                {
                    fillPatternIndex = 0;
                }
                minScale = int.Parse(parameters[5]);
                // Accepts 1 to 10,000,000; for example 0 or 20,000,000 falls back to 10,000,000.
                if (minScale < 1 || minScale > 10000000)
                {
                    minScale = 10000000;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The offset of 7 places the symbol so the point sits in the middle of the 15-pixel square
        /// that the selected variant draws around it.
        /// </summary>
        protected override void DrawPointSymbol(Graphics graph, Point screenPoint)
        {
            symbols.Draw(graph, screenPoint.X - 7, screenPoint.Y - 7, symbolIndex);
        }
        /// <summary>
        /// Draws the selection square first and the symbol over it, so the symbol stays visible
        /// inside the frame.
        /// </summary>
        protected override void DrawPointSymbolAsSelected(Graphics graph, Point screenPoint)
        {
            using (Pen pen = new Pen(selectionColor, 2))
                graph.DrawRectangle(pen, screenPoint.X - 7, screenPoint.Y - 7, 15, 15);
            symbols.Draw(graph, screenPoint.X - 7, screenPoint.Y - 7, symbolIndex);
        }
        /// <summary>
        /// Unlike the map drawing, no offset is applied, so the symbol's top-left corner is at the
        /// given point.
        /// </summary>
        protected override void DrawPointSymbolAsImage(Graphics graph, Point screenPoint)
        {
            symbols.Draw(graph, screenPoint, symbolIndex);
        }

        /// <summary>
        /// Layers whose name equals one of three resource strings get an arrow at the end of each
        /// line; all other layers draw plain lines through the base class.
        /// </summary>
        protected override void DrawLinesAsImage(Graphics graph, Pen pen, Rectangle screenRect)
        {
            // trace arrows for lines only
            if (GetName() == Properties.Resources.Vectors ||
                GetName() == Properties.Resources.GoodVectors || 
                GetName() == Properties.Resources.BadVectors)
            {
                // Sets the cap on the caller's pen itself, so the arrow cap stays on that pen
                // after this call returns.
                pen.CustomEndCap = new AdjustableArrowCap(3, 3);
                base.DrawLinesAsImage(graph, pen, screenRect);
            }
            else
            {
                base.DrawLinesAsImage(graph, pen, screenRect);
            }
        }

        /// <summary>
        /// Builds a style key from the layer's current choices: point layers give the symbol name
        /// such as "Circle1"; line layers give style then colour, such as "Dash-Red"; polygon
        /// layers give fill then colour, such as "Cross-Red"; any other geometry gives the layer
        /// name.
        /// </summary>
        public override string GetWebStyleIdentifier()
        {
            switch (GetStorage().GetGeometryType())
            {
                case MapData.GeometryType.POINT:
                    return LayerSymbol.ToString();
                case MapData.GeometryType.ARC:
                    // The placeholders are swapped, so argument 1 (style) comes before argument 0
                    // (colour).
                    return string.Format("{1}-{0}", LayerColor.ToString(), LayerStyle.ToString());
                case MapData.GeometryType.POLYGON:
                    return string.Format("{1}-{0}", LayerColor.ToString(), LayerFill.ToString());
            }
            return GetName();
        }
        /// <summary>
        /// The icon number is the symbol index plus one, padded to two digits: Diamond1 (0) gives
        /// "01" and Road (56) gives "57".
        /// </summary>
        public override string GetWebIconPath()
        {
            return string.Format("http://symbols.example/kml/symbols/symbol{0:00}.png", (int)LayerSymbol + 1);
        }
        /// <summary>
        /// Every style setter calls this, so each change in the grid rewrites the .drw file before
        /// the base class raises its notification.
        /// </summary>
        protected override void OnSettingsChanged(EventArgs e)
        {
            SaveSettings();
            base.OnSettingsChanged(e);
        }

        /// <summary>
        /// Read-only; GetProperties adds "(2D)" or "(3D)" to its label when the storage dimension
        /// is known.
        /// </summary>
        public string LayerName
        {
            get
            {
                return GetName();
            }
        }

        // Point layers: symbol
        [Editor(typeof(LayerSymbolEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(GlobalizedEnumConverter<LayerSymbolType>))]
        public LayerSymbolType LayerSymbol
        {
            set
            {
                // No range check here; an out-of-range cast is clamped only when painted by
                // LayerSymbolEditor or when the file is loaded again.
                symbolIndex = (int)value;
                OnSettingsChanged(EventArgs.Empty);
            }
            get
            {
                // return the symbol type corresponding to the index
                return (LayerSymbolType)symbolIndex;
            }
        }
        /// <summary>
        /// The value of each member is its image index in symbols, from Diamond1 = 0 to Road = 56.
        /// </summary>
        public enum LayerSymbolType
        {
            Diamond1,
            Square1,
            Circle1,
            Square2,
            Circle2,
            Triangle1,
            Diamond2,
            Square3,
            Square4,
            Triangle2,
            Diamond3,
            Diamond4,
            Square5,
            Circle3,
            Cross1,
            Cross2,
            Cross3,
            Triangle3,
            Halfcircle,
            Flag1,
            Flag2,
            Flag3,
            Board1,
            Board2,
            Board3,
            Cross4,
            Cross5,
            Cross6,
            Pole1,
            Pole2,
            Pole3,
            Pole4,
            Pole5,
            Hydrant1,
            Hydrant2,
            House,
            Lamp1,
            Lamp2,
            Lamp3,
            Lamp4,
            Lamp5,
            Tap,
            Lights1,
            Lights2,
            Bush1,
            Bush2,
            Bush3,
            Print,
            Tree1,
            Tree2,
            Tree3,
            Tree4,
            Manhole1,
            Manhole2,
            Manhole3,
            Pin,
            Road
        }
        /// <summary>
        /// Paints the chosen symbol image into the small preview box next to the value in the grid.
        /// </summary>
        public class LayerSymbolEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override void PaintValue(PaintValueEventArgs e)
            {
                Rectangle rect = e.Bounds;
                // Clamps the value into the image list's range, so a value past the last image
                // paints the last one and a negative value paints the first.
                int index = Math.Max(0, Math.Min((int)e.Value, symbols.Images.Count - 1));
                Image image = symbols.Images[index];
                e.Graphics.DrawImage(image, rect);
            }
        };

        // A/L/P layers: color
        [Editor(typeof(LayerColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(GlobalizedEnumConverter<LayerColorType>))]
        public LayerColorType LayerColor
        {
            set
            {
                // The enum value is stored directly as the colors index.
                colorIndex = (int)value;
                OnSettingsChanged(EventArgs.Empty);
            }
            get
            {
                return (LayerColorType)colorIndex;
            }
        }
        /// <summary>
        /// Order must match the colors array, because the value is used as its index.
        /// </summary>
        public enum LayerColorType
        {
            Black,
            LightGray,
            DarkGray,
            LightBlue,
            DarkGreen,
            DarkBlue,
            Red,
            Yellow,
            Teal,
            Turquoise,
            Violet,
            DarkYellow,
            BrightGreen,
            DarkRed,
            Pink
        }
        /// <summary>
        /// Fills the preview box with the chosen colour.
        /// </summary>
        public class LayerColorEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override void PaintValue(PaintValueEventArgs e)
            {
                Rectangle rect = e.Bounds;
                // Clamped the same way as the symbol preview; for example value 20 paints
                // colors[14].
                int index = Math.Max(0, Math.Min((int)e.Value, colors.Length - 1));
                Color color = colors[index];
                e.Graphics.FillRectangle(new SolidBrush(color), rect);
            }
        }

        // L layers: style
        [Editor(typeof(LayerStyleEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(GlobalizedEnumConverter<LayerStyleType>))]
        public LayerStyleType LayerStyle
        {
            set
            {
                // One choice sets two fields from the parallel tables; for example Dash (3) sets
                // lineStyleIndex 1 and lineThickness 1.
                lineStyleIndex = styleDashIndex[(int)value];
                lineThickness = styleThickness[(int)value];
                OnSettingsChanged(EventArgs.Empty);
            }
            // The style is not stored itself but found again by matching both fields against each
            // enum entry; for example index 0 with thickness 2 gives Medium. A combination that
            // matches no entry, such as dashed at 2 px, reports Thin.
            get
            {
                foreach (LayerStyleType type in Enum.GetValues(typeof(LayerStyleType)))
                {
                    if (styleDashIndex[(int)type] == lineStyleIndex &&
                        styleThickness[(int)type] == lineThickness)
                    {
                        return type;
                    }
                }
                return LayerStyleType.Thin;
            }
        }
        /// <summary>
        /// Values index styleThickness and styleDashIndex, so both tables need one entry per member
        /// in this order.
        /// </summary>
        public enum LayerStyleType
        {
            Thin,
            Medium,
            Thick,
            Dash
        }
        public class LayerStyleEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            /// <summary>
            /// Draws a sample line with the chosen thickness and dash from bottom-left to top-right
            /// of the preview box.
            /// </summary>
            public override void PaintValue(PaintValueEventArgs e)
            {
                Rectangle rect = e.Bounds;
                // Shrinks the box by one pixel on each side so a thick line stays inside the
                // preview border.
                rect.Inflate(-1, -1);
                int index = Math.Max(0, Math.Min((int)e.Value, styleDashIndex.Length - 1));
                Pen pen = new Pen(Color.Teal, styleThickness[index]);
                pen.DashStyle = lineStyles[styleDashIndex[index]];
                e.Graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Top);
            }
        }

        // P layers: fill
        [Editor(typeof(LayerFillEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(GlobalizedEnumConverter<LayerFillType>))]
        public LayerFillType LayerFill
        {
            set
            {
                // The enum value is stored directly as the fillPatterns index.
                fillPatternIndex = (int)value;
                OnSettingsChanged(EventArgs.Empty);
            }
            get
            {
                return (LayerFillType)fillPatternIndex;
            }
        }
        /// <summary>
        /// Order must match fillPatterns; Solid at 0 and Transparent as the last value are the two
        /// cases that GetFillStyle and the fill preview treat specially.
        /// </summary>
        public enum LayerFillType
        {
            Solid,
            Horizontal,
            Vertical,
            Cross,
            DiagonalUpward,
            DiagonalDownward,
            DiagonalCross,
            Transparent
        }
        public class LayerFillEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override void PaintValue(PaintValueEventArgs e)
            {
                Rectangle rect = e.Bounds;
                int index = Math.Max(0, Math.Min((int)e.Value, fillPatterns.Length - 1));
                // Index 0 paints solid teal; the last index (Transparent) falls through both
                // branches and leaves the box unpainted; any other index paints its hatch in teal.
                if(index == 0)
                {
                    e.Graphics.FillRectangle(new SolidBrush(Color.Teal), rect);
                }
                else if (index != fillPatterns.Length - 1)
                {
                    e.Graphics.FillRectangle(new HatchBrush(fillPatterns[index], Color.Teal, Color.Transparent), rect);
                }
            }
        }

        // all: more attributes
        internal class MapLayerAttributeName
        {
            /// <summary>
            /// Shared list used by the name drop-down and by the LayerAttributeName setter.
            /// LayerAttributesEditor.EditValue fills it in a fixed order just before the dialog
            /// opens, and the setter chooses a type by position in this list, so the order carries
            /// meaning.
            /// </summary>
            internal static List<string> predefinedValues = new List<string>();
        }
        /// <summary>
        /// Choices shown in the grid; the LayerAttributeType property maps them onto the four
        /// storage types, using the name and menuItems to tell apart the types that share
        /// CHARACTER.
        /// </summary>
        public enum MapLayerAttributeType
        {
            Text,
            Numeric,
            Image,
            Voice,
            Date,
            Time,
            Boolean,
            Menu
        }
        /// <summary>
        /// One attribute column of the layer, shown as an expandable node in the grid.
        /// </summary>
        [TypeConverter(typeof(LayerAttributeDefinitionConverter))]
        public class MapLayerAttributeDefinition : ICustomTypeDescriptor
        {
            /// <summary>
            /// The type as it is passed to storage.AddAttribute; MapLayerAttributeType is derived
            /// from it together with name and menuItems.
            /// </summary>
            public MapData.AttributeType type;
            public string name;
            /// <summary>
            /// Field width; the preset types set 250 for picture and sound and 8 for time.
            /// </summary>
            public int width;
            public int precision;
            /// <summary>
            /// True until Save adds the attribute to storage; while false, GetProperties makes
            /// every property read-only.
            /// </summary>
            public bool isNew;
            /// <summary>
            /// Non-null marks a Menu attribute, even when the list is empty.
            /// </summary>
            public List<string> menuItems;
            /// <summary>
            /// Static, so subscribers hear changes from every definition, with the changed
            /// definition as sender.
            /// </summary>
            public static event EventHandler Changed;
            protected virtual void OnChanged(EventArgs e)
            {
                if (Changed != null)
                {
                    Changed(this, e);
                }
            }
            /// <summary>
            /// Defines a new, unsaved text attribute with an empty name and width 15.
            /// </summary>
            public MapLayerAttributeDefinition()
            {
                type = MapData.AttributeType.CHARACTER;
                name = "";
                width = 15;
                precision = 0;
                menuItems = null;
                isNew = true;
            }
            /// <summary>
            /// Copies the settings but marks the copy as new so Save will add it; the menuItems
            /// list object is shared with the source, not duplicated.
            /// </summary>
            public MapLayerAttributeDefinition(MapLayerAttributeDefinition right)
            {
                type = right.type;
                name = right.name;
                width = right.width;
                precision = right.precision;
                menuItems = right.menuItems;
                isNew = true;
            }
            /// <summary>
            /// Used when reading existing attributes from storage, so isNew is false and the
            /// definition shows as read-only.
            /// </summary>
            public MapLayerAttributeDefinition(MapData.AttributeType type, string name, int width, int precision, List<string> menuItems)
            {
                this.type = type;
                this.name = name;
                this.width = width;
                this.precision = precision;
                this.menuItems = menuItems;
                isNew = false;
            }
            [TypeConverter(typeof(LayerAttributeNameConverter))]
            public string LayerAttributeName
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                    // Names are cut to ten characters; for example "Description1" becomes
                    // "Descriptio".
                    if (name.Length > 10)
                    {
                        name = name.Substring(0, 10);
                    }
                    // A name picked from the predefined list also fixes the type by its position:
                    // 0 and 1 give 250-character text, 2 gives 8-character text, 3 and 4 give
                    // numeric 15 wide with 3 decimals. On a polygon layer the list is Picture,
                    // Sound, Time, Perimeter, Area, so Perimeter takes case 3 and Area case 4.
                    if(MapLayerAttributeName.predefinedValues.Contains(name))
                    {
                        switch (MapLayerAttributeName.predefinedValues.IndexOf(name))
                        {
                            case 0: // Picture
                                type = MapData.AttributeType.CHARACTER;
                                width = 250;
                                break;
                            case 1: // Sound
                                type = MapData.AttributeType.CHARACTER;
                                width = 250;
                                break;
                            case 2: // Time
                                type = MapData.AttributeType.CHARACTER;
                                width = 8; // note: this is not checked against HH:MM:SS
                                break;
                            case 3: // Length (L)
                                type = MapData.AttributeType.NUMERIC;
                                width = 15;
                                precision = 3;
                                break;
                            case 4: // Perimeter (P)
                                type = MapData.AttributeType.NUMERIC;
                                width = 15;
                                precision = 3;
                                break;
                        }
                    }
                    // Raised after every assignment, even when the name did not change.
                    OnChanged(EventArgs.Empty);
                }
            }
            [TypeConverter(typeof(GlobalizedEnumConverter<MapLayerAttributeType>))]
            public MapLayerAttributeType LayerAttributeType
            {
                // Image, Voice and Time are recognised by their name, so the old name is cleared
                // before switching; otherwise the getter would still report the old type. Leaving
                // Menu drops its item list for the same reason.
                set
                {
                    // clean up before changing type
                    switch (LayerAttributeType)
                    {
                        case MapLayerAttributeType.Image:
                        case MapLayerAttributeType.Voice:
                        case MapLayerAttributeType.Time:
                            name = "";
                            break;
                        case MapLayerAttributeType.Menu:
                            if(value != MapLayerAttributeType.Menu)
                            {
                                menuItems = null;
                            }
                            break;
                    }
                    // Picture, sound and time take fixed names from resources and fixed widths;
                    // Menu starts with a new empty item list.
                    switch (value)
                    {
                        case MapLayerAttributeType.Text:
                            type = MapData.AttributeType.CHARACTER;
                            menuItems = null;
                            break;
                        case MapLayerAttributeType.Menu:
                            type = MapData.AttributeType.CHARACTER;
                            menuItems = new List<string>();
                            break;
                        case MapLayerAttributeType.Numeric:
                            type = MapData.AttributeType.NUMERIC;
                            menuItems = null;
                            break;
                        case MapLayerAttributeType.Image:
                            type = MapData.AttributeType.CHARACTER;
                            width = 250;
                            name = Properties.Resources.Picture;
                            break;
                        case MapLayerAttributeType.Voice:
                            type = MapData.AttributeType.CHARACTER;
                            width = 250;
                            name = Properties.Resources.Sound;
                            break;
                        case MapLayerAttributeType.Time:
                            type = MapData.AttributeType.CHARACTER;
                            width = 8;
                            name = Properties.Resources.Time;
                            break;
                        case MapLayerAttributeType.Date:
                            // Date and Boolean change only the storage type and keep any name and
                            // width already set.
                            type = MapData.AttributeType.DATE;
                            break;
                        case MapLayerAttributeType.Boolean:
                            type = MapData.AttributeType.LOGICAL;
                            break;
                        default:
                            type = (MapData.AttributeType)(-1); // force runtime exception
                            break;
                    }
                    OnChanged(EventArgs.Empty);
                }
                get
                {
                    // Derives the grid type from the stored fields. For CHARACTER the name is
                    // checked first and the menu list after; for example a CHARACTER attribute
                    // named after the Time resource string reports Time even if it has menu items.
                    // Any unrecognised storage type reports Text.
                    switch (type)
                    {
                        case MapData.AttributeType.CHARACTER:
                            if (name == Properties.Resources.Picture)
                            {
                                return MapLayerAttributeType.Image;
                            }
                            else if (name == Properties.Resources.Sound)
                            {
                                return MapLayerAttributeType.Voice;
                            }
                            else if (name == Properties.Resources.Time)
                            {
                                return MapLayerAttributeType.Time;
                            }
                            else if (menuItems != null)
                            {
                                return MapLayerAttributeType.Menu;
                            }
                            else
                            {
                                return MapLayerAttributeType.Text;
                            }
                        case MapData.AttributeType.NUMERIC:
                            return MapLayerAttributeType.Numeric;
                        case MapData.AttributeType.DATE:
                            return MapLayerAttributeType.Date;
                        case MapData.AttributeType.LOGICAL:
                            return MapLayerAttributeType.Boolean;
                        default:
                            return MapLayerAttributeType.Text;
                    }
                }
            }
            /// <summary>
            /// No range check; GetProperties shows it only for Text, Numeric and Menu attributes.
            /// </summary>
            public int LayerAttributeWidth
            {
                set
                {
                    width = value;
                    OnChanged(EventArgs.Empty);
                }
                get
                {
                    return width;
                }
            }
            /// <summary>
            /// Shown only for NUMERIC attributes.
            /// </summary>
            public int LayerAttributePrecision
            {
                set
                {
                    precision = value;
                    OnChanged(EventArgs.Empty);
                }
                get
                {
                    return precision;
                }
            }
            #region "type descriptor"
            /// <summary>
            /// These members forward to TypeDescriptor with noCustomTypeDesc set to true so the
            /// default reflection view is returned, not this class's own overrides again.
            /// </summary>
            public AttributeCollection GetAttributes()
            {
                return TypeDescriptor.GetAttributes(this, true);
            }
            public string GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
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
            /// <summary>
            /// Ignores the attribute filter and always returns the same filtered list.
            /// </summary>
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }
            /// <summary>
            /// Builds the list of visible properties from the attribute's current type, so the
            /// grid's rows change when the type changes.
            /// </summary>
            public PropertyDescriptorCollection GetProperties()
            {
                // Attributes already in storage can be viewed but not edited; only definitions
                // that Save has not yet written stay editable.
                bool readOnly = !isNew;
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, true);
                PropertyDescriptorCollection newProperties = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor pd in properties)
                {
                    bool show = true;
                    // Image, Voice, Time, Date and Boolean have fixed or implied widths, so the
                    // width row is hidden for them.
                    if (pd.Name == "LayerAttributeWidth")
                    {
                        switch (LayerAttributeType)
                        {
                            case MapLayerAttributeType.Text:
                            case MapLayerAttributeType.Numeric:
                            case MapLayerAttributeType.Menu:
                                show = true;
                                break;
                            default:
                                show = false;
                                break;
                        }
                    }
                    // Checks the storage type directly; only NUMERIC attributes use decimals.
                    if (pd.Name == "LayerAttributePrecision" && type != MapData.AttributeType.NUMERIC)
                    {
                        show = false;
                    }
                    if (show)
                    {
                        // Each kept descriptor is wrapped together with the resource string looked
                        // up by property name and the read-only flag.
                        newProperties.Add(new PropertyDescriptorEx(pd, Properties.Resources.ResourceManager.GetString(pd.Name), readOnly));
                    }
                }
                return newProperties;
            }
            public object GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }
            #endregion
        }
        /// <summary>
        /// Shows the localised name of the attribute's type as the collapsed text of its grid row;
        /// for a numeric attribute, the resource looked up by the key "Numeric".
        /// </summary>
        public class LayerAttributeDefinitionConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
            {
                if (destType == typeof(string) && value is MapLayerAttributeDefinition)
                {
                    MapLayerAttributeDefinition att = (MapLayerAttributeDefinition)value;
                    return Properties.Resources.ResourceManager.GetString(att.LayerAttributeType.ToString());
                }
                return base.ConvertTo(context, culture, value, destType);
            }
        }
        /// <summary>
        /// Offers the predefined names as a drop-down; the inherited GetStandardValuesExclusive
        /// returns false, so other names can still be typed.
        /// </summary>
        public class LayerAttributeNameConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(MapLayerAttributeName.predefinedValues);
            }
        }

        /// <summary>
        /// The attribute definitions of one layer, loaded from its storage and written back by
        /// Save.
        /// </summary>
        public class MapLayerAttributeCollection : System.Collections.CollectionBase, ICustomTypeDescriptor
        {
            /// <summary>
            /// The storage last loaded from; LoadUnlessAlreadyDone compares by reference against
            /// it, and Save writes to it.
            /// </summary>
            public MapData.VectorStorage storage;
            public void LoadUnlessAlreadyDone(MapData.VectorStorage storage)
            {
                // Reloads only when a different storage object is passed; asking again for the
                // same storage keeps unsaved edits.
                if (this.storage != storage)
                {
                    // A reload discards all definitions in the list, unsaved new ones included.
                    Clear();
                    
                    MapData.AttributeType type;
                    string name = "";
                    for (int i = 0; i < storage.GetAttributeCount(); i++)
                    {
                        type = storage.GetAttributeType(i);
                        // The name variable is reused and refilled by reference for each
                        // attribute, with 50 given as its maximum length.
                        storage.GetAttributeName(i, ref name, 50);
                        int width = storage.GetAttributeMaxTextLength(i);
                        int precision = storage.GetAttributePrecision(i);
                        List<string> menuItems = null;
                        // Only text attributes can be menus; their items come from a MenuAttribute
                        // keyed by the storage file path and the attribute name, used only when it
                        // exists and loads.
                        if (type == MapData.AttributeType.CHARACTER)
                        {
                            MenuAttribute m = new MenuAttribute(storage.GetFilePath(), name);
                            if (m.Exists() && m.Load())
                            {
                                menuItems = m.Items;
                            }
                        }
                        Add(new MapLayerAttributeDefinition(type, name, width, precision, menuItems));
                    }
                    // Set after the loop, so an exception while reading leaves the old reference
                    // in place and the next call tries to load again.
                    this.storage = storage;
                }
            }
            /// <summary>
            /// Does nothing until LoadUnlessAlreadyDone has set storage. It only adds attributes
            /// and writes menu lists; definitions removed from the list are left as they are in
            /// storage.
            /// </summary>
            public void Save()
            {
                if (this.storage != null)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        MapLayerAttributeDefinition att = this[i];
                        // Adds each new attribute once, passing the numeric value of its type,
                        // then clears the flag so a second Save does not add it again.
                        if (att.isNew)
                        {
                            storage.AddAttribute((int)att.type, att.name, att.width, att.precision);
                            att.isNew = false;
                        }
                        // Menu lists are rewritten on every Save, for existing attributes as well
                        // as new ones.
                        if (att.LayerAttributeType == MapLayerAttributeType.Menu)
                        {
                            MenuAttribute m = new MenuAttribute(storage.GetFilePath(), att.name);
                            m.Items = att.menuItems;
                            m.Save();
                        }
                    }
                }
            }
            /// <summary>
            /// Reports NOT_APPLICABLE before the collection has been loaded, so the attribute
            /// editor then adds no geometry-specific names.
            /// </summary>
            public MapData.GeometryType GetLayerGeometryType()
            {
                if (storage == null)
                {
                    return MapData.GeometryType.NOT_APPLICABLE;
                }
                return storage.GetGeometryType();
            }
            public void Add(MapLayerAttributeDefinition attributeDefinition)
            {
                List.Add(attributeDefinition);
            }
            public void Remove(MapLayerAttributeDefinition attributeDefinition)
            {
                List.Remove(attributeDefinition);
            }
            /// <summary>
            /// Casts on read; the underlying list accepts any object through List.
            /// </summary>
            public MapLayerAttributeDefinition this[int index]
            {
                set { List[index] = value; }
                get { return (MapLayerAttributeDefinition)List[index]; }
            }
            #region "type descriptor"
            public string GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }
            public AttributeCollection GetAttributes()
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
                return this;
            }
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }
            /// <summary>
            /// Gives one grid row per definition, named "#0", "#1" and so on by position, so the
            /// grid lists the attributes as if they were properties of the collection.
            /// </summary>
            public PropertyDescriptorCollection GetProperties()
            {
                PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);
                for (int i = 0; i < List.Count; i++)
                {
                    MapLayerAttributeCollectionPropertyDescriptor pd = new MapLayerAttributeCollectionPropertyDescriptor(this, i);
                    pds.Add(pd);
                }
                return pds;
            }
            #endregion
        }
        /// <summary>
        /// A grid row that stands for one item of the collection, found again by its position on
        /// each call.
        /// </summary>
        public class MapLayerAttributeCollectionPropertyDescriptor : PropertyDescriptor
        {
            private MapLayerAttributeCollection collection;
            private int index = -1;
            /// <summary>
            /// The descriptor name is "#" followed by the index, matching the Name override.
            /// </summary>
            public MapLayerAttributeCollectionPropertyDescriptor(MapLayerAttributeCollection coll, int idx) : base("#" + idx.ToString(), null)
            {
                collection = coll;
                index = idx;
            }
            public override AttributeCollection Attributes
            {
                get { return new AttributeCollection(null); }
            }
            public override bool CanResetValue(object component)
            {
                return true;
            }
            public override Type ComponentType
            {
                // Reports the collection's type as the owner of this row.
                get { return collection.GetType(); }
            }
            /// <summary>
            /// Read from the definition on each call, so a renamed attribute shows its new name the
            /// next time the grid reads it.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    MapLayerAttributeDefinition definition = collection[index];
                    return definition.name;
                }
            }
            public override string Description
            {
                get { return ""; }
            }
            /// <summary>
            /// Returns the live definition object, so edits in its expanded rows change the
            /// collection item directly.
            /// </summary>
            public override object GetValue(object component)
            {
                return collection[index];
            }
            public override bool IsReadOnly
            {
                get { return false; }
            }
            public override string Name
            {
                get { return "#" + index.ToString(); }
            }
            public override Type PropertyType
            {
                get { return collection[index].GetType(); }
            }
            /// <summary>
            /// Empty: resetting a row changes nothing.
            /// </summary>
            public override void ResetValue(object component)
            {
            }
            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }
            /// <summary>
            /// Empty: the row itself is never replaced; changes go through the definition's own
            /// properties.
            /// </summary>
            public override void SetValue(object component, object value)
            {
            }
        }
        /// <summary>
        /// Shows a fixed text from resources as the collapsed value of the attribute collection
        /// row.
        /// </summary>
        public class LayerAttributesConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
            {
                if (destType == typeof(string) && value is MapLayerAttributeCollection)
                {
                    return Properties.Resources.LayerAttributesDescription;
                }
                return base.ConvertTo(context, culture, value, destType);
            }
        }

        [TypeConverter(typeof(LayerAttributesConverter))]
        [Editor(typeof(LayerAttributesEditor), typeof(UITypeEditor))]
        public MapLayerAttributeCollection LayerAttributes
        {
            get
            {
                // Loads from the layer's current storage on the first read and whenever the
                // storage object changes; later reads return the same collection with its unsaved
                // edits.
                attributeCollection.LoadUnlessAlreadyDone(GetStorage());
                return attributeCollection;
            }
        }
        /// <summary>
        /// Opens the attribute form as a modal dialog from the grid row.
        /// </summary>
        public class LayerAttributesEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // Modal only when the row's value really is an attribute collection; otherwise the
                // base style is used.
                MapLayerAttributeCollection atts = context.PropertyDescriptor.GetValue(context.Instance) as MapLayerAttributeCollection;
                if (atts != null)
                {
                    return UITypeEditorEditStyle.Modal;
                }
                return base.GetEditStyle(context);
            }
            /// <summary>
            /// Prepares the shared name list for the current layer geometry, shows the form on the
            /// passed collection, and saves to storage only when the user confirms.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                MapLayerAttributeCollection atts = context.PropertyDescriptor.GetValue(context.Instance) as MapLayerAttributeCollection;
                if (atts == null)
                {
                    base.EditValue(context, provider, value);
                }
                
                LayerAttributesForm editor = new LayerAttributesForm();
                editor.AttributeCollection = (MapLayerAttributeCollection)value;
                // The list is rebuilt each time, because the same static list serves every layer
                // and its content depends on the geometry. The order Picture, Sound, Time comes
                // first because the name setter assigns types by position.
                MapLayerAttributeName.predefinedValues.Clear();
                MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Picture);
                MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Sound);
                MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Time);
                // Line layers add Length at position 3; polygon layers add Perimeter at 3 and Area
                // at 4; point layers add nothing more.
                switch (editor.AttributeCollection.GetLayerGeometryType())
                {
                    case MapData.GeometryType.ARC:
                        MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Length);
                        break;
                    case MapData.GeometryType.POLYGON:
                        MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Perimeter);
                        MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Area);
                        break;
                }

                // Save runs only on OK and writes new attributes and menu lists to the storage.
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    atts = editor.AttributeCollection;
                    atts.Save();
                }
                editor.Dispose();

                // Returns the collection read from the grid row, or on OK the form's collection
                // after saving.
                return atts;
            }
        }

        // all: using predefined scales
        [Editor(typeof(LayerScaleEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(LayerScaleConverter))]
        public int LayerScale
        {
            // Writes the inherited minScale directly and saves settings; the 1 to 10,000,000 range
            // is checked only by LoadSettings.
            set
            {
                minScale = value;
                OnSettingsChanged(EventArgs.Empty);
            }
            get
            {
                return minScale;
            }
        }
        /// <summary>
        /// Shows scales as "1:N" text and turns such text back into a scale from the base class's
        /// scales table.
        /// </summary>
        public class LayerScaleConverter : Int32Converter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            /// <summary>
            /// Declares the values as a fixed set, so the grid does not offer free typing for this
            /// row.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }
            /// <summary>
            /// Strips an optional "1:" prefix, parses the rest, and returns the first entry of
            /// scales, in array order, that is not greater than the number; if no entry is, it
            /// returns the last entry. Text that is not a number makes int.Parse throw
            /// FormatException.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // internal use
                if (value is string)
                {
                    string scale = (string)value;
                    if (scale.StartsWith("1:"))
                    {
                        scale = scale.Remove(0, 2);
                    }
                    // For example "1:25000" and "25000" both parse to 25000 before the scales are
                    // searched.
                    int intScale = int.Parse(scale);
                    for (int i = 0; i < MapData.VectorLayer.scales.Length; i++)
                    {
                        if (intScale >= MapData.VectorLayer.scales[i])
                        {
                            intScale = MapData.VectorLayer.scales[i];
                            return intScale;
                        }
                        else if (i == MapData.VectorLayer.scales.Length - 1)
                        {
                            // Reached only when the last entry is also larger than the input, so
                            // the result is never outside the table.
                            intScale = MapData.VectorLayer.scales[MapData.VectorLayer.scales.Length - 1];
                        }
                    }
                    return intScale;
                }
                return base.ConvertFrom(context, culture, value);
            }
            /// <summary>
            /// An int such as 5000 becomes "1:5000"; other conversions go to Int32Converter.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // internal use
                if (destinationType == typeof(string) && value is int)
                {
                    return string.Format("1:{0}", value);
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        /// <summary>
        /// Edits the scale in a drop-down under the grid row.
        /// </summary>
        public class LayerScaleEditor : UITypeEditor
        {
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Without the Windows Forms editor service, the value is returned unchanged.
                IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (editorService != null)
                {
                    ScaleEditorControl scaleEditor = new ScaleEditorControl();
                    scaleEditor.MapScale = (int)value;
                    // Blocks until the drop-down closes, so MapScale is read back only after the
                    // user has chosen.
                    editorService.DropDownControl(scaleEditor);
                    value = scaleEditor.MapScale;
                }
                return value;
            }
        }

        #region "type descriptor"
        /// <summary>
        /// These members forward to TypeDescriptor with noCustomTypeDesc true, giving the
        /// reflection defaults; only GetProperties applies custom rules.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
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
        /// <summary>
        /// Ignores the attribute filter and always returns the same filtered list.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }
        /// <summary>
        /// Hides style rows that do not apply to the geometry: point layers lose colour, line style
        /// and fill; line layers lose symbol and fill; polygon layers lose symbol and line style.
        /// Other geometries show all rows. For example a 3D line layer shows its name labelled with
        /// " (3D)", colour, style, attributes and scale.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, true);
            PropertyDescriptorCollection newProperties = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in properties)
            {
                bool show = true;
                // Asks the storage for its geometry once per property descriptor, so every row is
                // judged by the same current geometry.
                switch (GetStorage().GetGeometryType())
                {
                    case MapData.GeometryType.POINT:
                        if (pd.Name == "LayerColor" || pd.Name == "LayerStyle" || pd.Name == "LayerFill")
                        {
                            show = false;
                        }
                        break;
                    case MapData.GeometryType.ARC:
                        if (pd.Name == "LayerSymbol" || pd.Name == "LayerFill")
                        {
                            show = false;
                        }
                        break;
                    case MapData.GeometryType.POLYGON:
                        if (pd.Name == "LayerSymbol" || pd.Name == "LayerStyle")
                        {
                            show = false;
                        }
                        break;
                }
                if (show)
                {
                    string displayName = Properties.Resources.ResourceManager.GetString(pd.Name);
                    // The 2D or 3D suffix is added only when the storage reports a known
                    // dimension, and only for the XY and XYZ cases.
                    if (pd.Name == "LayerName" && GetStorage().HasKnownDimension())
                    {
                        switch (GetStorage().GetDimension())
                        {
                            case MapData.Dimension.XY:
                                displayName += " (2D)";
                                break;
                            case MapData.Dimension.XYZ:
                                displayName += " (3D)";
                                break;
                        }
                    }
                    // Each visible row is wrapped with its label taken from resources by property
                    // name, plus any dimension suffix.
                    newProperties.Add(new PropertyDescriptorEx(pd, displayName));
                }
            }
            return newProperties;
        }
        /// <summary>
        /// Returns this layer as the owner of every property, including those filtered by
        /// GetProperties.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
}
