/*
 * Post-processes one base/rover pair of raw GNSS files and returns the results as vectors and
 * events. ProcessBaseline sets up a GppProxy MDGPSProcess in a fixed order: program path, raw file
 * paths, observation info, base coordinates, then start and stop times. It then runs the process,
 * polls until it completes, and turns each solution it returns into a Vector. Each Vector records
 * the rover position and derives the base position from the solution's deltas. Only after at least
 * one vector is produced does it load the rover's companion event file into an EventCollection,
 * which holds real-time positions and offsets keyed by GPS time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GNSS;
using System.Windows.Forms;
using GppProxy;
using System.Collections;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;

namespace MMO
{
    public static class PostProcessing
    {
        public class ProcessOptions
        {
            /// <summary>
            /// Defaults to empty, so callers must set it before ProcessBaseline, which makes this
            /// folder the current directory and resolves both raw files and the event file inside
            /// it.
            /// </summary>
            private string rawDataFolder = "";
            public string RawDataFolder
            {
                get { return rawDataFolder; }
                set { rawDataFolder = value; }
            }
        }
        /// <summary>
        /// A single processed baseline solution at one epoch. It holds both positions, their
        /// standard deviations and quality figures, plus any real-time antenna offset added later
        /// through SetRealTimeOffset.
        /// </summary>
        public class Vector
        {
            private RawDataFile baseFile;
            private RawDataFile roverFile;
            private Position basePosition = Position.UnknownPosition;
            private Position roverPosition = Position.UnknownPosition;
            private double dSdE;
            private double dSdN;
            private double dSdH;
            private double dPDOP;
            private System.DateTime time = System.DateTime.Now;
            private double dSpan;
            private double epochs;
            private double svs;
            private double realTimeHorizontalOffset;
            private double realTimeOffsetBearing;
            private double realTimeVerticalOffset;

            /// <summary>
            /// The base position is not passed in; it is rover minus delta. For example, rover
            /// (100, 200, 300) with delta (10, -5, 2) gives base (90, 205, 298). The real-time
            /// offsets start at zero, so HasOffset is false until SetRealTimeOffset is called.
            /// </summary>
            public Vector(RawDataFile baseFile, RawDataFile roverFile,
                double roverX, double roverY, double roverZ,
                double deltaX, double deltaY, double deltaZ,
                double SdE, double SdN, double SdH, double PDOP, 
                System.DateTime time, double span, int epochs, int svs)
            {
                this.baseFile = baseFile;
                this.roverFile = roverFile;
                this.roverPosition.x = roverX;
                this.roverPosition.y = roverY;
                this.roverPosition.z = roverZ;
                this.basePosition.x = roverX - deltaX;
                this.basePosition.y = roverY - deltaY;
                this.basePosition.z = roverZ - deltaZ;
                this.dSdE = SdE;
                this.dSdN = SdN;
                this.dSdH = SdH;
                this.dPDOP = PDOP;
                this.time = time;
                this.dSpan = span;
                this.epochs = epochs;
                this.svs = svs;
            }
            /// <summary>
            /// Copies every field, including the real-time offsets, so a copy keeps any offset
            /// already applied to the source.
            /// </summary>
            public Vector(Vector vector)
            {
                this.baseFile = vector.baseFile;
                this.roverFile = vector.roverFile;
                this.roverPosition = vector.roverPosition;
                this.basePosition = vector.basePosition;
                this.dSdE = vector.dSdE;
                this.dSdN = vector.dSdN;
                this.dSdH = vector.dSdH;
                this.dPDOP = vector.dPDOP;
                this.time = vector.time;
                this.dSpan = vector.dSpan;
                this.epochs = vector.epochs;
                this.svs = vector.svs;
                this.realTimeHorizontalOffset = vector.realTimeHorizontalOffset;
                this.realTimeOffsetBearing = vector.realTimeOffsetBearing;
                this.realTimeVerticalOffset = vector.realTimeVerticalOffset;
            }
            public RawDataFile BaseFile
            {
                get { return baseFile; }
            }
            public RawDataFile RoverFile
            {
                get { return roverFile; }
            }
            public Position BasePosition
            {
                get { return basePosition; }
            }
            public Position RoverPosition
            {
                get { return roverPosition; }
            }
            /// <summary>
            /// Straight-line distance between the stored rover and derived base positions, computed
            /// by Position.GetDistance.
            /// </summary>
            public double Length
            {
                get { return roverPosition.GetDistance(basePosition); }
            }
            public double SdE
            {
                get { return dSdE; }
            }
            public double SdN
            {
                get { return dSdN; }
            }
            public double SdH
            {
                get { return dSdH; }
            }
            /// <summary>
            /// Combines east and north deviations, so SdE 3 and SdN 4 give an HRMS of 5.
            /// </summary>
            public double HRMS
            {
                get { return Math.Sqrt(dSdE * dSdE + dSdN * dSdN); }
            }
            /// <summary>
            /// Identical to SdH; the vertical figure is not combined with anything.
            /// </summary>
            public double VRMS
            {
                get { return dSdH; }
            }
            public double PDOP
            {
                get { return dPDOP; }
            }
            [System.ComponentModel.Browsable(false)]
            public System.DateTime Time
            {
                get { return time; }
            }
            /// <summary>
            /// Span and Epochs are the only solution values with setters, so they can be changed
            /// after construction while the rest stay fixed.
            /// </summary>
            public double Span
            {
                get { return dSpan; }
                set { dSpan = value; }
            }
            public double Epochs
            {
                get { return epochs; }
                set { epochs = value; }
            }
            public double SVs
            {
                get { return svs; }
            }
            public double RealTimeHorizontalOffset
            {
                get { return realTimeHorizontalOffset; }
            }
            public double RealTimeOffsetBearing
            {
                get { return realTimeOffsetBearing; }
            }
            public double RealTimeVerticalOffset
            {
                get { return realTimeVerticalOffset; }
            }
            /// <summary>
            /// A horizontal offset counts only when strictly positive, while a vertical offset
            /// counts whenever it is non-zero, so a negative vertical value still sets
            /// HasVerticalOffset.
            /// </summary>
            public bool HasHorizontalOffset
            {
                get { return realTimeHorizontalOffset > 0; }
            }
            public bool HasVerticalOffset
            {
                get { return realTimeVerticalOffset != 0; }
            }
            public bool HasOffset
            {
                get { return HasHorizontalOffset || HasVerticalOffset; }
            }
            /// <summary>
            /// Overwrites all three offset values together. Passing zeros clears HasOffset.
            /// </summary>
            public void SetRealTimeOffset(double horizontalOffset, double offsetBearing, double verticalOffset)
            {
                this.realTimeHorizontalOffset = horizontalOffset;
                this.realTimeOffsetBearing = offsetBearing;
                this.realTimeVerticalOffset = verticalOffset;
            }
        }
        /// <summary>
        /// Typed wrapper over CollectionBase that casts items to Vector on read.
        /// </summary>
        public class VectorCollection : CollectionBase
        {
            public void Add(Vector vector)
            {
                List.Add(vector);
            }
            public void AddRange (VectorCollection vectors)
            {
                // Writes through InnerList, so any CollectionBase insert hooks are not invoked for
                // ranged adds, unlike Add.
                InnerList.AddRange(vectors);
            }
            public void Remove(Vector vector)
            {
                List.Remove(vector);
            }
            public Vector this[int index]
            {
                get { return (Vector)List[index]; }
            }
            /// <summary>
            /// Matches on Time alone, not on reference or position. Any stored vector with the same
            /// timestamp counts as contained.
            /// </summary>
            public bool Contains(Vector vector)
            {
                foreach (Vector v in this)
                {
                    if (v.Time == vector.Time)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// A real-time position record read from the rover's event file. It holds local X/Y/Z, an
        /// averaging value and an optional antenna offset given as horizontal distance, bearing and
        /// vertical distance.
        /// </summary>
        public class Event
        {
            private double realTimeX;
            private double realTimeY;
            private double realTimeZ;
            private double averaging;
            private double realTimeHorizontalOffset;
            private double realTimeOffsetBearing;
            private double realTimeVerticalOffset;
            private RawDataFile roverFile;
            private System.DateTime time = System.DateTime.Now;

            /// <summary>
            /// The DateTime default from the field initializer is always replaced here by the time
            /// argument.
            /// </summary>
            public Event(System.DateTime time, double localX, double localY, double localZ, double averaging, 
                double horizontalOffset, double offsetBearing, double verticalOffset, RawDataFile roverFile)
            {
                this.time = time;
                this.realTimeX = localX;
                this.realTimeY = localY;
                this.realTimeZ = localZ;
                this.averaging = averaging;
                this.realTimeHorizontalOffset = horizontalOffset;
                this.realTimeOffsetBearing = offsetBearing;
                this.realTimeVerticalOffset = verticalOffset;
                this.roverFile = roverFile;
            }
            public System.DateTime Time
            {
                get { return time; }
            }
            public double RealTimeX
            {
                get { return realTimeX; }
            }
            public double RealTimeY
            {
                get { return realTimeY; }
            }
            public double RealTimeZ
            {
                get { return realTimeZ; }
            }
            public double Averaging
            {
                get { return averaging; }
                set { averaging = value; }
            }
            public double RealTimeHorizontalOffset
            {
                get { return realTimeHorizontalOffset; }
            }
            public double RealTimeOffsetBearing
            {
                get { return realTimeOffsetBearing; }
            }
            public double RealTimeVerticalOffset
            {
                get { return realTimeVerticalOffset; }
            }
            /// <summary>
            /// Uses the same offset rules as Vector: horizontal must be above zero, vertical only
            /// non-zero.
            /// </summary>
            public bool HasHorizontalOffset
            {
                get { return realTimeHorizontalOffset > 0; }
            }
            public bool HasVerticalOffset
            {
                get { return realTimeVerticalOffset != 0; }
            }
            public bool HasOffset
            {
                get { return HasHorizontalOffset || HasVerticalOffset; }
            }
            public RawDataFile RoverFile
            {
                get { return roverFile; }
            }
        }
        /// <summary>
        /// Typed wrapper over CollectionBase whose Load fills it from a comma-separated file next
        /// to the rover data.
        /// </summary>
        public class EventCollection : CollectionBase
        {
            public void Add(Event Event)
            {
                List.Add(Event);
            }
            public void AddRange(EventCollection Events)
            {
                InnerList.AddRange(Events);
            }
            public void Remove(Event Event)
            {
                List.Remove(Event);
            }
            public Event this[int index]
            {
                get { return (Event)List[index]; }
            }

            /// <summary>
            /// Returns false when the rover format has no event file naming rule or when opening or
            /// reading throws. Events added before an exception stay in the collection. It returns
            /// true even if no line produced an event.
            /// </summary>
            public bool Load(RawDataFile roverFile, string rawDataFolder)
            {
                string path = null;
                // Formats other than ATOM and SIRF leave path null and end the load with false.
                switch (roverFile.SourceFileFormat)
                {
                    case RawDataFile.FileFormatType.ATOM:
                        // For ATOM the first character of the rover file name is replaced with
                        // "a". For example, "x1234.abc" becomes "a1234.abc" in the raw data
                        // folder.
                        path = Path.Combine(rawDataFolder, "a" + 
                            Path.GetFileName(roverFile.FileName).Substring(1));
                        break;
                    case RawDataFile.FileFormatType.SIRF:
                        // For SIRF the rover file's extension is swapped for ".crw". For example,
                        // "rover.bin" becomes "rover.crw".
                        path = Path.Combine(rawDataFolder, 
                            Path.GetFileNameWithoutExtension(roverFile.FileName) + ".crw");
                        break;
                }
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }
                try
                {
                    // Reads line by line until Peek reports no more characters.
                    using (StreamReader reader = new StreamReader(path))
                    {
                        char[] chars = new char[] { ',' };
                        while (reader.Peek() >= 0)
                        {
                            string line = reader.ReadLine();
                            string[] parts = line.Split(chars);
                            // Lines with fewer than five fields are skipped without error; these
                            // five are required: week, seconds, x, y, z.
                            if (parts.Length >= 5)
                            {
                                double horizontalOffset = 0.0;
                                double verticalOffset = 0.0;
                                double offsetBearing = 0.0;
                                double averaging = 0.0;
                                ushort week;
                                double seconds, x, y, z;
                                // Fields are parsed with the invariant culture, so the decimal
                                // point is always ".". Optional fields are read in the order
                                // averaging, vertical offset, horizontal offset, bearing; note
                                // that vertical comes before horizontal. A missing optional field
                                // keeps its 0.0 default. Any field that fails to parse drops the
                                // whole line.
                                if (UInt16.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out week)
                                    && double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out seconds)
                                    && double.TryParse(parts[2], NumberStyles.Any, CultureInfo.InvariantCulture, out x)
                                    && double.TryParse(parts[3], NumberStyles.Any, CultureInfo.InvariantCulture, out y)
                                    && double.TryParse(parts[4], NumberStyles.Any, CultureInfo.InvariantCulture, out z)
                                    && (parts.Length <= 5 || double.TryParse(parts[5], NumberStyles.Any, CultureInfo.InvariantCulture, out averaging))
                                    && (parts.Length <= 6 || double.TryParse(parts[6], NumberStyles.Any, CultureInfo.InvariantCulture, out verticalOffset))
                                    && (parts.Length <= 7 || double.TryParse(parts[7], NumberStyles.Any, CultureInfo.InvariantCulture, out horizontalOffset))
                                    && (parts.Length <= 8 || double.TryParse(parts[8], NumberStyles.Any, CultureInfo.InvariantCulture, out offsetBearing))
                                    )
                                {
                                    // The GPS week and seconds are turned into a GpsTime, then
                                    // converted to the DateTime the Event constructor takes.
                                    Add(new Event(new GpsTime(week, seconds), x, y, z, averaging,
                                        horizontalOffset, offsetBearing, verticalOffset, roverFile));
                                }
                            }
                        }
                    }
                }
                catch
                {
                    return false;
                }
                // Reached only when the file opened and was read without an exception.
                return true;
            }
        }

        /// <summary>
        /// Returns false if processing ends with a non-zero completion code or yields no solutions,
        /// and reports each case through roverFile.OnProcessFileError. The out collections are
        /// always created, so callers get empty collections rather than null on failure.
        /// </summary>
        public static bool ProcessBaseline(RawDataFile baseFile, RawDataFile roverFile,
            ProcessOptions options, out VectorCollection result, out EventCollection correspondingEvents)
        {
            result = new VectorCollection();
            correspondingEvents = new EventCollection();
            // Changes the process-wide current directory as a side effect, and it stays changed
            // after the call returns.
            Environment.CurrentDirectory = options.RawDataFolder;
            // Determine the span
            DateTime startTime, stopTime;
            // Fills startTime and stopTime with the window that both files cover; these become the
            // processing start and stop limits set further down.
            RawDataFile.GetCommonTimeSpan(baseFile, roverFile, out startTime, out stopTime);
            // Process
            MDGPSProcess GPP = new GppProxy.MDGPSProcess();
            // set program path
            if (roverFile.SourceFileFormat == RawDataFile.FileFormatType.SIRF)
            {
                // A SIRF rover selects the ini.sirf folder under the application startup path;
                // every other format selects ini.fentera. The trailing separator keeps the value a
                // directory path.
                string sirfDirectory = Path.Combine(Application.StartupPath, "ini.sirf\\");
                GPP.SetProgramPath(sirfDirectory);
            }
            else
            {
                string fenteraDirectory = Path.Combine(Application.StartupPath, "ini.fentera\\");
                GPP.SetProgramPath(fenteraDirectory);
            }
            // receiver 1 (base)
            GPP.SetRawFilePath(MDGpsRcvr.GPP_RCVR0, Path.Combine(options.RawDataFolder,
                Path.GetFileName(baseFile.PostProcessingFileName)));
            // Base start time is taken from StartTime.
            GpsTime baseStartTime = new GpsTime(baseFile.StartTime);
            // One obsInfo struct is reused for all receiver entries. Each field is reassigned
            // before each SetObsInfo call, so its values do not carry over between entries.
            MDGPSObsInfo obsInfo;
            obsInfo.SiteId = 0;
            obsInfo.IsMoving = false;
            obsInfo.Week = baseStartTime.Week;
            obsInfo.SecOfWeek = baseStartTime.Time;
            obsInfo.AntHeight = 0;
            GPP.SetObsInfo(MDGpsRcvr.GPP_RCVR0, ref obsInfo);
            // A second observation entry for the base receiver, at the base file's end time, with
            // site 1 and IsMoving true.
            GpsTime baseEndTime = new GpsTime(baseFile.EndTime);
            obsInfo.SiteId = 1;
            obsInfo.IsMoving = true;
            obsInfo.Week = baseEndTime.Week;
            obsInfo.SecOfWeek = baseEndTime.Time;
            obsInfo.AntHeight = 0;
            GPP.SetObsInfo(MDGpsRcvr.GPP_RCVR0, ref obsInfo);
            // The base file's own X/Y/Z is given both as the base site and as known site 0, so
            // solutions are relative to that coordinate.
            GPP.SetBaseSiteCoord(baseFile.X, baseFile.Y, baseFile.Z);
            GPP.SetKnownSiteCoord(0, baseFile.X, baseFile.Y, baseFile.Z);

            // receiver 2 (rover)
            GPP.SetRawFilePath(MDGpsRcvr.GPP_RCVR1,
                Path.Combine(options.RawDataFolder, Path.GetFileName(roverFile.PostProcessingFileName)));
            // The rover gets a single entry at its own start time, marked as moving site 1.
            GpsTime roverStartTime = new GpsTime(roverFile.StartTime);
            obsInfo.SiteId = 1;
            obsInfo.IsMoving = true;
            obsInfo.Week = roverStartTime.Week;
            obsInfo.SecOfWeek = roverStartTime.Time;
            obsInfo.AntHeight = 0;
            GPP.SetObsInfo(MDGpsRcvr.GPP_RCVR1, ref obsInfo);
            // The overall processing window comes from the common time span, not from either
            // file's own start or end.
            GpsTime gpsStartTime = new GpsTime(startTime);
            GpsTime gpsStopTime = new GpsTime(stopTime);
            GPP.SetStartTime(gpsStartTime.Week, gpsStartTime.Time);
            GPP.SetStopTime(gpsStopTime.Week, gpsStopTime.Time);

            // All configuration above must be in place before this call starts processing.
            GPP.StartAsync();
            // A negative completion code means processing is still running. Each pass forwards the
            // current status to roverFile.OnProcessFile, so listeners get repeated progress
            // callbacks until the code turns non-negative.
            while (GPP.GetCompletCode() < 0)
            {
                roverFile.OnProcessFile(new RawDataProcessFileStatus(roverFile.FileName, baseFile.FileName,
                        GPP.GetStatus()));
            }
            int processResult = GPP.GetCompletCode();
            // Any non-zero completion code counts as failure.
            if (processResult != 0)
            {
                roverFile.OnProcessFileError(new RawDataProcessFileStatus(roverFile.FileName, baseFile.FileName,
                    RawDataProcessFileStatus.StatusCode.Failed));
                GPP.Dispose();
                return false;
            }
            MDGPSSolution solution = default(MDGPSSolution);
            // GetSolution fills the struct and returns false when no solutions remain, so this
            // loop drains every solution in turn.
            while (GPP.GetSolution(ref solution))
            {
                WGS84Position position = new WGS84Position();
                position.SetXYZ(solution.X, solution.Y, solution.Z);
                position.SetXYZCorrel(solution.ErrorX, solution.ErrorY, solution.ErrorZ,
                    solution.CorrelXY, solution.CorrelXZ, solution.CorrelYZ);
                // The solution's error terms and correlations are turned into east/north/height
                // deviations by WGS84Position before building the vector. The span stored is twice
                // solution.Span. The epoch count is raised to at least 1, so a reported 0 becomes
                // 1.
                Vector vector = new Vector(baseFile, roverFile, solution.X, solution.Y, solution.Z,
                    solution.DeltaX, solution.DeltaY, solution.DeltaZ, position.dSdE, position.dSdN,
                    position.dSdH, solution.PDOP,
                    new GpsTime((ushort)solution.Week, solution.SecOfWeek),
                    solution.Span * 2, Math.Max(1, solution.Epoch), solution.Sats);
                result.Add(vector);
            }
            GPP.Dispose();
            // The process object is already disposed here, so a run that completes but yields no
            // solutions is still reported as a NoVectors failure.
            if (result.Count == 0)
            {
                roverFile.OnProcessFileError(new RawDataProcessFileStatus(roverFile.FileName, baseFile.FileName,
                    RawDataProcessFileStatus.StatusCode.NoVectors));
                return false;
            }
            // The return value of Load is ignored, so a missing or unreadable event file leaves
            // correspondingEvents empty while ProcessBaseline still returns true.
            correspondingEvents.Load(roverFile, options.RawDataFolder);
            return true;
        }

    }
}
