/*
 * Exports a set of vector layers, either as one KML document or as one text table file per layer,
 * while showing progress and allowing cancel. The caller passes the layers and a target path, sets
 * ExportFormat before the form is shown, and afterwards reads ExportFileNames and Cancelled. Load
 * looks up the application registered for the export type, to label the open button. Shown runs
 * the whole export on the UI thread, and Application.DoEvents keeps the progress bar and Cancel
 * click responsive. The progress callbacks read the cancelled flag that Cancel sets and pass it to
 * the parser, which stops the export.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TransfoProxy;
using GeoDataConverter;
using MapData;

namespace MMO
{
    public partial class VectorLayerExportForm : RunningForm
    {
        public enum ExportType { KML, ASCII }

        /// <summary>
        /// An enum's default is its zero member, so the format is KML unless set.
        /// </summary>
        private ExportType exportFormat = new ExportType();
        private VectorLayerCollection layers = new VectorLayerCollection();
        /// <summary>
        /// For KML the file itself; for ASCII a template whose folder, base name and extension
        /// frame each per-layer file name.
        /// </summary>
        private string exportFileName = "";
        /// <summary>
        /// Holds only the paths that were written successfully.
        /// </summary>
        private List<string> exportFileNames = new List<string>();
        /// <summary>
        /// Set by the Cancel button and read by both progress callbacks, which pass it to the
        /// parser.
        /// </summary>
        private bool cancelled = false;
        private bool foundAssociatedApplication = false;
        /// <summary>
        /// Position of the layer being parsed, read by parser_ByLayer_OnProgress to place that
        /// layer's progress within the whole.
        /// </summary>
        private int layerIndex = 0;

        public VectorLayerExportForm(VectorLayerCollection layers, string exportFileName)
        {
            InitializeComponent();

            this.layers = layers;
            this.exportFileName = exportFileName;
        }

        public ExportType ExportFormat
        {
            get { return exportFormat; }
            set { exportFormat = value; }
        }

        public VectorLayerCollection Layers
        {
            get { return layers; }
            set { layers = value; }
        }

        public string ExportFileName
        {
            get { return exportFileName; }
            set { exportFileName = value; }
        }

        public List<string> ExportFileNames
        {
            get { return exportFileNames; }
        }

        public bool Cancelled
        {
            get { return cancelled; }
            set { cancelled = value; }
        }

        public bool FoundAssociatedApplication
        {
            get { return foundAssociatedApplication; }
        }

        private void DoWork()
        {
            ProgressPercentage = 0;
            // Lets the form paint 0% before the long synchronous parse starts.
            Application.DoEvents();
            switch (ExportFormat)
            {
                case ExportType.KML: DoExportKML(); break;
                case ExportType.ASCII: DoExportASCII(); break;
            }
            // A cancelled export leaves the status and the button text as they were.
            if (Cancelled) return;
            ProgressPercentage = 100;
            // From here ProgressPercentage is 100, so cancelButton_Click no longer sets Cancelled
            // and the button just closes the dialog.
            cancelButton.Text = Properties.Resources.Close;
            // Completed only when every file was written: one KML, or one text file per layer.
            StatusText = (exportFileNames.Count > 0 && exportFileNames.Count == (ExportFormat == ExportType.ASCII ? layers.Count : 1)) ? Properties.Resources.Completed : Properties.Resources.FailedToWriteFiles;
            // On Linux the type is read from an exported file, so the search is made again now.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                foundAssociatedApplication = SearchAssociatedApplication();
            // The open button needs at least one written file and a found application.
            openFileButton.Enabled = (exportFileNames.Count > 0) && foundAssociatedApplication;
        }

        /// <summary>
        /// All layers go through one parser into one builder, after each layer's style has been
        /// registered on it. The file's base name becomes the document name.
        /// </summary>
        private void DoExportKML()
        {
            KmlBuilder builder = new KmlBuilder();
            foreach (VectorLayer mapLayer in layers)
            {
                VectorLayerParser.SetKmlStyle(mapLayer, builder);
            }
            VectorLayerParser parser = new VectorLayerParser(Path.GetFileNameWithoutExtension(exportFileName), MainForm.coordSystem, layers, builder);
            parser.OnProgress += new GeoDataParser.ProgressDelegate(parser_OnProgress);
            parser.Parse();
            // On cancel nothing is written and exportFileNames stays empty.
            if (Cancelled) return;
            try
            {
                using (StreamWriter writer = new StreamWriter(exportFileName))
                {
                    // The serializer is built for the runtime type of Result, so the XML follows
                    // whatever object the builder produced.
                    XmlSerializer ser = new XmlSerializer(builder.Result.GetType());
                    ser.Serialize(writer, builder.Result);
                }
                exportFileNames.Add(exportFileName);
            }
            catch
            { }
        }

        private void DoExportASCII()
        {
            TextTableBuilder builder = new TextTableBuilder();
            builder.ShowColumnHeaders = true;
            if (MainForm.coordSystem.IsLatLon())
            {
                builder.EastingColumnHeader = Properties.Resources.Longitude;
                builder.NorthingColumnHeader = Properties.Resources.Latitude;
                builder.HeightColumnHeader = Properties.Resources.Height;
            }
            else
            {
                builder.EastingColumnHeader = Properties.Resources.Easting;
                builder.NorthingColumnHeader = Properties.Resources.Northing;
                builder.HeightColumnHeader = Properties.Resources.Height;
            }
            // One builder serves every layer. Clearing its Result keeps each file to a single
            // layer's rows.
            foreach (VectorLayer mapLayer in layers)
            {
                layerIndex = layers.IndexOf(mapLayer);
                builder.Result.Clear();
                VectorLayerParser parser = new VectorLayerParser(Path.GetFileNameWithoutExtension(exportFileName), MainForm.coordSystem, mapLayer, builder);
                parser.ConvertToLGH = false;
                parser.OnProgress += new GeoDataParser.ProgressDelegate(parser_ByLayer_OnProgress);
                parser.Parse();
                if (Cancelled) return;
                // A target of "/data/map.txt" and a layer "Roads" give "/data/map.Roads.txt".
                string fileName = Path.Combine(
                    Path.GetDirectoryName(exportFileName),
                    Path.GetFileNameWithoutExtension(exportFileName)
                    + "." + mapLayer.LayerName + Path.GetExtension(exportFileName));
                try
                {
                    using (StreamWriter writer = new StreamWriter(fileName))
                    {
                        foreach (string line in builder.Result)
                        {
                            writer.WriteLine(line);
                        }
                    }
                    // A layer whose file fails to write is skipped and the other layers continue.
                    // Only successful paths are listed, and DoWork then reports the failure.
                    exportFileNames.Add(fileName);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Returns whether an application was found. On Windows it also puts that application's
        /// name on the button, and its icon when one can be read; it works from the target's
        /// extension alone, so no file needs to exist yet.
        /// </summary>
        private bool SearchAssociatedApplication()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return SearchDesktopApplication();
            string verb = "";
            string fullPath = "";
            string ext = Path.GetExtension(exportFileName);
            try
            {
                uint pcchOut = 0;
                // AssocQueryString is called first with no buffer, to get the length it needs in
                // pcchOut, then again with a buffer of that size.
                Shlwapi.AssocQueryString(ASSOCF.VERIFY | ASSOCF.INIT_IGNOREUNKNOWN, ASSOCSTR.FRIENDLYAPPNAME, ext, null, null, ref pcchOut);
                if (pcchOut > 0)
                {
                    System.Text.StringBuilder buffer1 = new System.Text.StringBuilder((int)pcchOut);
                    Shlwapi.AssocQueryString(ASSOCF.VERIFY | ASSOCF.INIT_IGNOREUNKNOWN, ASSOCSTR.FRIENDLYAPPNAME, ext, null, buffer1, ref pcchOut);
                    verb = buffer1.ToString();
                }
                pcchOut = 0;
                Shlwapi.AssocQueryString(ASSOCF.VERIFY | ASSOCF.INIT_IGNOREUNKNOWN, ASSOCSTR.EXECUTABLE, ext, null, null, ref pcchOut);
                if (pcchOut > 0)
                {
                    System.Text.StringBuilder buffer2 = new System.Text.StringBuilder((int)pcchOut);
                    Shlwapi.AssocQueryString(ASSOCF.VERIFY | ASSOCF.INIT_IGNOREUNKNOWN, ASSOCSTR.EXECUTABLE, ext, null, buffer2, ref pcchOut);
                    fullPath = buffer2.ToString();
                }
                if (!string.IsNullOrEmpty(fullPath))
                {
                    SHFILEINFO shellFileInfo = new SHFILEINFO();

                    // A non-zero return means the shell filled shellFileInfo.hIcon for the
                    // executable.
                    IntPtr hImgSmall = Shell32.SHGetFileInfo(fullPath, 0, ref shellFileInfo, (uint)Marshal.SizeOf(shellFileInfo), (0x000000100 | 0x000000001));
                    if (hImgSmall != IntPtr.Zero)
                    {
                        // Icon.FromHandle does not take ownership of the handle. The bitmap is
                        // copied first, then DestroyIcon frees the handle.
                        using (System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(shellFileInfo.hIcon))
                            openFileButton.Image = icon.ToBitmap();
                        User32.DestroyIcon(shellFileInfo.hIcon);
                    }
                }
            }
            catch { }
            // False when neither a friendly name nor an executable was found; the button text is
            // then left alone.
            if (string.IsNullOrEmpty(verb) && string.IsNullOrEmpty(fullPath)) return false;
            // The friendly name is preferred, and the executable's file name is used when there is
            // none.
            openFileButton.Text = string.Format(Properties.Resources.OpenFilesWith, !string.IsNullOrEmpty(verb) ? verb : Path.GetFileName(fullPath));
            return true;
        }

        /// <summary>
        /// Linux has no shlwapi: the desktop's xdg-mime gives the first exported file's type and
        /// that type's default application, named on the button by its desktop entry. False while
        /// no file is written, when nothing is associated or when xdg-utils is not installed.
        /// </summary>
        private bool SearchDesktopApplication()
        {
            // The type of the first written file is queried, so before any export this returns
            // false.
            string type = exportFileNames.Count > 0 ? XdgMime("query filetype \"" + exportFileNames[0] + "\"") : "";
            string desktopId = type.Length > 0 ? XdgMime("query default " + type) : "";
            if (desktopId.Length == 0) return false;
            // Falls back to the desktop id without its extension, for example "viewer.desktop"
            // gives "viewer", when no entry file is found.
            string name = Path.GetFileNameWithoutExtension(desktopId);
            // The user's data directory is searched first, then the system ones, each using the
            // XDG defaults when its variable is unset. The first entry file found wins.
            string dataDirs = (Environment.GetEnvironmentVariable("XDG_DATA_HOME") ?? Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".local/share"))
                + ":" + (Environment.GetEnvironmentVariable("XDG_DATA_DIRS") ?? "/usr/local/share:/usr/share");
            foreach (string dataDir in dataDirs.Split(':'))
            {
                string entry = Path.Combine(Path.Combine(dataDir, "applications"), desktopId);
                if (File.Exists(entry))
                {
                    // Takes the text after the first line starting with "Name=".
                    name = Array.Find(File.ReadAllLines(entry), line => line.StartsWith("Name=")).Substring(5);
                    break;
                }
            }
            openFileButton.Text = string.Format(Properties.Resources.OpenFilesWith, name);
            return true;
        }

        /// <summary>
        /// What xdg-mime prints for the arguments, "" when it fails or is not installed.
        /// </summary>
        private static string XdgMime(string arguments)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("xdg-mime", arguments);
                // Output can only be redirected with UseShellExecute off.
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
                {
                    // The output is read to the end before WaitForExit, so a full output pipe
                    // cannot block the child while it is waited on.
                    string output = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit();
                    return process.ExitCode == 0 ? output : "";
                }
            }
            catch
            {
                return "";
            }
        }

        private void VectorLayerExportForm_Load(object sender, EventArgs e)
        {
            // Stays disabled until DoWork has written something.
            openFileButton.Enabled = false;
            foundAssociatedApplication = SearchAssociatedApplication();
        }

        private void VectorLayerExportForm_Shown(object sender, EventArgs e)
        {
            // Runs after the form is visible, so progress is drawn while the export works.
            DoWork();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Only a running export can be cancelled. At 100% the click just closes the dialog
            // through the button's DialogResult.
            if (ProgressPercentage < 100)
                Cancelled = true;
        }

        private void parser_OnProgress(float progress, ref bool cancelled)
        {
            cancelled = Cancelled;
            if (!cancelled)
            {
                // Parsing fills 95%, and the last 5% waits for the file write. A progress of 0.5
                // gives 47 (47.5 truncated).
                ProgressPercentage = (int)(progress * 0.95 * 100);
                Application.DoEvents();
            }
        }

        private void parser_ByLayer_OnProgress(float progress, ref bool cancelled)
        {
            cancelled = Cancelled;
            if (!cancelled)
            {
                // Each layer gets an equal share of the bar. With 3 layers, layer index 1 at
                // progress 0.5 gives (1 + 0.475) / 3 * 100 = 49.
                ProgressPercentage = (int)(((layerIndex + progress * 0.95)/layers.Count) * 100);
                Application.DoEvents();
            }
        }
    }
}
