/*
 * Reads a comma-separated survey export, turns each usable row into a point feature and hands it
 * to a builder that renders it as text-table rows or NMEA sentences. The parser base holds
 * progress and cancel state shared with event subscribers, while the CSV parser loads every line
 * at construction, keeps the first line as Wkt and parses rows from the third line on through
 * ProMarkCsvFields. The builder's WantedCoordinateKind decides whether local X/Y/Z or the WGS 84
 * columns become each point's geometry. Builders only collect rows in memory, so the order is:
 * create the builder, create the parser with it, call Parse, then read Result or call CloseFile.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Threading;

namespace GeoDataConverter
{
    /// <summary>
    /// Derived parsers implement Parse, push feature objects into the builder, set Progress as they
    /// go and poll Cancelled between rows to stop early.
    /// </summary>
    public abstract class GeoDataParser
    {
        /// <summary>
        /// Receives every built feature; the CSV parser also reads its WantedCoordinateKind to
        /// choose which coordinate columns to use.
        /// </summary>
        protected GeoDataBuilder builder;

        /// <summary>
        /// API for Progressbar event
        /// </summary>
        private ProgressDelegate Events = null;
        private float progress = 0f;
        /// <summary>
        /// Minimum rise in Progress between two events; at 0.05 a full run raises about twenty
        /// events besides those at exactly 0 and 1.
        /// </summary>
        private float progressEventInterval = 0.05f; // 5%
        /// <summary>
        /// Value passed with the last raised event, used as the base for the interval test in the
        /// Progress setter.
        /// </summary>
        private float progressLastEvent = 0f;
        /// <summary>
        /// Passed by reference into each handler, so a subscriber can set it to true and the
        /// parser's next Cancelled check ends Parse.
        /// </summary>
        private bool cancelled = false;

        /// <summary>
        /// Handlers get the new progress fraction and may set cancelled to true to ask the parser
        /// to stop.
        /// </summary>
        public delegate void ProgressDelegate(float progress, ref bool cancelled);

        /// <summary>
        /// Add and remove are synchronized on the parser instance, so handlers subscribed from
        /// different threads are combined one at a time.
        /// </summary>
        public event ProgressDelegate OnProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                Events += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                Events -= value;
            }
        }

        public float Progress
        {
            get { return progress; }
            // Raises the event only at exactly 0 or 1, or when the value has risen by at least the
            // interval since the last event. With interval 0.05 and a last event at 0.10, setting
            // 0.13 raises nothing and 0.16 raises an event and moves the base to 0.16. The value
            // is stored even when there are no subscribers.
            set
            {
                if (Events != null)
                {
                    if (value == 0f || value == 1.0f ||
                        value - progressLastEvent >= progressEventInterval)
                    {
                        Events(value, ref cancelled);
                        progressLastEvent = value;
                    }
                }
                progress = value;
            }
        }

        /// <summary>
        /// Not range-checked; zero makes every Progress change raise an event.
        /// </summary>
        public float ProgressEventInterval
        {
            get { return progressEventInterval; }
            set { progressEventInterval = value; }
        }

        /// <summary>
        /// Can also be set directly, for example before Parse, to make Parse return at its first
        /// row check.
        /// </summary>
        public bool Cancelled
        {
            get { return cancelled; }
            set { cancelled = value; }
        }

        public GeoDataParser(GeoDataBuilder builder)
        {
            this.builder = builder;
        }

        /// <summary>
        /// Implementations are expected to report through Progress and honour Cancelled.
        /// </summary>
        public abstract void Parse();
    }

    /// <summary>
    /// Parses the whole file into points in one pass; the file is read in the constructor, so Got
    /// already tells whether Parse has anything to do.
    /// </summary>
    public class ProMarkFieldCsvParser : GeoDataParser
    {
        /// <summary>
        /// True only when the file was read and holds more than two lines, that is at least one
        /// data line after the two leading lines.
        /// </summary>
        private bool got = false;
        /// <summary>
        /// Every line of the file, including the two leading lines that Parse does not treat as
        /// data.
        /// </summary>
        protected List<string> rows;
        /// <summary>
        /// Set by Parse from the first line of the file; null until Parse runs on a file that was
        /// read.
        /// </summary>
        private string wkt;
  
        protected char columnSeparator = ',';
        
        public bool Got { get { return got; } }
        protected char ColumnSeparator {
            get { return columnSeparator; }
            set { columnSeparator = value; }
        }
        public List<string> Rows { get { return rows; } }
        public string Wkt {  get { return wkt; } }
        
        /// <summary>
        /// Reads the file immediately; a missing or unreadable file leaves Got false instead of
        /// throwing.
        /// </summary>
        public ProMarkFieldCsvParser(GeoDataBuilder builder, string importFileName) : base(builder)
        {
            OpenFile(importFileName);
        }

        public override void Parse()
        {
            int index;
            ProMarkCsvFields fields;

            if (!got)
                return;

            wkt = Rows[0];
            index = 0;
            for (int i = 2; i < Rows.Count; i++)
            {
                // Checked before every row, so a handler that sets cancelled stops the loop at the
                // next row.
                if (Cancelled)
                    return;

                fields = new ProMarkCsvFields(Rows[i]);
                // Rows with too few columns or unparsable X, Y or Z are skipped here without
                // reporting progress.
                if (fields.GotFields)
                {
                    // Fraction of lines reached; with 102 lines it starts at 2/102 ≈ 0.02, so no
                    // event fires until it reaches 0.05, and the last row gives 101/102, never
                    // exactly 1.
                    Progress = (float)i / (float)Rows.Count;

                    Feature feature = new Feature();
                    // Must exist before fillFeature, which writes into it.
                    feature.KnownAttributes = new KnownAttributeSet();

                    // A false result drops the row and does not advance index.
                    if (fillFeature(ref feature, fields))
                    {
                        // Owner is null; TextTableBuilder and NmeaBuilder ignore it.
                        builder.BuildPoint(null, index, feature);
                        index++;
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when X, Y or Z (for a builder wanting WGS 84, also latitude, longitude or
        /// altitude) is null, because .Value throws and the catch turns it into a skipped row.
        /// </summary>
        protected bool fillFeature(ref Feature feature, ProMarkCsvFields proMarkFields)
        {
            bool result;

            try
            {
                // Rows reaching here passed GetFields, which only succeeds when X, Y and Z all
                // parsed, so this local geometry cannot throw; only the WGS 84 branch below can
                // fail on a missing value.
                feature.Geometry = new Geometry(proMarkFields.X.Value,
                                                proMarkFields.Y.Value,
                                                proMarkFields.Z.Value,
                                                Geometry.CoordinateKindEnum.Local);
                // A builder wanting WGS 84 (KML, NMEA GGA and GLL) gets the WGS 84 columns.
                if (builder.WantedCoordinateKind == Geometry.CoordinateKindEnum.Geographic84)
                {
                    // Longitude goes into X and latitude into Y, the order Get_Latitude_Longitude
                    // relies on when it reads Y as latitude.
                    feature.Geometry = new Geometry(proMarkFields.Lon84.Value,
                                                    proMarkFields.Lat84.Value,
                                                    proMarkFields.Alt84.Value,
                                                    Geometry.CoordinateKindEnum.Geographic84);
                }
                feature.Name = proMarkFields.Name;
                feature.KnownAttributes.DESCRIPTION = proMarkFields.Description;
                // These nullable values are copied as they are, so a column that was blank or
                // unparsable stays null on the feature.
                feature.KnownAttributes.LATITUDE_WGS84 = proMarkFields.Lat84;
                feature.KnownAttributes.LONGITUDE_WGS84 = proMarkFields.Lon84;
                feature.KnownAttributes.ALTITUDE_WGS84 = proMarkFields.Alt84;
                feature.KnownAttributes.DELTA_X_VECTOR = proMarkFields.DeltaX;
                feature.KnownAttributes.DELTA_Y_VECTOR = proMarkFields.DeltaY;
                feature.KnownAttributes.DELTA_Z_VECTOR = proMarkFields.DeltaZ;
                feature.KnownAttributes.SATELLITES = proMarkFields.Svs;
                feature.KnownAttributes.PDOP = proMarkFields.Pdop;
                // Always holds a value for a parsed row, since GetFields maps unknown status text
                // to NONE.
                feature.KnownAttributes.SOLUTION_STATUS = proMarkFields.Status;
                feature.KnownAttributes.HRMS = proMarkFields.HRMS;
                feature.KnownAttributes.VRMS = proMarkFields.VRMS;
                // Kept as local time; Get_UtcTime converts it with ToUniversalTime when no
                // UTC_TIME is present.
                feature.KnownAttributes.LOCAL_TIME = proMarkFields.DateTime;
                feature.KnownAttributes.SPAN = proMarkFields.Occupation;
                feature.KnownAttributes.ANTENNA_HEIGHT = proMarkFields.AntennaHeight;
                feature.KnownAttributes.OFFSET = proMarkFields.AntennaSlant;

                result = true;
            }
            catch
            {
                // Any exception, including the one from a null .Value, makes the row count as
                // unusable.
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Reads all lines at once; Got needs more than two lines because the first two are not
        /// data.
        /// </summary>
        private bool OpenFile(string importFileName)
        {
            try
            {
                rows = new List<string>(File.ReadAllLines(importFileName));
                got = (rows.Count > 2);
            }
            catch
            {
                got = false;
            }

            return (got);
        }
    }
    /// <summary>
    /// Parses one comma-separated data row into nullable values; only name, description and X, Y, Z
    /// are required, and every other column left blank or unparsable stays null.
    /// </summary>
    public class ProMarkCsvFields
    {
        /// <summary>
        /// Columns 0 to 28; a row may have more, and any columns beyond index 28 are ignored.
        /// </summary>
        private const int NB_FIELDS = 29;

        /// <summary>
        /// False when the row had too few columns, unparsable X, Y or Z, or any exception during
        /// parsing.
        /// </summary>
        private bool gotFields;
        private string name;
        private string description;
        private double? x;
        private double? y;
        private double? z;
        private double? lat84;
        private double? lon84;
        private double? alt84;
        private double? deltaX;
        private double? deltaY;
        private double? deltaZ;
        private int? svs;
        private double? pdop;
        private KnownStatusEnum? status;
        private bool? glonass;
        private double? hrms;
        private double? vrms;
        private DateTime? dateTime;
        private TimeSpan? occupation;
        private double? antennaHeight;
        private double? antennaSlant;
        private double? offsetDistance;
        private double? offsetBearing;
        
        public bool GotFields { get { return gotFields; } }
        public string Name { get { return name; } }
        public string Description { get { return description; } }
        public double? X { get { return x; } }
        public double? Y { get { return y; } }
        public double? Z { get { return z; } }
        public double? Lat84 { get { return lat84; } }
        public double? Lon84 { get { return lon84; } }
        public double? Alt84 { get { return alt84; } }
        public double? DeltaX { get { return deltaX; } }
        public double? DeltaY { get { return deltaY; } }
        public double? DeltaZ { get { return deltaZ; } }
        public int? Svs { get { return svs; } }
        public double? Pdop { get { return pdop; } }
        public KnownStatusEnum? Status{ get { return status; } }
        public bool? Glonass { get { return glonass; } set { glonass = value; } }
        public double? HRMS { get { return hrms; } }
        public double? VRMS { get { return vrms; } }
        public DateTime? DateTime { get { return dateTime; } }
        public TimeSpan? Occupation { get { return occupation; } }
        public double? AntennaHeight { get { return antennaHeight; } }
        public double? AntennaSlant { get { return antennaSlant; } }
        public double? OffsetDistance { get { return offsetDistance; } }
        public double? OffsetBearing { get { return offsetBearing; } }

        public ProMarkCsvFields(string row)
        {
            gotFields = GetFields(row);
        }

        /// <summary>
        /// Returns false for fewer than 29 columns, for X, Y or Z that does not parse, or for any
        /// exception, and true otherwise. Fields set before a failure keep their values, but the
        /// caller goes by GotFields.
        /// </summary>
        protected bool GetFields(string row)
        {
            string [] fields;
            double tmpDouble, tmpY, tmpZ, tmpDeltaX, tmpDeltaY, tmpDeltaZ;
            int tmpInt;
            double tmpHrms, tmpVrms;
            int year, month, day, hour, minute, second, millisecond;
            double tmpAntennaHeight, tmpAntennaSlant, tmpOffsetDistance, tmpOffsetBearing;
            bool result;

            try
            {
                // Splits on every comma with no quote handling, so column positions are counted by
                // commas alone.
                fields = row.Split(new char[] { ','});

                // Leaves every field null, since nothing has been assigned yet.
                if (fields.Length < NB_FIELDS)
                {
                    return false;
                }

                name = fields[0];
                description = fields[1];
                // NumberStyles.Any with the invariant culture accepts surrounding spaces, a sign
                // and an exponent with '.' as the decimal point, so " 1.5e3 " parses as 1500.
                if (double.TryParse(fields[2],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpDouble) &&
                    double.TryParse(fields[3],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpY) &&
                    double.TryParse(fields[4],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpZ))
                {
                    // Assigned together only after all three parsed, so X, Y and Z are either all
                    // set or all null.
                    x = tmpDouble;
                    y = tmpY;
                    z = tmpZ;
                }
                else
                {
                    // X, Y and Z are the only numeric columns whose failure rejects the row.
                    return false;
                }

                // Optional columns from here on: a failed parse just leaves the nullable field
                // null.
                if (double.TryParse(fields[5], NumberStyles.Any, CultureInfo.InvariantCulture, out tmpDouble))
                {
                    lat84 = tmpDouble;
                }
                if (double.TryParse(fields[6], NumberStyles.Any, CultureInfo.InvariantCulture, out tmpDouble))
                {
                    lon84 = tmpDouble;
                }
                if (double.TryParse(fields[7], NumberStyles.Any, CultureInfo.InvariantCulture, out tmpDouble))
                {
                    alt84 = tmpDouble;
                }
                if (double.TryParse(fields[8],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpDeltaX))
                {
                    deltaX = tmpDeltaX;
                }
                if (double.TryParse(fields[9],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpDeltaY))
                {
                    deltaY = tmpDeltaY;
                }
                if (double.TryParse(fields[10],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpDeltaZ))
                {
                    deltaZ = tmpDeltaZ;
                }

                // NumberStyles.Integer rejects a decimal point, so "7.0" leaves svs null.
                if (int.TryParse(fields[11],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out tmpInt))
                {
                    svs = tmpInt;
                }
                if (double.TryParse(fields[12],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpDouble))
                {
                    pdop = tmpDouble;
                }
                // Exact, case-sensitive match; "fixed", an empty column or any other text becomes
                // NONE. APPROXIMATED is never produced here.
                switch (fields[13])
                {
                    case "DGPS":
                        status = KnownStatusEnum.DGPS;
                        break;
                    case "FLOAT":
                        status = KnownStatusEnum.FLOAT;
                        break;
                    case "FIXED":
                        status = KnownStatusEnum.FIXED;
                        break;
                    default:
                        status = KnownStatusEnum.NONE;
                        break;
                }
                // True only for "Y" or "y"; any other text gives false, so once a row gets this
                // far Glonass is never null.
                this.Glonass = (fields[14].Equals("Y") || fields[14].Equals("y"));
                if(double.TryParse(fields[15],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpHrms))
                {
                    hrms = tmpHrms;
                }
                if (double.TryParse(fields[16],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpVrms))
                {
                    vrms = tmpVrms;
                }

                // All seven parts must parse as integers; the && chain stops at the first that
                // fails and leaves dateTime null.
                if (int.TryParse(fields[17],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out year) &&
                    int.TryParse(fields[18],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out month) &&
                    int.TryParse(fields[19],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out day) &&
                    int.TryParse(fields[20],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out hour) &&
                    int.TryParse(fields[21],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out minute) &&
                    int.TryParse(fields[22],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out second) &&
                    int.TryParse(fields[23],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out millisecond))
                {
                    // Throws for out-of-range parts such as month 13 or second 60; the catch below
                    // then makes the whole row fail even though X, Y and Z parsed. The resulting
                    // Kind is Unspecified.
                    dateTime = new DateTime(year, month, day, hour, minute, second, millisecond);
                }

                if (int.TryParse(fields[24],
                                 NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out tmpInt))
                {
                    // The column is whole seconds, so 125 becomes 00:02:05.
                    occupation = new TimeSpan(0, 0, 0, tmpInt);
                }
                if (double.TryParse(fields[25],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpAntennaHeight))
                {
                    antennaHeight = tmpAntennaHeight;
                }
                if (double.TryParse(fields[26],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpAntennaSlant))
                {
                    antennaSlant = tmpAntennaSlant;
                }
                if (double.TryParse(fields[27],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpOffsetDistance))
                {
                    offsetDistance = tmpOffsetDistance;
                }
                if (double.TryParse(fields[28],
                                    NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out tmpOffsetBearing))
                {
                    offsetBearing= tmpOffsetBearing;
                }

                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }
    }
    /// <summary>
    /// Base for output writers: parsers call the Build methods in order, and a subclass sets
    /// wantedCoordinateKind in its constructor so the parser knows which coordinates to supply.
    /// </summary>
    public abstract class GeoDataBuilder
    {
        /// <summary>
        /// Defaults to local coordinates; NmeaBuilder switches it to WGS 84 for GGA and GLL.
        /// </summary>
        protected Geometry.CoordinateKindEnum wantedCoordinateKind = Geometry.CoordinateKindEnum.Local;

        #region Public Methods
        public Geometry.CoordinateKindEnum WantedCoordinateKind
        {
            get { return wantedCoordinateKind; }
        }
        #endregion

        #region GeoData Builder Methods
        /// <summary>
        /// Every default Build method does nothing and returns null, so a subclass that does not
        /// override one silently drops that kind of feature.
        /// </summary>
        public virtual object BuildMap(string name, int size, bool hasLayers)
        {
            return null;
        }

        public virtual object BuildLayer(object owner, int index, string name, string folder, int size)
        {
            return null;
        }

        public virtual object BuildPoint(object owner, int index, Feature point)
        {
            return null;
        }

        public virtual object BuildLine(object owner, int index, Feature line)
        {
            return null;
        }

        public virtual object BuildArea(object owner, int index, Feature area)
        {
            return null;
        }
        #endregion

    }

    /// <summary>
    /// Collects one text row per point, or one per vertex for lines and areas, in Result, with
    /// optional header row and coordinate columns.
    /// </summary>
    public class TextTableBuilder : GeoDataBuilder
    {
        /// <summary>
        /// When false, the Build methods format values under the invariant culture instead of the
        /// thread's culture.
        /// </summary>
        private bool useCurrentCulture = true;
        /// <summary>
        /// Taken from the current culture once at construction, for example "," under en-US and ";"
        /// under many European cultures.
        /// </summary>
        private string columnSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        private bool showColumnHeaders = false;
        private bool showGeometry = true;
        private string eastingColumnHeader = "X";
        private string northingColumnHeader = "Y";
        private string heightColumnHeader = "Z";

        /// <summary>
        /// Appended to by every Build call and never cleared, so reusing a builder adds to the
        /// earlier rows.
        /// </summary>
        protected List<string> rows = new List<string>();
        /// <summary>
        /// Built by BuildMap and extended by the first BuildLayer call; dots join the parts.
        /// </summary>
        private StringBuilder tableName = new StringBuilder();

        #region Public Methods
        public bool UseCurrentCulture
        {
            get { return useCurrentCulture; }
            set { useCurrentCulture = value; }
        }

        public string ColumnSeparator
        {
            get { return columnSeparator; }
            set { columnSeparator = value; }
        }

        public bool ShowColumnHeaders
        {
            get { return showColumnHeaders; }
            set { showColumnHeaders = value; }
        }

        public bool ShowGeometry
        {
            get { return showGeometry; }
            set { showGeometry = value; }
        }

        public string EastingColumnHeader
        {
            get { return eastingColumnHeader; }
            set { eastingColumnHeader = value; }
        }

        public string NorthingColumnHeader
        {
            get { return northingColumnHeader; }
            set { northingColumnHeader = value; }
        }

        public string HeightColumnHeader
        {
            get { return heightColumnHeader; }
            set { heightColumnHeader = value; }
        }

        public List<string> Result { get { return rows; } }
        public string TableName { get { return tableName.ToString(); } }

        /// <summary>
        /// Headers come from the feature passed with index 0. The height header appears only for 3D
        /// geometry, and custom attribute names containing the separator are quoted. An empty name
        /// still adds its separator, so the columns stay aligned with the data rows. With geometry
        /// shown, 2D and attributes "a" and "b", the result is "X,Y,a,b".
        /// </summary>
        protected virtual string FormatColumnHeaders(Feature feature)
        {
            StringBuilder item = new StringBuilder();

            if (ShowGeometry)
            {
                item.Append(eastingColumnHeader);
                item.Append(columnSeparator);
                item.Append(northingColumnHeader);

                if (feature.Geometry.Dimension == 3)
                {
                    item.Append(columnSeparator);
                    item.Append(heightColumnHeader);
                }

                item.Append(columnSeparator);
            }

            if (feature.CustomAttributes != null)
            {
                foreach (CustomAttribute field in feature.CustomAttributes)
                {
                    if (!String.IsNullOrEmpty(field.Name))
                    {
                        if (field.Name.IndexOf(columnSeparator) != -1)
                        {
                            item.Append('\"');
                            item.Append(field.Name);
                            item.Append('\"');
                        }
                        else
                        {
                            item.Append(field.Name);
                        }
                    }

                    item.Append(columnSeparator);
                }
            }

            if (item.Length > 0)
            {
                // Drops the one trailing separator left by the loops above.
                item.Remove(item.Length - 1, 1);
            }

            return item.ToString();
        }

        /// <summary>
        /// Overridden by NmeaBuilder. With no custom attributes FormatAttributes returns an empty
        /// string, so a row still ends in the separator, as in "1.5,2.5,".
        /// </summary>
        protected virtual string FormatRawItem(Feature point)
        {
            if (ShowGeometry)
            {
                return FormatCoordinates(point.Geometry) + columnSeparator + FormatAttributes(point);
            }
            else
            {
                return FormatAttributes(point);
            }
        }
        #endregion

        #region Override GeoDataBuilder Methods
        /// <summary>
        /// Resets the table name but not the collected rows; returns the builder itself as the map
        /// object.
        /// </summary>
        public override object BuildMap(string name, int size, bool hasLayers)
        {
            if (String.IsNullOrEmpty(name))
            {
                tableName = new StringBuilder();
            }
            else
            {
                tableName = new StringBuilder(name);
            }

            return this;
        }

        /// <summary>
        /// Only the first layer changes the name: folder parts split on '/' or '\' come first, then
        /// the layer name, all joined with dots after any map name. Map "Survey", folder "a//b\c"
        /// and name "pts" give "Survey.a.b.c.pts", since empty segments are skipped. Returns the
        /// index as the layer object.
        /// </summary>
        public override object BuildLayer(object owner, int index, string name, string folder, int size)
        {
            if (index == 0)
            {
                if (!String.IsNullOrEmpty(folder))
                {
                    string[] directories = folder.Split(new Char[] { '/', '\\' });
                    foreach (string directory in directories)
                    {
                        if (!String.IsNullOrEmpty(directory))
                        {
                            if (tableName.Length > 0)
                            {
                                tableName.Append('.');
                            }
                            tableName.Append(directory);
                        }
                    }
                }

                if (!String.IsNullOrEmpty(name))
                {
                    if (tableName.Length > 0)
                    {
                        tableName.Append('.');
                    }
                    tableName.Append(name);
                }
            }

            return index;
        }

        /// <summary>
        /// Headers are added only for index 0 and are formatted before the culture switch. The
        /// thread culture is switched to invariant for the data row and restored in finally, even
        /// if formatting throws.
        /// </summary>
        public override object BuildPoint(object owner, int index, Feature point)
        {
            if (index == 0 && ShowColumnHeaders)
            {
                rows.Add(FormatColumnHeaders(point));
            }

            CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
            if (!useCurrentCulture)
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
            try
            {
                rows.Add(FormatRawItem(point));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }
            return point;
        }

        /// <summary>
        /// Writes one row per vertex, each carrying the same attribute text, so a three-vertex line
        /// gives three rows; without geometry the line becomes a single attribute row.
        /// </summary>
        public override object BuildLine(object owner, int index, Feature line)
        {
            if (index == 0 && ShowColumnHeaders)
            {
                rows.Add(FormatColumnHeaders(line));
            }

            CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
            if (!useCurrentCulture)
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
            try
            {
                string attributes = FormatAttributes(line);
                if (ShowGeometry)
                {
                    for (int i = 0; i < line.Geometry.Length; i++)
                    {
                        rows.Add(FormatCoordinates(line.Geometry[i]) + columnSeparator + attributes);
                    }
                }
                else
                {
                    rows.Add(attributes);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = originalCulture;
            }

            return line;
        }

        /// <summary>
        /// Areas are written exactly like lines, one row per vertex.
        /// </summary>
        public override object BuildArea(object owner, int index, Feature area)
        {
            return BuildLine(owner, index, area);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// StringBuilder.Append(double) uses the thread culture, which is why the Build methods
        /// switch to the invariant culture when UseCurrentCulture is false.
        /// </summary>
        private string FormatCoordinates(Geometry position)
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append(position.X);
            buffer.Append(columnSeparator);
            buffer.Append(position.Y);
            if (position.Dimension == 3)
            {
                buffer.Append(columnSeparator);
                buffer.Append(position.Z);
            }

            return buffer.ToString();
        }

        /// <summary>
        /// A string value containing the separator is wrapped in quotes; an attribute without a
        /// value gives an empty column, and the trailing separator is removed as in the header row.
        /// </summary>
        private string FormatAttributes(Feature feature)
        {
            if (feature.CustomAttributes == null)
            {
                return String.Empty;
            }

            StringBuilder item = new StringBuilder();

            foreach (CustomAttribute field in feature.CustomAttributes)
            {
                if (field.Value is String && ((String)field.Value).IndexOf(columnSeparator) != -1)
                {
                    item.Append('\"');
                    item.Append(field.Value);
                    item.Append('\"');
                }
                else if (field.HasValue)
                {
                    item.Append(field.Value);
                }
                item.Append(columnSeparator);
            }

            if (item.Length > 0)
            {
                item.Remove(item.Length - 1, 1);
            }

            return item.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Writes one NMEA sentence per point through the inherited BuildPoint, so the same culture
    /// switch and header handling apply; nothing reaches the disk until CloseFile.
    /// </summary>
    public class NmeaBuilder : TextTableBuilder
    {
        public enum NmeaFormatEnum
        {
            formatGGA,
            formatGLL,
            formatGMP
        }

        private NmeaFormatEnum format;
        bool checksum = true;
        string exportFileName;

        #region Public Methods
        /// <summary>
        /// GGA and GLL need latitude and longitude, so they ask for WGS 84 coordinates, while GMP
        /// asks for local ones; this has to be set before the parser runs Parse.
        /// </summary>
        public NmeaBuilder(NmeaFormatEnum format, bool checksum, string exportFileName)
        {
            this.format = format;
            if (format == NmeaFormatEnum.formatGMP)
            {
                wantedCoordinateKind = Geometry.CoordinateKindEnum.Local;
            }
            else
            {
                wantedCoordinateKind = Geometry.CoordinateKindEnum.Geographic84;
            }
            this.checksum = checksum;
            this.exportFileName = exportFileName;
            // Comma-separated, matching NMEA fields.
            ColumnSeparator = ",";
        }
        public NmeaFormatEnum Format
        {
            get { return format; }
        }
        public bool Checksum
        {
            get { return checksum; }
        }
        public string ExportFileName
        {
            get { return exportFileName; }
        }
        #endregion

        /// <summary>
        /// The checksum is the XOR of every character after the leading '$', appended as "*" plus
        /// two hex digits: for "$AB", 0x41 XOR 0x42 = 0x03, giving "$AB*03". If a sentence method
        /// returns an empty string, Substring(1) throws and the catch turns the point into an empty
        /// row.
        /// </summary>
        protected override string FormatRawItem(Feature point)
        {
            StringBuilder buffer = new StringBuilder();

            try
            {
                switch (format)
                {
                    case NmeaFormatEnum.formatGGA:
                        buffer.Append(Get_GGA(point));
                        break;
                    case NmeaFormatEnum.formatGLL:
                        buffer.Append(Get_GLL(point));
                        break;
                    case NmeaFormatEnum.formatGMP:
                        buffer.Append(Get_GMP(point));
                        break;
                }

                if (Checksum)
                {
                    byte check = GetCheckSum(buffer.ToString().Substring(1));
                    buffer.Append('*');
                    buffer.Append(check.ToString("X2"));
                }

                return buffer.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Writes all collected rows, one per line, replacing any existing file; any I/O error
        /// returns false.
        /// </summary>
        public bool CloseFile()
        {
            try
            {
                File.WriteAllLines(exportFileName, this.Result.ToArray());

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Produces "hhmmss.ss," from whole seconds, so the fraction is always .00: 09:05:07 gives
        /// "090507.00,". Milliseconds are dropped.
        /// </summary>
        public string Get_Time(DateTime time)
        {
            try
            {
                return string.Format("{0}{1}{2},",
                                     time.Hour.ToString("00"),
                                     time.Minute.ToString("00"),
                                     time.Second.ToString("00.00", CultureInfo.InvariantCulture));
            }
            catch
            {
                return ",";
            }
        }

        /// <summary>
        /// Prefers UTC_TIME; otherwise LOCAL_TIME is converted, and an Unspecified kind is treated
        /// as the machine's local time. With neither value the field stays empty.
        /// </summary>
        public string Get_UtcTime(Feature point)
        {
            if (point.KnownAttributes.UTC_TIME.HasValue)
            {
                return Get_Time(point.KnownAttributes.UTC_TIME.Value);
            }
            else if (point.KnownAttributes.LOCAL_TIME.HasValue)
            {
                return Get_Time(point.KnownAttributes.LOCAL_TIME.Value.ToUniversalTime());
            }
            else
            {
                return ",";
            }
        }

        /// <summary>
        /// Writes "ddmm.mmmmmm,N|S,dddmm.mmmmmm,E|W," with Y as latitude and X as longitude. Y =
        /// -12.5 gives 12 degrees and 30 minutes, so "1230.000000,S,". A value of exactly zero
        /// takes S or W, since only positive values get N or E.
        /// </summary>
        public string Get_Latitude_Longitude(Feature point)
        {
            StringBuilder buffer = new StringBuilder();

            // Rounded to the written 0.000001 minute first, so 59.9999999 minutes carry into the
            // degrees instead of giving "60.000000".
            double ylocal = Math.Round(Math.Abs(point.Geometry.Y) * 60000000) / 60000000;
            // The degree part is the truncated whole number, and the fraction is turned into
            // minutes on the next line.
            int integral = (int)Math.Truncate(ylocal);
            double minutes = (ylocal - integral) * 60;
            buffer.Append(integral.ToString("00"));
            buffer.Append(minutes.ToString("00.000000", CultureInfo.InvariantCulture));
            buffer.Append(',');
            buffer.Append((point.Geometry.Y > 0) ? "N," : "S,");

            // Longitude uses three degree digits, so 5.25 becomes "00515.000000".
            double xlocal = Math.Round(Math.Abs(point.Geometry.X) * 60000000) / 60000000;
            integral = (int)Math.Truncate(xlocal);
            minutes = (xlocal - integral) * 60;
            buffer.Append(integral.ToString("000"));
            buffer.Append(minutes.ToString("00.000000", CultureInfo.InvariantCulture));
            buffer.Append(',');
            buffer.Append((point.Geometry.X > 0) ? "E," : "W,");

            return buffer.ToString();
        }

        /// <summary>
        /// Northing (Y) first, then easting (X), each with four decimals.
        /// </summary>
        public string Get_Northern_Eastern(Feature point)
        {
            try
            {
                return string.Format("{0},{1},", point.Geometry.Y.ToString("0.0000", CultureInfo.InvariantCulture),
                                     point.Geometry.X.ToString("0.0000", CultureInfo.InvariantCulture));
            }
            catch
            {
                return ",,";
            }
        }

        /// <summary>
        /// Height is written only for 3D geometry; otherwise the field is left empty.
        /// </summary>
        public string Get_Height(Feature point)
        {
            try
            {
                if (3 == point.Geometry.Dimension)
                    return string.Format("{0},", point.Geometry.Z.ToString("0.0000", CultureInfo.InvariantCulture));
                else
                    return ",";
            }
            catch
            {
                return ",";
            }
        }

        /// <summary>
        /// Maps the status to GGA quality digits; NONE, APPROXIMATED or a missing status give 0.
        /// </summary>
        protected int GetQualityIndicator(Feature point)
        {
            if (point.KnownAttributes.SOLUTION_STATUS.HasValue)
            {
                switch (point.KnownAttributes.SOLUTION_STATUS.Value)
                {
                    // Nmea GGA Protocol Quality Indicator
                    case KnownStatusEnum.DGPS:
                        return 2;
                    case KnownStatusEnum.FIXED:
                        return 4;
                    case KnownStatusEnum.FLOAT:
                        return 5;
                }
            }

            return 0;
        }
        /// <summary>
        /// Returns the letter with its trailing comma, or the empty field "," for a missing status.
        /// </summary>
        protected string GetGmpQualityIndicator(Feature point)
        {
            if (point.KnownAttributes.SOLUTION_STATUS.HasValue)
            {
                switch (point.KnownAttributes.SOLUTION_STATUS.Value)
                {
                    // Gmp Protocol Quality Indicators
                    // Q | MEANING
                    // A | Autonomous
                    // D | DGPS
                    // F | Float
                    // R | Fixed
                    // N | Not Available
                    case KnownStatusEnum.NONE:
                        return "N,";
                    case KnownStatusEnum.APPROXIMATED:
                        return "A,";
                    case KnownStatusEnum.DGPS:
                        return "D,";
                    case KnownStatusEnum.FLOAT:
                        return "F,";
                    case KnownStatusEnum.FIXED:
                        return "R,";
                    default:
                        return ",";
                }
            }

            return ",";
        }

        /// <summary>
        /// Two digits with a trailing comma, so 7 becomes "07,".
        /// </summary>
        public string Get_SVS(Feature point)
        {
            if (point.KnownAttributes.SATELLITES.HasValue)
                return string.Format("{0},", point.KnownAttributes.SATELLITES.Value.ToString("00"));
            else
                return ",";
        }

        /// <summary>
        /// One decimal with a trailing comma, so 1.26 becomes "1.3,"; empty field when HDOP is
        /// missing.
        /// </summary>
        public string Get_HDOP(Feature point)
        {
            if (point.KnownAttributes.HDOP.HasValue)
                return string.Format("{0},", point.KnownAttributes.HDOP.Value.ToString("0.0", CultureInfo.InvariantCulture));
            else
                return ",";
        }

        /// <summary>
        /// Three decimals with a trailing comma, or an empty field.
        /// </summary>
        public string Get_GeoidSeparation(Feature point)
        {
            if (point.KnownAttributes.GEOID_SEPARATION.HasValue)
                return string.Format("{0},", point.KnownAttributes.GEOID_SEPARATION.Value.ToString("0.000", CultureInfo.InvariantCulture));
            else
                return ",";
        }
        /// <summary>
        /// XOR of the low byte of each character; the caller leaves out the leading '$' and the
        /// checksum part.
        /// </summary>
        public static byte GetCheckSum(string source)
        {
            byte check = 0;
            foreach (char c in source)
            {
                check ^= (byte)c;
            }
            return check;
        }

        /// <summary>
        /// Field order: UTC time, latitude, N/S, longitude, E/W, quality digit, satellites, HDOP,
        /// altitude from Z with unit M, geoid separation with unit M, then two empty trailing
        /// fields. Any exception gives an empty string.
        /// </summary>
        protected string Get_GGA(Feature point)
        {
            try
            {
                StringBuilder buffer = new StringBuilder("$GPGGA,");
                buffer.Append(Get_UtcTime(point));
                buffer.Append(Get_Latitude_Longitude(point));
                buffer.Append(GetQualityIndicator(point).ToString("0"));
                buffer.Append(',');
                buffer.Append(Get_SVS(point));
                buffer.Append(Get_HDOP(point));
                buffer.Append(point.Geometry.Z.ToString("0.000000", CultureInfo.InvariantCulture));
                buffer.Append(",M,");
                buffer.Append(Get_GeoidSeparation(point));
                buffer.Append("M,");
                buffer.Append(',');
                buffer.Append(',');

                return buffer.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Latitude and longitude come first, then UTC time, then a fixed status "A" and mode "D"
        /// that do not depend on SOLUTION_STATUS.
        /// </summary>
        protected string Get_GLL(Feature point)
        {
            try
            {
                StringBuilder buffer = new StringBuilder("$GPGLL,");
                buffer.Append(Get_Latitude_Longitude(point));
                buffer.Append(Get_UtcTime(point));
                buffer.Append("A,D,");

                return buffer.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Field order: UTC time, two empty fields, northing, easting, quality letter, satellites,
        /// HDOP, height, geoid separation and two empty trailing fields.
        /// </summary>
        protected string Get_GMP(Feature point)
        {
            try
            {
                StringBuilder buffer = new StringBuilder("$GPGMP,");
                buffer.Append(Get_UtcTime(point));
                buffer.Append(',');
                buffer.Append(',');
                buffer.Append(Get_Northern_Eastern(point));
                buffer.Append(GetGmpQualityIndicator(point));
                buffer.Append(Get_SVS(point));
                buffer.Append(Get_HDOP(point));
                buffer.Append(Get_Height(point));
                buffer.Append(Get_GeoidSeparation(point));
                buffer.Append(',');
                buffer.Append(',');

                return buffer.ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
