/*
 * Represents one GNSS raw data file, either a rover or a reference entry, and imports it. The
 * import finds the file's format, can copy the file and its companion files into a target folder,
 * and converts it to a Quark raw file through the GppProxy converter. It then reads the time span,
 * the observed signals and an approximate position from the converted file. Each converter sets
 * PostProcessingFileName, and DoImport opens that file only after the converter has run, so the
 * order of steps matters. Progress and errors go to an optional IRawDataManager, and the static
 * knownStationList is shared by all instances: coordinate edits write to it, and imports snap
 * positions to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Globalization;

using GNSS;
using GppProxy;

namespace MMO
{
    public class RawDataFile : IRawDataManager, ICustomTypeDescriptor
    {
        #region members

        /// <summary>
        /// Shared by every RawDataFile and keyed by StationName. The station coordinate setters
        /// fill it through UpdateKnownStationList, and DoImport reads it through
        /// UpdatePositionIfKnown.
        /// </summary>
        public static NamedPositionList knownStationList = new NamedPositionList();

        /// <summary>
        /// Role of the entry. The constructors pick it, and GetProperties shows the station
        /// coordinate properties only for Reference.
        /// </summary>
        public enum DataType
        {
            Rover,
            Reference
        }

        /// <summary>
        /// Result of GetRawDataFileFormat. DoImport switches on it to choose a converter, and
        /// UNKNOWN stops the import at the checking step.
        /// </summary>
        public enum FileFormatType
        {
            UNKNOWN,
            ASHTECH,
            RINEX,
            QUARK,
            SIRF,
            ATOM
        }

        [Browsable(false)]
        private DataType fileType = DataType.Rover;
        /// <summary>
        /// Set by DoImport from the format check; it stays UNKNOWN until an import runs.
        /// </summary>
        private FileFormatType sourceFileFormat = FileFormatType.UNKNOWN;
        /// <summary>
        /// Source file path. When Import copies into a target folder, the converters replace it
        /// with the path of the copy.
        /// </summary>
        private string fileName = "";
        /// <summary>
        /// Path of the converted Quark file, set by each converter. StationName and the loading
        /// step of DoImport both read it.
        /// </summary>
        private string postProcessingFileName = "";
        /// <summary>
        /// Start and end hold the construction time until DoImport replaces them with the first and
        /// last epochs of the converted file.
        /// </summary>
        private DateTime startTime = DateTime.Now;
        private DateTime endTime = DateTime.Now;
        private string measurements = "";
        /// <summary>
        /// Unknown until set. DoImport fills it from the converted header only while it is still
        /// unknown, so a position given by the base station constructor is kept.
        /// </summary>
        private Position position = Position.UnknownPosition;
        /// <summary>
        /// Receiver for the status callbacks; while it is null, the On* methods drop every report.
        /// </summary>
        private IRawDataManager rawDataManager = null;

        #endregion

        #region constructors

        /// <summary>
        /// Keeps the field defaults: a rover with an empty file name and an unknown position.
        /// XmlSerializer needs a public parameterless constructor like this one to create
        /// instances.
        /// </summary>
        public RawDataFile()
        {
        }

        /// <summary>
        /// Builds a reference entry whose file and position come from the base station. Because the
        /// position is then known, DoImport will not overwrite it from the file header.
        /// </summary>
        public RawDataFile(BaseReferenceStation baseStation)
            : base()
        {
            fileType = DataType.Reference;
            fileName = baseStation.FileName;
            position = baseStation.GetPosition();
        }

        /// <summary>
        /// Builds a rover entry for a raw file; its position stays unknown until DoImport reads it
        /// from the converted file.
        /// </summary>
        public RawDataFile(string fileName)
            : base()
        {
            fileType = DataType.Rover;
            this.fileName = fileName;
            position = Position.UnknownPosition;
        }

        #endregion

        #region public fields

        [Browsable(false)]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        [Browsable(false)]
        public DataType FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        [Browsable(false)]
        public FileFormatType SourceFileFormat
        {
            get { return sourceFileFormat; }
            set { sourceFileFormat = value; }
        }

        [Browsable(false)]
        public string PostProcessingFileName
        {
            get { return postProcessingFileName; }
            set { postProcessingFileName = value; }
        }

        [Browsable(false)]
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        [Browsable(false)]
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        [Browsable(false)]
        public string Measurements
        {
            get { return measurements; }
            set { measurements = value; }
        }

        /// <summary>
        /// X, Y and Z read and write the WGS position directly, with no coordinate conversion and
        /// no update of knownStationList. DoImport uses them to copy the header position.
        /// </summary>
        [Browsable(false)]
        public double X
        {
            get { return position.x; }
            set { position.x = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return position.y; }
            set { position.y = value; }
        }

        [Browsable(false)]
        public double Z
        {
            get { return position.z; }
            set { position.z = value; }
        }

        /// <summary>
        /// Derived from PostProcessingFileName. For "Q1031.06o" the name without extension is
        /// "Q1031", which has 5 characters, so characters 1 to 4 give "1031". A shorter name is
        /// returned whole, and an empty path gives an empty name.
        /// </summary>
        [XmlIgnore]
        public string StationName
        {
            get
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(PostProcessingFileName);
                if (name.Length >= 5)
                {
                    name = name.Substring(1, 4);
                }
                return name;
            }
        }
        /// <summary>
        /// Local easting of the stored WGS position, or 0.0 when no coordinate system is set. The
        /// success flag of the conversion is not checked on read.
        /// </summary>
        [TypeConverter(typeof(XConverter))]
        [XmlIgnore]
        public double StationEasting
        {
            get
            {
                double E = 0.0, N = 0.0, H = 0.0;
                if (MainForm.coordSystem != null)
                {
                    MainForm.coordSystem.WgsToLocal(position.x, position.y, position.z, ref E, ref N, ref H);
                    return E;
                }
                return 0.0;
            }
            // Changes only the easting. The current position is converted to local, the new
            // easting is joined with the old northing and height, and the result is converted back
            // to WGS. Nothing changes unless both conversions return true; on success the known
            // station list is updated and the raw file list is saved.
            set
            {
                if (MainForm.coordSystem != null)
                {
                    double oldE = 0.0, oldN = 0.0, oldH = 0.0;
                    if (MainForm.coordSystem.WgsToLocal(position.x, position.y, position.z, ref oldE, ref oldN, ref oldH))
                    {
                        double wgsX = 0.0, wgsY = 0.0, wgsZ = 0.0;
                        if (MainForm.coordSystem.LocalToWgs(value, oldN, oldH, ref wgsX, ref wgsY, ref wgsZ))
                        {
                            this.position.x = wgsX;
                            this.position.y = wgsY;
                            this.position.z = wgsZ;
                            UpdateKnownStationList();
                            Program.theMainForm.saveRawFile();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Northing counterpart of StationEasting, returning 0.0 when there is no coordinate
        /// system.
        /// </summary>
        [TypeConverter(typeof(YConverter))]
        [XmlIgnore]
        public double StationNorthing
        {
            get
            {
                double E = 0.0, N = 0.0, H = 0.0;
                if (MainForm.coordSystem != null)
                {
                    MainForm.coordSystem.WgsToLocal(position.x, position.y, position.z, ref E, ref N, ref H);
                    return N;
                }
                return 0.0;
            }
            // Keeps the old easting and height and replaces only the northing. The same
            // all-or-nothing rule applies, with the same station list update and save as the
            // easting setter.
            set
            {
                if (MainForm.coordSystem != null)
                {
                    double oldE = 0.0, oldN = 0.0, oldH = 0.0;
                    if (MainForm.coordSystem.WgsToLocal(position.x, position.y, position.z, ref oldE, ref oldN, ref oldH))
                    {
                        double wgsX = 0.0, wgsY = 0.0, wgsZ = 0.0;
                        if (MainForm.coordSystem.LocalToWgs(oldE, value, oldH, ref wgsX, ref wgsY, ref wgsZ))
                        {
                            this.position.x = wgsX;
                            this.position.y = wgsY;
                            this.position.z = wgsZ;
                            UpdateKnownStationList();
                            Program.theMainForm.saveRawFile();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Local height of the stored position, or 0.0 when there is no coordinate system.
        /// </summary>
        [TypeConverter(typeof(DistanceConverter))]
        [XmlIgnore]
        public double StationHeight
        {
            get
            {
                double E = 0.0, N = 0.0, H = 0.0;
                if (MainForm.coordSystem != null)
                {
                    MainForm.coordSystem.WgsToLocal(position.x, position.y, position.z, ref E, ref N, ref H);
                    return H;
                }
                return 0.0;
            }
            // Keeps the old easting and northing and replaces only the height. The position
            // changes only when both conversions succeed, and then the station list is updated and
            // the list saved.
            set
            {
                if (MainForm.coordSystem != null)
                {
                    double oldE = 0.0, oldN = 0.0, oldH = 0.0;
                    if (MainForm.coordSystem.WgsToLocal(position.x, position.y, position.z, ref oldE, ref oldN, ref oldH))
                    {
                        double wgsX = 0.0, wgsY = 0.0, wgsZ = 0.0;
                        if (MainForm.coordSystem.LocalToWgs(oldE, oldN, value, ref wgsX, ref wgsY, ref wgsZ))
                        {
                            this.position.x = wgsX;
                            this.position.y = wgsY;
                            this.position.z = wgsZ;
                            UpdateKnownStationList();
                            Program.theMainForm.saveRawFile();
                        }
                    }
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Copies the source and its companion files into targetFolder before converting. The Quark
        /// output is therefore written there, and FileName points to the copy.
        /// </summary>
        public bool Import(string targetFolder)
        {
            return DoImport(targetFolder, true);
        }

        /// <summary>
        /// Imports in place: nothing is copied, and the Quark output lands in the folder that
        /// already holds the source file.
        /// </summary>
        public bool Import()
        {
            return DoImport(Path.GetDirectoryName(this.FileName), false);
        }

        /// <summary>
        /// Keeps only the file names, so "C:\data\Q1031.06o" becomes "Q1031.06o". StationName is
        /// unaffected because it already ignores the folder.
        /// </summary>
        public void RemoveAbsolutePath()
        {
            fileName = Path.GetFileName(FileName);
            postProcessingFileName = Path.GetFileName(PostProcessingFileName);
        }

        /// <summary>
        /// Runs the format checks in a fixed order and returns the first one that reports 0. A file
        /// that passes more than one check takes the earlier format, and a file that passes none is
        /// UNKNOWN.
        /// </summary>
        public static FileFormatType GetRawDataFileFormat(string fileName)
        {
            if (Gpp.MCheckBfile(fileName) == 0)
            {
                return FileFormatType.ASHTECH;
            }
            else if (Gpp.MCheckObsFileExt(fileName) == 0)
            {
                return FileFormatType.RINEX;
            }
            else if (Gpp.MCheckQuarkfile(fileName) == 0)
            {
                return FileFormatType.QUARK;
            }
            else if (Gpp.MCheckSirffile(fileName) == 0)
            {
                return FileFormatType.SIRF;
            }
            else if (Gpp.MCheckPromarkfile(fileName) == 0)
            {
                return FileFormatType.ATOM;
            }
            return FileFormatType.UNKNOWN;
        }

        /// <summary>
        /// Reads the first line of the .crw file with the same folder and base name, and takes
        /// comma-separated fields 2, 3 and 4 as coordinates: "a,b,1.5,2.5,3.5" gives 1.5, 2.5 and
        /// 3.5. It returns false when the file is missing or empty, or when a field is missing or
        /// cannot be parsed.
        /// </summary>
        public static bool GetSirfFileLocalPosition(string fileName, out double xLocal, out double yLocal, out double zLocal)
        {
            // Out values must be set on every path, so all three start at 0.0 and keep that value
            // on any failure.
            xLocal = yLocal = zLocal = 0.0;
            // Same folder and base name with the extension swapped, so "d\log.bin" maps to
            // "d\log.crw".
            string crwFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".crw");
            if (!System.IO.File.Exists(crwFileName))
            {
                return false;
            }

            StreamReader sr = null;
            string s;
            string[] fields;
            CultureInfo savedCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                sr = new StreamReader(crwFileName);
                if (sr.EndOfStream)
                {
                    sr.Close();
                    return false;
                }
                s = sr.ReadLine();
                fields = s.Split(',');
                // Switches to the invariant culture so '.' parses as the decimal separator
                // whatever the user's locale is. The catch puts the culture back too, and closes
                // the reader.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                xLocal = double.Parse(fields[2]);
                yLocal = double.Parse(fields[3]);
                zLocal = double.Parse(fields[4]);
                Thread.CurrentThread.CurrentCulture = savedCulture;
                sr.Close();
            }
            catch
            {
                Thread.CurrentThread.CurrentCulture = savedCulture;
                if (sr != null)
                    sr.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Overlap of two recordings: the later start and the earlier end. For A from 10:00 to
        /// 12:00 and B from 11:00 to 13:00, the result is 11:00 to 12:00, one hour. Recordings that
        /// do not overlap give TimeSpan.Zero, while the out values still hold a start at or after
        /// the end.
        /// </summary>
        public static TimeSpan GetCommonTimeSpan(RawDataFile fileA, RawDataFile fileB, out DateTime startTime, out DateTime endTime)
        {
            startTime = fileA.StartTime >= fileB.StartTime ? fileA.StartTime : fileB.StartTime;
            endTime = fileA.EndTime <= fileB.EndTime ? fileA.EndTime : fileB.EndTime;
            if (startTime >= endTime)
            {
                return TimeSpan.Zero;
            }
            return endTime.Subtract(startTime);
        }

        /// <summary>
        /// Same overlap, for callers that need only its length.
        /// </summary>
        public static TimeSpan GetCommonTimeSpan(RawDataFile fileA, RawDataFile fileB)
        {
            DateTime startTime, endTime;
            return GetCommonTimeSpan(fileA, fileB, out startTime, out endTime);
        }

        /// <summary>
        /// One import: find the format, convert to Quark with the matching converter, then open the
        /// Quark file to read times, signals and position. It returns false after the first failing
        /// step has been reported. A failing converter reports its own error, so none is added
        /// here.
        /// </summary>
        private bool DoImport(string targetFolder, bool wantCopy)
        {
            // The checking status is sent before the format is known, which is why it carries
            // UNKNOWN.
            OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Checking, FileFormatType.UNKNOWN, FileName));
            sourceFileFormat = GetRawDataFileFormat(FileName);
            if (SourceFileFormat == FileFormatType.UNKNOWN)
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Checking, FileFormatType.UNKNOWN, FileName, RawDataImportFileStatus.StatusCode.UnknownFormat));
                return false;
            }

            // A format missing from the switch leaves success false; UNKNOWN has already returned
            // above.
            bool success = false;
            switch (SourceFileFormat)
            {
                case FileFormatType.SIRF:
                    success = SirfToQuark(targetFolder, wantCopy);
                    break;
                case FileFormatType.RINEX:
                    success = RinexToQuark(targetFolder, wantCopy);
                    break;
                case FileFormatType.ASHTECH:
                    success = AshtechToQuark(targetFolder, wantCopy);
                    break;
                case FileFormatType.QUARK:
                    success = QuarkToQuark(targetFolder, wantCopy);
                    break;
                case FileFormatType.ATOM:
                    success = AtomToQuark(targetFolder, wantCopy);
                    break;
            }
            if (!success)
            {
                return false;
            }

            // ex: Q1031.06o
            OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Loading, SourceFileFormat, PostProcessingFileName));
            // PostProcessingFileName must already have been set by the converter, because both
            // this open and the station lookup below depend on it.
            MGpsRawFile qFile = new MGpsRawFile(MGPP_OBJECT_TYPE.M_QUARK_RAW_FILE);
            qFile.SetFileName(MRawFileType.M_QUARK_OBS_FILE, PostProcessingFileName);
            if (!qFile.Open())
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Loading, SourceFileFormat, PostProcessingFileName, RawDataImportFileStatus.StatusCode.CannotOpenFile));
                return false;
            }

            // the filename is ok
            MGpsTime beg = qFile.BegTime;
            MGpsTime end = qFile.EndTime;
            // The GPS week and second of week from the Quark file become the start and end times,
            // with the week cast to ushort.
            this.startTime = new GpsTime((ushort)beg.Week, beg.SecOfWeek);
            this.endTime = new GpsTime((ushort)end.Week, end.SecOfWeek);
            // Signal summary built from resource strings joined by spaces: L1 always, L2 for
            // dual-frequency data, GPS always, then GLONASS and SBAS when the header flags them.
            this.Measurements = Properties.Resources.L1;
            if (qFile.IsDualFreq)
            {
                this.Measurements += " " + Properties.Resources.L2;
            }
            this.Measurements += " " + Properties.Resources.GPS;
            MGpsDescriptorRecords descriptor = qFile.Header;
            if (descriptor.IsGLN)
            {
                this.Measurements += " " + Properties.Resources.GLONASS;
            }
            if (descriptor.IsWASS)
            {
                this.Measurements += " " + Properties.Resources.SBAS;
            }
            // Only an unknown position is filled from the header's approximate XYZ. That value is
            // then replaced by a stored station with the same name, if one lies within 100.0 of
            // it.
            if (position.IsUnknownPosition)
            {
                if (descriptor.ExistDataForField(MGpsDescriptorFields.M_APPROX_POSITION_XYZ))
                {
                    this.X = descriptor.X;
                    this.Y = descriptor.Y;
                    this.Z = descriptor.Z;
                    this.UpdatePositionIfKnown();
                }
            }
            // Closed before the final check so that both outcomes release the file.
            qFile.Close();
            // A file whose header gave no approximate position, and which had no position before,
            // fails the import even though the conversion worked.
            if (position.IsUnknownPosition)
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Loading, SourceFileFormat, PostProcessingFileName, RawDataImportFileStatus.StatusCode.CannotGetPosition));
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// When copying, a .crw file must sit beside the source; both files are copied to
        /// targetFolder, and only then does FileName point at the copy. A failed copy reports the
        /// original FileName. The Quark name is the SiRF template with its first character replaced
        /// by "Q", placed in the source folder.
        /// </summary>
        private bool SirfToQuark(string targetFolder, bool wantCopy)
        {
            if (wantCopy)
            {
                // copy .shu, crw file to source data folder,
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.SIRF, FileName));
                string crwFileName = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + ".crw");
                if (!File.Exists(crwFileName))
                {
                    OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Checking, FileFormatType.SIRF, FileName, RawDataImportFileStatus.StatusCode.MissingCrwFile));
                    return false;
                }
                string targetSourceFile = Path.Combine(targetFolder, Path.GetFileName(FileName));
                // The compare ignores case. When the source already sits in targetFolder, no copy
                // is made and FileName stays unchanged.
                if (string.Compare(targetSourceFile, FileName, true) != 0)
                {
                    try
                    {
                        // Overwrites existing copies. FileName changes only after both copies have
                        // succeeded.
                        File.Copy(FileName, targetSourceFile, true);
                        string targetCrwFile = Path.Combine(targetFolder, Path.GetFileName(crwFileName));
                        File.Copy(crwFileName, targetCrwFile, true);
                        FileName = targetSourceFile;
                    }
                    catch
                    {
                        OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.SIRF, FileName, RawDataImportFileStatus.StatusCode.CannotCopyFile));
                        return false;
                    }
                }
            }

            // convert to quark raw at source data folder
            MGeneralFormatConverter cov = new MGeneralFormatConverter();
            cov.SetFromFileType(MRawDataType.M_SIRF_FILE);
            cov.SetToFileType(MRawDataType.M_QUARK_RAW_FILE);

            string srcFolder = Path.GetDirectoryName(FileName);
            string srcFileName = Path.GetFileName(FileName);
            string sirfTemplate = Gpp.MGetSiRFTemplate(srcFileName);
            // Cleared first, so a template lookup that returns nothing leaves
            // PostProcessingFileName empty rather than holding an earlier output name.
            postProcessingFileName = string.Empty;
            if (!string.IsNullOrEmpty(sirfTemplate))
            {
                sirfTemplate = "Q" + sirfTemplate.Remove(0, 1);
                postProcessingFileName = Path.Combine(srcFolder, sirfTemplate);
            }

            // Only slot 0 of each array is filled; the other entries stay null when they are
            // passed to the converter.
            string[] fromFiles = new string[6];
            string[] toFiles = new string[6];
            fromFiles[0] = FileName;
            toFiles[0] = PostProcessingFileName;
            cov.AddInputOutputAll(fromFiles, toFiles);
            cov.SetUseGPS(true);
            cov.SetUseGLN(true);
            cov.SetUseSBAS(true);
            // Deletes any file already at the output paths before converting, skipping null and
            // empty entries.
            foreach (string f in toFiles)
            {
                if (!string.IsNullOrEmpty(f) && File.Exists(f))
                {
                    File.Delete(f);
                }
            }

            // GetCompletCode stays negative while the conversion runs, and the loop polls it and
            // reports progress on each pass. After that, 0 means success and any other value fails
            // the import.
            cov.StartAsync();
            while (cov.GetCompletCode() < 0)
            {
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, (int)cov.GetTotalProgress()));
            }
            int ret = cov.GetCompletCode();
            if (ret != 0)
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, RawDataImportFileStatus.StatusCode.CannotConvertFile));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the observation file and each companion with the same base name whose extension
        /// replaces 'o' in the lowercased extension with one of six letters. For example ".06O"
        /// gives ".06n", ".06g" and so on. Companions that are missing are skipped.
        /// </summary>
        private bool RinexToQuark(string targetFolder, bool wantCopy)
        {
            if (wantCopy)
            {
                // copy Rinex file to source data folder
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.RINEX, FileName));
                string targetSourceFile = Path.Combine(targetFolder, Path.GetFileName(FileName));
                if (string.Compare(targetSourceFile, FileName, true) != 0)
                {
                    try
                    {
                        File.Copy(FileName, targetSourceFile, true);
                        char[] c = new char[6] { 'n', 'g', 'h', 'b', 'm', 'p' };
                        foreach (char ch in c)
                        {
                            // The extension is lowercased before the replacement, so an upper-case
                            // 'O' is matched as well.
                            string navFile = Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName) + Path.GetExtension(FileName).ToLower().Replace('o', ch));
                            string targetNavFile = Path.Combine(targetFolder, Path.GetFileName(navFile));
                            if (File.Exists(navFile))
                            {
                                File.Copy(navFile, targetNavFile, true);
                            }
                        }
                        FileName = targetSourceFile;
                    }
                    catch
                    {
                        OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.RINEX, FileName, RawDataImportFileStatus.StatusCode.CannotCopyFile));
                        return false;
                    }
                }
            }

            // convert to quark raw file at source data folder
            MGeneralFormatConverter cov = new MGeneralFormatConverter();
            cov.SetFromFileType(MRawDataType.M_RINEX_FILE);
            cov.SetToFileType(MRawDataType.M_QUARK_RAW_FILE);
            // No output name is given here. After a successful run, the converter's output name
            // for entry 0 is read back into postProcessingFileName.
            cov.AddInputOutput(FileName, "");

            cov.StartAsync();
            // Same polling as in the SiRF path: a negative code means the conversion is still
            // running.
            while (cov.GetCompletCode() < 0)
            {
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, (int)cov.GetTotalProgress()));
            }
            int ret = cov.GetCompletCode();
            if (ret != 0)
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, RawDataImportFileStatus.StatusCode.CannotConvertFile));
                return false;
            }

            string fromFile;
            // Reached only on success; after a failed conversion, postProcessingFileName keeps
            // whatever value it had before.
            cov.GetAtInputOutput(0, out fromFile, out postProcessingFileName);
            return true;
        }

        /// <summary>
        /// Copies the source plus any companion whose name replaces the first character with P, E,
        /// D, M, S or W, so "BSITE.07" gives "PSITE.07", "ESITE.07" and so on. The Quark output
        /// replaces the first character with "Q", in the same folder as the possibly copied source.
        /// </summary>
        private bool AshtechToQuark(string targetFolder, bool wantCopy)
        {
            if (wantCopy)
            {
                // copy Ashtech files to source data folder
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.ASHTECH, FileName));
                string targetSourceFile = Path.Combine(targetFolder, Path.GetFileName(FileName));
                if (string.Compare(targetSourceFile, FileName, true) != 0)
                {
                    try
                    {
                        File.Copy(FileName, targetSourceFile, true);
                        string[] bdes = new string[6] { "P", "E", "D", "M", "S", "W" };
                        foreach (string bde in bdes)
                        {
                            // Companion name: the chosen letter plus everything after the first
                            // character of the source name.
                            string bdeFile = Path.Combine(Path.GetDirectoryName(FileName), bde + Path.GetFileName(FileName).Substring(1));
                            if (File.Exists(bdeFile))
                            {
                                string bdeTargetFile = Path.Combine(targetFolder, Path.GetFileName(bdeFile));
                                File.Copy(bdeFile, bdeTargetFile, true);
                            }
                        }
                        FileName = targetSourceFile;
                    }
                    catch
                    {
                        OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.ASHTECH, FileName, RawDataImportFileStatus.StatusCode.CannotCopyFile));
                        return false;
                    }
                }
            }

            // convert to quark raw file at source data folder
            MGeneralFormatConverter cov = new MGeneralFormatConverter();
            cov.SetFromFileType(MRawDataType.M_ASHTECH_FILE);
            cov.SetToFileType(MRawDataType.M_QUARK_RAW_FILE);

            string folder = Path.GetDirectoryName(FileName);
            string qFileName = "Q" + Path.GetFileName(FileName).Substring(1);
            postProcessingFileName = Path.Combine(folder, qFileName);
            string[] fromFiles = new string[6];
            string[] toFiles = new string[6];
            fromFiles[0] = FileName;
            toFiles[0] = PostProcessingFileName;
            cov.AddInputOutputAll(fromFiles, toFiles);
            cov.SetUseGPS(true);
            cov.SetUseGLN(true);
            cov.SetUseSBAS(true);
            // Removes an existing output file before conversion, as the SiRF path does.
            foreach (string f in toFiles)
            {
                if (!string.IsNullOrEmpty(f) && File.Exists(f))
                {
                    File.Delete(f);
                }
            }
            cov.StartAsync();
            // Polls until the completion code turns non-negative; 0 is the only success value.
            while (cov.GetCompletCode() < 0)
            {
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, (int)cov.GetTotalProgress()));
            }
            int ret = cov.GetCompletCode();
            if (ret != 0)
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, RawDataImportFileStatus.StatusCode.CannotConvertFile));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Quark sources are refused: it reports NotSupported and returns false, so DoImport stops
        /// before loading anything.
        /// </summary>
        private bool QuarkToQuark(string targetFolder, bool wantCopy)
        {
            OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, RawDataImportFileStatus.StatusCode.NotSupported));
            return false;
        }

        /// <summary>
        /// Rover files need a companion that has "a" in place of the first character of the source
        /// name, so "GSITE.07" needs "aSITE.07"; reference files do not. That check and the
        /// companion copy run only when copying. The output name replaces the first character with
        /// "Q".
        /// </summary>
        private bool AtomToQuark(string targetFolder, bool wantCopy)
        {
            if (wantCopy)
            {
                // copy ATOM source file and .a file to source data folder
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.ATOM, FileName));
                string aFileName = "";
                if (FileType == DataType.Rover)
                {
                    aFileName = Path.Combine(Path.GetDirectoryName(FileName), "a" + Path.GetFileName(FileName).Substring(1));
                    if (!File.Exists(aFileName))
                    {
                        OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Checking, FileFormatType.ATOM, FileName, RawDataImportFileStatus.StatusCode.MissingAFile));
                        return false;
                    }
                }
                string targetSourceFile = Path.Combine(targetFolder, Path.GetFileName(FileName));
                if (string.Compare(targetSourceFile, FileName, true) != 0)
                {
                    try
                    {
                        File.Copy(FileName, targetSourceFile, true);
                        // The companion is copied only for rovers, matching the check above.
                        if (FileType == DataType.Rover)
                        {
                            string targetAFile = Path.Combine(targetFolder, Path.GetFileName(aFileName));
                            File.Copy(aFileName, targetAFile, true);
                        }
                        FileName = targetSourceFile;
                    }
                    catch
                    {
                        OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Copying, FileFormatType.ATOM, FileName, RawDataImportFileStatus.StatusCode.CannotCopyFile));
                        return false;
                    }
                }
            }

            // convert to quark raw at source data folder
            MGeneralFormatConverter cov = new MGeneralFormatConverter();
            cov.SetFromFileType(MRawDataType.M_PROMARK_FILE);
            cov.SetToFileType(MRawDataType.M_QUARK_RAW_FILE);

            string srcFolder = Path.GetDirectoryName(FileName);
            // Output name: "Q" plus the source name after its first character, in the folder
            // FileName now points to.
            string postProcessingFile = "Q" + Path.GetFileName(FileName).Substring(1);
            postProcessingFileName = Path.Combine(srcFolder, postProcessingFile);

            string[] fromFiles = new string[6];
            string[] toFiles = new string[6];
            fromFiles[0] = FileName;
            toFiles[0] = PostProcessingFileName;
            cov.AddInputOutputAll(fromFiles, toFiles);
            cov.SetUseGPS(true);
            cov.SetUseGLN(true);
            cov.SetUseSBAS(true);
            foreach (string f in toFiles)
            {
                if (!string.IsNullOrEmpty(f) && File.Exists(f))
                {
                    File.Delete(f);
                }
            }
            cov.StartAsync();
            // Same polling and completion rule as in the other converters.
            while (cov.GetCompletCode() < 0)
            {
                OnImportFile(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, (int)cov.GetTotalProgress()));
            }
            int ret = cov.GetCompletCode();
            if (ret != 0)
            {
                OnImportFileError(new RawDataImportFileStatus(RawDataImportFileStatus.OperationStep.Converting, SourceFileFormat, FileName, RawDataImportFileStatus.StatusCode.CannotConvertFile));
                return false;
            }
            return true;
        }

        #endregion

        #region IRawDataManager Members

        /// <summary>
        /// Without a manager, every status and error call below is dropped without effect.
        /// </summary>
        public void SetRawDataManager(IRawDataManager manager)
        {
            rawDataManager = manager;
        }

        /// <summary>
        /// Each On* method forwards to the manager when one is set; DoImport and the converters
        /// report through these methods.
        /// </summary>
        public void OnImportFile(RawDataImportFileStatus status)
        {
            if (rawDataManager != null)
            {
                rawDataManager.OnImportFile(status);
            }
        }

        public void OnImportFileError(RawDataImportFileStatus status)
        {
            if (rawDataManager != null)
            {
                rawDataManager.OnImportFileError(status);
            }
        }

        public void OnProcessFile(RawDataProcessFileStatus status)
        {
            if (rawDataManager != null)
            {
                rawDataManager.OnProcessFile(status);
            }
        }

        public void OnProcessFileError(RawDataProcessFileStatus status)
        {
            if (rawDataManager != null)
            {
                rawDataManager.OnProcessFileError(status);
            }
        }

        public void OnUpdateShapeFile(RawDataUpdateShapeFileStatus status)
        {
            if (rawDataManager != null)
            {
                rawDataManager.OnUpdateShapeFile(status);
            }
        }

        public void OnUpdateShapeFileError(RawDataUpdateShapeFileStatus status)
        {
            if (rawDataManager != null)
            {
                rawDataManager.OnUpdateShapeFileError(status);
            }
        }

        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// These members pass through to TypeDescriptor with noCustomTypeDesc set to true. That
        /// uses the default reflection data and does not call back into this descriptor.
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
        /// Ignores the attribute filter and returns the same set as GetProperties().
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Rebuilds the property list on each call. The four station properties appear only for
        /// reference files, wrapped with display names from resources. Easting and northing are
        /// labelled longitude and latitude when the coordinate system is lat/lon, and fall back to
        /// easting and northing when no coordinate system is set. All other properties pass through
        /// unchanged.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this, true);
            PropertyDescriptorCollection newPdc = new PropertyDescriptorCollection(null);
            bool isReference = fileType == DataType.Reference;
            bool isLatLon = false;
            if (MainForm.coordSystem != null)
            {
                isLatLon = MainForm.coordSystem.IsLatLon();
            }

            foreach (PropertyDescriptor pd in pdc)
            {
                switch (pd.Name)
                {
                    case "StationName":
                        if (isReference)
                        {
                            newPdc.Add(new PropertyDescriptorEx(pd, Properties.Resources.Station));
                        }
                        break;
                    case "StationEasting":
                        if (isReference)
                        {
                            if (isLatLon)
                            {
                                newPdc.Add(new PropertyDescriptorEx(pd, Properties.Resources.Longitude));
                            }
                            else
                            {
                                newPdc.Add(new PropertyDescriptorEx(pd, Properties.Resources.Easting));
                            }
                        }
                        break;
                    case "StationNorthing":
                        if (isReference)
                        {
                            if (isLatLon)
                            {
                                newPdc.Add(new PropertyDescriptorEx(pd, Properties.Resources.Latitude));
                            }
                            else
                            {
                                newPdc.Add(new PropertyDescriptorEx(pd, Properties.Resources.Northing));
                            }
                        }
                        break;
                    case "StationHeight":
                        if (isReference)
                        {
                            newPdc.Add(new PropertyDescriptorEx(pd, Properties.Resources.Height));
                        }
                        break;
                    default:
                        newPdc.Add(pd);
                        break;
                }
            }
            return newPdc;
        }

        /// <summary>
        /// Every property belongs to this object, and the grid reads and writes values through it.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Uses StationName as the key. A stored station within 100.0 of this position takes the
        /// new position, one farther away is left as it is, and a missing one is added.
        /// </summary>
        private void UpdateKnownStationList()
        {
            NamedPosition station = knownStationList.Find(this.StationName);
            if (station != null)
            {
                if (station.position.GetDistance(this.position) < 100.0)
                {
                    station.position = this.position;
                }
            }
            else
            {
                knownStationList.Add(new NamedPosition(this.StationName, this.position));
            }
        }

        /// <summary>
        /// Replaces this position with a stored station's position when the names match and the
        /// distance is under 100.0, and returns whether it did.
        /// </summary>
        private bool UpdatePositionIfKnown()
        {
            NamedPosition station = knownStationList.Find(this.StationName);
            if (station != null && station.position.GetDistance(this.position) < 100.0)
            {
                this.position = station.position;
                return true;
            }
            return false;
        }

        #endregion
    }
}
