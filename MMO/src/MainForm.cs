/*
 * Runs the main window of a GNSS mapping program: it creates and opens map files, shows the map's
 * shape layers in a tree, lists rover and reference raw data files under the map, and runs
 * post-processing that moves surveyed features to corrected positions. Nearly every handler works
 * on the static map, coordSystem and rawDataFiles fields, and the map file path is the root from
 * which the raw data, export and vector file paths are built. Processing first undoes earlier
 * results, then solves each rover against the references that overlap it in time. It then writes
 * corrected copies of the shape layers, builds a vector layer, sorts the used vectors into good
 * and bad layers and recomputes lengths and areas. Undo removes the derived layers and copies back
 * any .bak files. Button states follow one rule after each change: layers allow rover data, rover
 * data allows reference data, and both allow processing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using System.IO;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using MapData;
using Microsoft.Win32;
using TransfoProxy;
using GNSS;
using WebData;
using static MMO.PostProcessing;

namespace MMO
{
    /// <summary>
    /// Besides being the window, the form is handed to GNSS.Application as both its unit settings
    /// and its string source in the constructor, so the GNSS library reads localized strings, the
    /// coordinate type and the linear unit through the interface members at the end of this class.
    /// </summary>
    public class MainForm : Office2007RibbonForm, IManMachineInterface, IUnitSettings
    {
        /// <summary>
        /// Subfolder of the map folder that holds the .raw file and the imported raw data;
        /// newButton_Click and OpenFile create it when it is absent, and RawDataFolderPath falls
        /// back to it while no raw file has been loaded or saved.
        /// </summary>
        public const string RawDataFolderName = "GNSS Raw Data";
        /// <summary>
        /// Subfolder of the map folder offered as the start folder for exports; exportButton_Click
        /// creates it just before showing the save dialog.
        /// </summary>
        public const string ExportFolderName = "Export";
        // .cpg: the code page file the shapefile engine writes beside the .dbf
        private static readonly string[] shapeCoExtensions = { ".dbf", ".shx", ".drw", ".prj", ".cpg" };

        /// <summary>
        /// The one open map, static so other classes can reach it. newButton_Click replaces the
        /// instance, while OpenFile and a failed open reuse it through Open and Clear. Every path
        /// property below reads its MapFilePath.
        /// </summary>
        public static Map map = new Map();
        /// <summary>
        /// Coordinate system of the map. It is set from the map's WKT when a map opens, or from the
        /// user's choice when the first layer is created or imported. During processing it converts
        /// WGS rover and base positions to local coordinates, and it is disposed when the form
        /// closes.
        /// </summary>
        public static MCoordSystemEx coordSystem = new MCoordSystemEx();
        /// <summary>
        /// Reference station network used by the download dialog; the constructor loads it once
        /// from a cache folder or from the program folder.
        /// </summary>
        public static WebReferenceStationNetwork webReferenceStationNetwork = new WebReferenceStationNetwork();
        /// <summary>
        /// Rover and reference files of the current map, stored in '&lt;map name&gt;.raw'. A new
        /// collection replaces it when a map is created or when an opened map has no raw file yet.
        /// </summary>
        public static RawDataFileCollection rawDataFiles = new RawDataFileCollection();

        /// <summary>
        /// Recent map list. OpenFile and newButton_Click add a path when it succeeds and OpenFile
        /// removes one that fails, and the start menu shows one button per entry.
        /// </summary>
        private RecentFileList mruList = new RecentFileList();
        /// <summary>
        /// Feature shown in the property grid and status bar. SelectFeature(null, -1), called by
        /// many handlers, leaves it invalid, and the mouse and status handlers test IsValid to
        /// decide whether the cursor position may overwrite the status text.
        /// </summary>
        public VectorFeature selectedFeature = new VectorFeature();
        /// <summary>
        /// Quality thresholds for HRMS, VRMS and PDOP that sort used vectors into good and bad
        /// layers; they are read from the registry at start, replaced by the options dialog and
        /// written back when the form closes.
        /// </summary>
        private QualityControl qc = new QualityControl();

        /// <summary>
        /// Set only while startProcessButton_Click runs. When it is not null,
        /// CheckPostProcessingVectorQuality reports into this window instead of opening one of its
        /// own.
        /// </summary>
        private RunningForm progressForm;

        private System.ComponentModel.IContainer components;
        private RibbonControl ribbonControl;
        private RibbonPanel homeRibbonPanel;
        private RibbonTabItem homeRibbonTab;
        private Office2007StartButton office2007StartButton;
        private ItemContainer itemContainer1;
        private ItemContainer itemContainer2;
        private ItemContainer itemContainer3;
        private ButtonItem newButton;
        private ButtonItem openButton;
        private ItemContainer itemContainer4;
        private LabelItem mruLabel;
        private ButtonItem mruButton1;
        private ButtonItem mruButton2;
        private ButtonItem mruButton3;
        private ButtonItem mruButton4;
        private ItemContainer itemContainer5;
        private ButtonItem exitButton;
        private QatCustomizeItem qatCustomizeItem1;
        private ButtonItem buttonItem1;
        private RibbonBar mapRibbonBar;
        private ButtonItem addLayersButton;
        private ButtonItem createLayerButton;
        private ButtonItem importLayersButton;
        private Bar statusBar;
        private ProgressBarItem processProgressBar;
        private System.Windows.Forms.Panel bottomPanel;
        private ExpandableSplitter bottomSplitter;
        private System.Windows.Forms.Panel leftPanel;
        private ExpandableSplitter leftSplitter;
        private System.Windows.Forms.Panel rightPanel;
        private ExpandableSplitter rightSplitter;
        private Bar LayersToolbar;
        private LabelItem labelItem5;
        private Bar propertiesToolbar;
        private LabelItem propertiesLabel;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        /// <summary>
        /// Five columns: file name, start time, end time, measurements, and a last column left
        /// blank in the items and painted as a time bar by rawDataListViewEx_DrawSubItem.
        /// </summary>
        private DevComponents.DotNetBar.Controls.ListViewEx rawDataListViewEx;
        private System.Windows.Forms.ColumnHeader fileNameColumnHeader;
        private System.Windows.Forms.ColumnHeader startTimeColumnHeader;
        private System.Windows.Forms.ColumnHeader endTimeColumnHeader;
        private System.Windows.Forms.ColumnHeader timeTagColumnHeader;
        private RibbonBar rawDataRibbonBar;
        private ButtonItem addReferenceDataButton;
        private ButtonItem downloadReferenceDataButton;
        private ButtonItem importReferenceDataButton;
        private ButtonItem buttonItem2;
        private ButtonItem addRoverDataButton;
        /// <summary>
        /// Image 0 is the map icon; PopulateMapLayerTreeView and RefreshMapLayerTreeViewImages
        /// rebuild the images from index 1 on, one for each layer.
        /// </summary>
        private System.Windows.Forms.ImageList mapImageList;
        /// <summary>
        /// Image 0 marks reference files and image 1 rover files, as PopulateRawDataListView picks
        /// them.
        /// </summary>
        private System.Windows.Forms.ImageList rawDataImageList;
        private ButtonItem createPointShapeFile;
        private ButtonItem createLineShapeFileButton;
        private ButtonItem createPolygonShapeFile;
        /// <summary>
        /// One root node tagged with the map and one child per layer in map order, each tagged with
        /// its MapLayer; handlers tell nodes apart by the type of their Tag.
        /// </summary>
        private TreeView mapLayersTreeView;
        private ButtonItem buttonChangeStyle;
        private ButtonItem buttonStyleOffice2007Blue;
        private ButtonItem buttonStyleOffice2007Black;
        private ButtonItem buttonStyleOffice2007Silver;
        private ButtonItem mruButton5;
        private ButtonItem removeRawDataButton;
        private ButtonItem removeLayerButton;
        private ButtonItem helpButton;
        private ButtonItem exportButton;
        private ButtonItem optionsButton;
        private RibbonBar processRibbonBar;
        private ButtonItem startProcessButton;
        private ButtonItem undoProcessButton;
        /// <summary>
        /// Draws the map. Its symbol list is shared with VectorLayer in the constructor, and its
        /// mouse events drive the coordinate display in the status bar.
        /// </summary>
        private MapView mapView;
        private LabelItem statusLabel;
        /// <summary>
        /// Visible only while the selected feature has more than one point; its value is the index
        /// of the point shown in the status bar.
        /// </summary>
        private SliderItem statusSlider;
        private System.Windows.Forms.ColumnHeader dataColumnHeader;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// The order of the steps matters. The GNSS hooks and linear units are set before the
        /// designer code runs, and LoadDefaults runs after InitializeComponent because it sets
        /// ribbon controls. The static map events are wired once mapView exists.
        /// </summary>
        public MainForm()
        {
            // From here on the GNSS library reads unit kinds and localized strings through this
            // form's interface members.
            GNSS.Application.Units = this;
            GNSS.Application.MMI = this;

            // Each unit is registered with its size in meters. The two foot values differ by about
            // two parts per million (0.304800609601219 / 0.3048 ≈ 1.000002).
            coordSystem.CreateLinearUnit(MMO.Properties.Resources.Meters, 1.0);
            coordSystem.CreateLinearUnit(MMO.Properties.Resources.Feet, 0.3048);
            coordSystem.CreateLinearUnit(MMO.Properties.Resources.SurveyFeet, 0.304800609601219);

            // Creates every control; later lines here rely on the tree, list, ribbon and map view
            // existing.
            InitializeComponent();

            // Also sets the map's distance and area units and the quality thresholds, so these are
            // in place before the first map opens in MainForm_Shown.
            LoadDefaults();
            // The list of recent files is read here and saved back when the form closes.
            mruList.Load(@"Software\Fentera\MMO\MRU");
            // These events are static, so a change to any layer or to the map units redraws this
            // window; SettingsChanged also rebuilds the tree icons.
            MapLayer.SettingsChanged += new EventHandler(mapLayer_SettingsChanged);
            Map.UnitsChanged += new EventHandler(map_UnitsChanged);
            mapView.MouseLeave += new EventHandler(mapView_MouseLeave);
            mapView.MouseMove += new MouseEventHandler(mapView_MouseMove);
            // Vector layers draw with the map view's symbol list, shared through this static
            // field.
            VectorLayer.symbols = mapView.SymbolList;

            // A cached station network in a folder under the common program files folder is used
            // when that folder exists; otherwise the network is read from the program's own
            // folder.
            string webReferenceStationNetworkCacheFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Fentera\\CORS");
            if (Directory.Exists(webReferenceStationNetworkCacheFolder))
            {
                webReferenceStationNetwork.Load(webReferenceStationNetworkCacheFolder);
            }
            else
            {
                webReferenceStationNetwork.Load(System.Windows.Forms.Application.StartupPath);
            }

            // A width of -2 makes the last column fill the rest of the list.
            rawDataListViewEx.Columns[4].Width = -2;

            // The window title shows only the major and minor parts of the assembly version, for
            // example 2.1 for 2.1.0.5.
            System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Text = string.Format("MobileMapper Office {0}.{1}", v.Major, v.Minor);

            // The ribbon's built-in texts are replaced by localized resource strings, one property
            // per text.
            ribbonControl.SystemText.MaximizeRibbonText = MMO.Properties.Resources.MaximizeRibbonText;
            ribbonControl.SystemText.MinimizeRibbonText = MMO.Properties.Resources.MinimizeRibbonText;
            ribbonControl.SystemText.QatAddItemText = MMO.Properties.Resources.QatAddItemText;
            ribbonControl.SystemText.QatCustomizeMenuLabel = MMO.Properties.Resources.QatCustomizeMenuLabel;
            ribbonControl.SystemText.QatCustomizeText = MMO.Properties.Resources.QatCustomizeText;
            ribbonControl.SystemText.QatDialogAddButton = MMO.Properties.Resources.QatDialogAddButton;
            ribbonControl.SystemText.QatDialogCancelButton = MMO.Properties.Resources.QatDialogCancelButton;
            ribbonControl.SystemText.QatDialogCaption = MMO.Properties.Resources.QatDialogCaption;
            ribbonControl.SystemText.QatDialogCategoriesLabel = MMO.Properties.Resources.QatDialogCategoriesLabel;
            ribbonControl.SystemText.QatDialogOkButton = MMO.Properties.Resources.QatDialogOkButton;
            ribbonControl.SystemText.QatDialogPlacementCheckbox = MMO.Properties.Resources.QatDialogPlacementCheckbox;
            ribbonControl.SystemText.QatDialogRemoveButton = MMO.Properties.Resources.QatDialogRemoveButton;
            ribbonControl.SystemText.QatPlaceAboveRibbonText = MMO.Properties.Resources.QatPlaceAboveRibbonText;
            ribbonControl.SystemText.QatPlaceBelowRibbonText = MMO.Properties.Resources.QatPlaceBelowRibbonText;
            ribbonControl.SystemText.QatRemoveItemText = MMO.Properties.Resources.QatRemoveItemText;

            // The known station list lives in the temp folder; it is loaded here and saved back to
            // the same path in MainForm_FormClosing.
            string knownStationListPath = Path.Combine(Path.GetTempPath(), "KnownStations.xml");
            RawDataFile.knownStationList.Load(knownStationListPath); 
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // The most recent map is opened at start; with no history the new map dialog is shown.
            if (mruList.GetFileCount() > 0)
            {
                OpenFile(mruList.GetFilePath(0));
            }
            else
            {
                // A null sender is passed; if the user cancels the dialog, no map is open and the
                // map buttons stay disabled as the designer left them.
                newButton_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The settings and recent list are saved before the static coordinate system is disposed,
        /// and the known station list is written to the same temp path it was read from.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveDefaults();
            mruList.Save(@"Software\Fentera\MMO\MRU");
            // The static coordinate system is disposed here, so nothing may use it after the form
            // has closed.
            coordSystem.Dispose();

            string knownStationListPath = Path.Combine(Path.GetTempPath(), "KnownStations.xml");
            RawDataFile.knownStationList.Save(knownStationListPath); 
        }

        public string RootPath
        {
            get
            {
                // With no map file yet, dialogs start in the user's documents folder.
                if (string.IsNullOrEmpty(map.MapFilePath))
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                string currentFolderPath = Path.GetDirectoryName(map.MapFilePath);
                string parentFolderPath = Path.GetDirectoryName(currentFolderPath);

                // Dialogs open one level above the map folder, or in the map folder itself when
                // that folder has no parent.
                return parentFolderPath ?? currentFolderPath;
            }
        }

        /// <summary>
        /// Folder of the map file, or the temp folder while no map is open. The raw data, export
        /// and vector file paths all build on it, so with no map they point under the temp folder.
        /// </summary>
        public string MapFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(map.MapFilePath))
                {
                    return Path.GetTempPath();
                }

                return Path.GetDirectoryName(map.MapFilePath);
            }
        }

        /// <summary>
        /// Names both the tree's root node and the raw file. With no map, the localized Untitled
        /// text is used.
        /// </summary>
        public string MapFileNameWithoutExtension
        {
            get
            {
                if (string.IsNullOrEmpty(map.MapFilePath))
                {
                    return MMO.Properties.Resources.Untitled;
                }

                return Path.GetFileNameWithoutExtension(map.MapFilePath);
            }
        }

        /// <summary>
        /// Once the collection holds a raw file path, that file's folder is used. A map whose raw
        /// file was read from the map folder therefore keeps reading and writing raw data there.
        /// </summary>
        public string RawDataFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(rawDataFiles.RawFilePath))
                {
                    // No raw file yet: the raw data folder is "<Map Folder>\GNSS Raw Data"
                    return Path.Combine (MapFolderPath, RawDataFolderName);
                }

                return Path.GetDirectoryName(rawDataFiles.RawFilePath);
            }
        }

        public string ExportFolderPath
        {
            get
            {
                // If the Export folder does not exist, it will be created when the first export will be done
                return Path.Combine(MapFolderPath, ExportFolderName);
            }
        }

        /// <summary>
        /// Creates a new map. The dialog supplies the folder and file path; the old map is cleared
        /// and replaced, saved at once, and given an empty raw file in the raw data folder. Only
        /// adding layers is enabled afterwards.
        /// </summary>
        private void newButton_Click(object sender, EventArgs e)
        {
            NewMapForm form = new NewMapForm();
            form.RootFolderPath = RootPath;
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (map != null)
                {
                    map.Clear();
                }

                // A new Map instance replaces the static one. The selection is then cleared so it
                // no longer points into the old map's layers.
                map = new Map();
                SelectFeature(null, -1);

                if (!Directory.Exists(form.MapFolderPath))
                {
                    Directory.CreateDirectory(form.MapFolderPath);
                }

                // Saving first gives the map its file path, which MapFolderPath and
                // MapFileNameWithoutExtension read in the lines below.
                map.Save(form.MapFilePath);
                mruList.Add(form.MapFilePath);

                rawDataFiles = new RawDataFileCollection();
                string rawFolderPath = Path.Combine(MapFolderPath, RawDataFolderName);
                if (!Directory.Exists(rawFolderPath))
                {
                    Directory.CreateDirectory(rawFolderPath);
                }

                // The raw file is named after the map; a map named Site gets 'Site.raw' in the raw
                // data folder.
                string rawFilePath = Path.Combine(rawFolderPath, MapFileNameWithoutExtension + ".raw");
                rawDataFiles.Save(rawFilePath);

                PopulateMapLayerTreeView();
                PopulateRawDataListView();
                mapView.ZoomToFit();
                SelectMapLayerTreeViewItem(map);
                mapLayersTreeView.Select();

                // A new map has no layers, so only adding layers is allowed; rover data needs a
                // layer, and processing needs both rover and reference files.
                addLayersButton.Enabled = true;
                exportButton.Enabled = false;
                addRoverDataButton.Enabled = false;
                addReferenceDataButton.Enabled = false;
                startProcessButton.Enabled = false;
                undoProcessButton.Enabled = false;
            }
        }

        /// <summary>
        /// Trailing '|' characters are trimmed from the filter resource so the dialog gets matched
        /// pairs of description and pattern.
        /// </summary>
        private void openButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog form = new OpenFileDialog();
            form.Filter = MMO.Properties.Resources.MapFilesFilter.TrimEnd(new char[] {'|'});
            form.InitialDirectory = RootPath;
            if (form.ShowDialog() == DialogResult.OK)
            {
                OpenFile(form.FileName);
            }
        }

        private void office2007StartButton_ExpandChange(object sender, EventArgs e)
        {
            ButtonItem[] mruButton = new ButtonItem[] { mruButton1, mruButton2, mruButton3, mruButton4, mruButton5 };
            for (int i = 0; i < mruList.GetMaxFileCount(); i++)
            {
                if (i < mruList.GetFileCount())
                {
                    mruButton[i].Text = string.Format("&{0}. {1}", i + 1, Path.GetFileName(mruList.GetFilePath(i)));
                    mruButton[i].Tooltip = string.Format(MMO.Properties.Resources.MruToolTipFormat, mruList.GetFilePath(i));
                    mruButton[i].Visible = true;
                }
                else
                {
                    mruButton[i].Visible = false;
                }
            }
        }

        /// <summary>
        /// The clicked button's position in the same five-button order picks the recent entry; a
        /// position past the list's count does nothing.
        /// </summary>
        private void mruButton_Click(object sender, EventArgs e)
        {
            ButtonItem[] mruButton = new ButtonItem[] { mruButton1, mruButton2, mruButton3, mruButton4, mruButton5 };
            for (int i = 0; i < mruButton.Length; i++)
            {
                if (sender == mruButton[i])
                {
                    if (i < mruList.GetFileCount())
                    {
                        OpenFile(mruList.GetFilePath(i));
                    }
                }
            }
        }

        /// <summary>
        /// Opens a map and its raw data, rebuilds the tree and list, and sets the buttons. If the
        /// map or its coordinate system cannot be read, both the map and raw data are emptied, the
        /// path leaves the recent list and every map button is disabled.
        /// </summary>
        private void OpenFile(string filePath)
        {
            bool ok = false;
            // The selection is cleared before Open, so the property grid never holds a feature of
            // the map being replaced.
            SelectFeature(null, -1);

            if (map.Open(filePath))
            {
                // The coordinate system must parse, unless the map has no layers yet, which is the
                // state of a map just created.
                if (coordSystem.SetFromWKT(map.GetCoordSystemWkt()))
                {
                    // use first valid map coord system
                    map.SetCoordSystemName(coordSystem.IsLatLon() ? coordSystem.GetDatumName() : coordSystem.GetSystemName(),
                                           coordSystem.GetVerticalDatumName());
                    // Static so every layer converts between screen and map coordinates the same
                    // way; mapView_MouseMove reads it to choose a latitude/longitude or an
                    // easting/northing display.
                    MapLayer.isLatLon = coordSystem.IsLatLon();
                    // Inverting meters-to-units gives the size of one unit in meters, 0.3048 for
                    // feet.
                    MapLayer.unitsToMeters = 1.0 / coordSystem.MetersToUnits(1.0);
                    ok = true;
                }
                else if (map.GetLayerCount() == 0)
                {
                    // Valid setup for empty map, at map creation time
                    ok = true;
                }
            }

            // From here, both a map with a valid coordinate system and a map with no layers yet
            // are treated the same way.
            if (ok)
            {
                string rawDataFolderPath = Path.Combine(MapFolderPath, RawDataFolderName);
                string rawFilePath = Path.Combine(rawDataFolderPath, MapFileNameWithoutExtension + ".raw");
                // The raw file is looked for first in the raw data folder, then in the map folder,
                // where it is moved; if neither exists an empty one is created.
                if (File.Exists(rawFilePath))
                {
                    rawDataFiles.Load(rawFilePath);
                }
                else
                {
                    rawFilePath = Path.Combine(MapFolderPath, MapFileNameWithoutExtension + ".raw");
                    if (File.Exists(rawFilePath))
                    {
                        rawDataFiles.Load(rawFilePath);
                        // The move copies the files to the raw data folder and reloads the
                        // collection from there only if every copy works. Otherwise the collection
                        // keeps the path it was just read from, and RawDataFolderPath still
                        // returns the map folder.
                        TryMoveRawDataToGpsFolder();
                    }
                    else
                    {
                        // A fresh collection, rather than a cleared one, makes sure no entry of
                        // the previous map survives.
                        rawDataFiles = new RawDataFileCollection();
                        if (!Directory.Exists(rawDataFolderPath))
                        {
                            Directory.CreateDirectory(rawDataFolderPath);
                        }
                        rawFilePath = Path.Combine(rawDataFolderPath, MapFileNameWithoutExtension + ".raw");
                        rawDataFiles.Save(rawFilePath);
                    }
                }

                PopulateMapLayerTreeView();
                PopulateRawDataListView();
                mapView.ZoomToFit();
                SelectMapLayerTreeViewItem(map);
                mapLayersTreeView.Select();

                // Added only after a successful open; the failure branch below removes the path
                // instead.
                mruList.Add(filePath);

                addLayersButton.Enabled = true;
                exportButton.Enabled = (map.GetLayerCount() > 0);
                addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                // Reference data needs a rover file and processing needs both, so these buttons
                // follow the same rules after every change.
                addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                // Undo is offered when the vectors shape file exists in the map folder, which is
                // what PostProcessingDone checks.
                undoProcessButton.Enabled = PostProcessingDone();
            }
            else
            {
                MessageBoxEx.Show(string.Format(MMO.Properties.Resources.FailedToOpenMapFormat, filePath));
                map.Clear();
                rawDataFiles.Clear();
                PopulateMapLayerTreeView();
                PopulateRawDataListView();
                mapView.ZoomToFit();
                mruList.Remove(filePath);
                addLayersButton.Enabled = false;
                exportButton.Enabled = false;
                addRoverDataButton.Enabled = false;
                addReferenceDataButton.Enabled = false;
                startProcessButton.Enabled = false;
                undoProcessButton.Enabled = false;
            }
        }

        // Moves the raw data of the "old" map structure (GNSS Raw Data folder didn't exist, all raw data was directly saved in the map folder)
        private bool TryMoveRawDataToGpsFolder()
        {
            // Captured once; it depends only on the map file path, which the move never changes.
            string oldMapFolder = MapFolderPath;

            // Only a raw file that sits directly in the map folder, the old layout, is moved; any
            // other location is left alone.
            if (!string.Equals(oldMapFolder, Path.GetDirectoryName(rawDataFiles.RawFilePath), StringComparison.InvariantCultureIgnoreCase))
            {
                // This raw data does not belong to the current map folder
                return false;
            }

            // Collects the raw file and, for each entry, its post-processing file together with
            // whichever source and companion files exist next to it.
            List<string> pathsList = new List<string>();

            pathsList.Add(rawDataFiles.RawFilePath);     // raw file proper

            foreach (RawDataFile rd in rawDataFiles)
            {
                // raw (binary) file
                pathsList.Add(Path.Combine(oldMapFolder, rd.PostProcessingFileName));

                // source file
                string source = Path.Combine(oldMapFolder, rd.FileName);
                if (File.Exists(source))
                {
                    pathsList.Add(source);
                }

                // The companion files depend on the source format. Formats not listed here bring
                // only their source and post-processing files.
                switch (rd.SourceFileFormat)
                {
                case RawDataFile.FileFormatType.SIRF:
                    // corrected file
                    source = Path.Combine(oldMapFolder, Path.GetFileNameWithoutExtension(rd.FileName) + ".crw");
                    if (File.Exists(source))
                    {
                        pathsList.Add(source);
                    }
                    break;
                case RawDataFile.FileFormatType.RINEX:
                    // stream files
                    char[] streams = new char[] { 'n', 'm', 'g', 'l', 'p', 'h', 'b', 'c', 's' };
                    // For an observation file 'base0010.10o', this looks for 'base0010.10n',
                    // 'base0010.10m', 'base0010.10g' and so on, one per stream letter.
                    foreach (char t in streams)
                    {
                        // RINEX companion files are found by swapping the 'o' in the observation
                        // file's extension for each stream letter.
                        source = Path.Combine(oldMapFolder, Path.GetFileNameWithoutExtension(rd.FileName) + Path.GetExtension(rd.FileName).ToLower().Replace('o', t));
                        if (File.Exists(source))
                        {
                            pathsList.Add(source);
                        }
                    }
                    break;
                case RawDataFile.FileFormatType.ASHTECH:
                    // parsed files
                    string[] parsedFilePrefixes = new string[] { "P", "E", "D", "M", "S", "W" };
                    // A source named 'RABCD.123' is paired with 'PABCD.123', 'EABCD.123',
                    // 'DABCD.123' and the rest, one per prefix.
                    foreach (string t in parsedFilePrefixes)
                    {
                        // The parsed files share the name of the source file but with a different
                        // first character.
                        source = Path.Combine(oldMapFolder, t + Path.GetFileName(rd.FileName).Substring(1));
                        if (File.Exists(source))
                        {
                            pathsList.Add(source);
                        }
                    }
                    break;
                // The companion file is the source name with its first character replaced by 'a'.
                case RawDataFile.FileFormatType.ATOM:
                    // PBR file
                    source = Path.Combine(oldMapFolder, "a" + Path.GetFileName(rd.FileName).Substring(1));
                    if (File.Exists(source))
                    {
                        pathsList.Add(source);
                    }
                    break;
                }
            }

            string newDataFolder = Path.Combine(MapFolderPath, RawDataFolderName);
            if (!Directory.Exists(newDataFolder))
            {
                Directory.CreateDirectory(newDataFolder);
            }

            // Files are copied first and deleted only after the copied raw file loads, so an error
            // part way through leaves the originals in place.
            bool overwrite = true;
            foreach (string path in pathsList)
            {
                try
                {
                    // The first failed copy stops the move; the files already copied stay in the
                    // new folder.
                    File.Copy(path, Path.Combine(newDataFolder, Path.GetFileName(path)), overwrite);
                }
                catch
                {
                    return false;
                }
            }

            // The copied raw file is loaded, so the collection's path points at the new folder
            // before any original is deleted.
            string newRawFilePath = Path.Combine(newDataFolder, MapFileNameWithoutExtension + ".raw");
            if (!rawDataFiles.Load(newRawFilePath))
            {
                return false;
            }

            // Delete errors are ignored; a file that cannot be deleted simply stays in the map
            // folder as well as in the new folder.
            foreach (string path in pathsList)
            {
                try
                {
                    File.Delete(path);
                }
                catch
                {
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the map to its own path. It is called after every change to the layer set, so the
        /// map file always lists the layers in the tree.
        /// </summary>
        private void saveMapFile()
        {
            map.Save(map.MapFilePath);
        }

        /// <summary>
        /// Writes the collection to '&lt;raw data folder&gt;\&lt;map name&gt;.raw', the same name
        /// OpenFile looks for first.
        /// </summary>
        public void saveRawFile()
        {
            string rawFilePath = Path.Combine(RawDataFolderPath, MapFileNameWithoutExtension + ".raw");
            rawDataFiles.Save(rawFilePath);
        }

        /// <summary>
        /// The options dialog edits the quality thresholds. On OK, the good and bad vector layers
        /// are rebuilt with the new thresholds, and the map is saved and redrawn only when a vector
        /// file exists.
        /// </summary>
        private void optionsButton_Click(object sender, EventArgs e)
        {
            OptionsForm form = new OptionsForm();
            form.qc = qc;
            if (form.ShowDialog() == DialogResult.OK)
            {
                qc = form.qc;
                if (CheckPostProcessingVectorQuality())
                {
                    saveMapFile();
                    PopulateMapLayerTreeView();
                    mapView.ZoomToFit();
                }
            }
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            AboutBox form = new AboutBox();
            form.ShowDialog();
        }

        /// <summary>
        /// Layers and maps with an empty name appear under the localized Untitled text.
        /// </summary>
        public static string LayerName(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return MMO.Properties.Resources.Untitled;
            return layerName;
        }

        /// <summary>
        /// Rebuilds the tree from scratch after any change to the layer set, so node order and
        /// image indices always follow the map's layer order.
        /// </summary>
        public void PopulateMapLayerTreeView()
        {
            mapLayersTreeView.Nodes.Clear();

            int imgIndex;

            // The first image is the map icon; all the layer images after it are rebuilt so that
            // image index i+1 matches layer i.
            for (imgIndex = 1; imgIndex < mapImageList.Images.Count; )
                mapImageList.Images.RemoveAt(imgIndex);

            TreeNode root = new TreeNode();
            root.Text = LayerName(MapFileNameWithoutExtension);
            // The check states are set before the nodes join the tree view, so AfterCheck does not
            // fire and layer visibility is not touched while the tree is built.
            root.Checked = true;
            root.ImageIndex = root.SelectedImageIndex = 0;
            root.Tag = map;

            imgIndex = 1;
            for (int i = 0; i < map.GetLayerCount(); i++)
            {
                TreeNode node = new TreeNode();
                node.Text = LayerName(map.GetLayer(i).GetName());
                node.Checked = map.GetLayer(i).isVisible;

                mapImageList.Images.Add(map.GetLayer(i).GetLayerImage());
                node.ImageIndex = node.SelectedImageIndex = imgIndex++;
                node.Tag = map.GetLayer(i);
                root.Nodes.Add(node);
            }
            mapLayersTreeView.Nodes.Add(root);
            mapLayersTreeView.ExpandAll();
        }

        /// <summary>
        /// Matches a node by object reference, the root first and then its direct children. A null
        /// tag or an object that is not in the tree leaves the selection unchanged. Setting
        /// SelectedNode raises AfterSelect, which puts the object into the property grid.
        /// </summary>
        public void SelectMapLayerTreeViewItem(object tag)
        {
            if (mapLayersTreeView.Nodes.Count > 0)
            {
                TreeNode root = mapLayersTreeView.Nodes[0];
                if (root.Tag == tag)
                {
                    mapLayersTreeView.SelectedNode = root;
                    return;
                }
                foreach (TreeNode node in root.Nodes)
                {
                    if (node.Tag == tag)
                    {
                        mapLayersTreeView.SelectedNode = node;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds only the layer images and keeps the nodes, so a style change updates the icons
        /// without losing the selection. It relies on image i+1 still belonging to layer i, as
        /// PopulateMapLayerTreeView set them.
        /// </summary>
        public void RefreshMapLayerTreeViewImages()
        {
            for (int imgIndex = 1; imgIndex < mapImageList.Images.Count; )
                mapImageList.Images.RemoveAt(imgIndex);

            for (int i = 0; i < map.GetLayerCount(); i++)
                mapImageList.Images.Add(map.GetLayer(i).GetLayerImage());

            mapLayersTreeView.Refresh();
        }

        /// <summary>
        /// Checking the root sets each child, which raises AfterCheck once for every child, so each
        /// layer's visibility is updated through the second branch.
        /// </summary>
        private void mapLayersTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                foreach (TreeNode child in e.Node.Nodes)
                {
                    child.Checked = e.Node.Checked;
                }
            }
            else if (e.Node.Tag != null && e.Node.Tag.GetType().IsSubclassOf(typeof(MapLayer)))
            {
                // IsSubclassOf only accepts tags whose type derives from MapLayer.
                MapLayer layer = (MapLayer)e.Node.Tag;
                layer.isVisible = e.Node.Checked;

                // Hiding the layer of the selected feature clears the selection.
                if (!layer.isVisible && selectedFeature.layer == layer)
                {
                    SelectFeature(null, -1);
                }

                // When the root is toggled, the view is redrawn once for every child.
                mapView.Refresh();
            }
        }

        /// <summary>
        /// When the tree gets focus, the property grid switches from a feature back to the selected
        /// node's map or layer.
        /// </summary>
        private void mapLayersTreeView_Enter(object sender, EventArgs e)
        {
            // Make sure no feature is selected
            SelectFeature(null, -1);

            TreeNode node = mapLayersTreeView.SelectedNode;
            if (node != null)
            {
                object tag = node.Tag;
                removeLayerButton.Enabled = (tag is MapLayer);
                propertyGrid.SelectedObject = tag;
            }
        }

        /// <summary>
        /// Removal is offered only for layer nodes; the root map node cannot be removed.
        /// </summary>
        private void mapLayersTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;

            object tag = node.Tag;
            removeLayerButton.Enabled = (tag is MapLayer);
            // (emptied first: Mono's grid ignores the same object set again)
            propertyGrid.SelectedObject = null;
            propertyGrid.SelectedObject = tag;
        }

        /// <summary>
        /// The remove button is enabled only while the tree has focus, and Enter and AfterSelect
        /// set it again.
        /// </summary>
        private void mapLayersTreeView_Leave(object sender, EventArgs e)
        {
            removeLayerButton.Enabled = false;
        }

        /// <summary>
        /// Delete in the tree acts like the remove button on the selected node.
        /// </summary>
        private void mapLayersTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                removeLayerButton_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the selected layer from the map, clears any selection or grid that pointed at
        /// it, saves the map and rebuilds the tree. The selection moves to the following layer.
        /// Unlike RemovePostProcessingLayer, this method deletes no files itself.
        /// </summary>
        private void removeLayerButton_Click(object sender, EventArgs e)
        {
            TreeNode node = mapLayersTreeView.SelectedNode;
            if (node != null)
            {
                object tag = node.Tag;
                if (tag is MapLayer)
                {
                    object newTag = null;
                    TreeNode parent = node.Parent;
                    if (parent != null)
                    {
                        // The next layer is remembered before removal so that the selection can
                        // move to it.
                        int nextIndex = parent.Nodes.IndexOf(node) + 1;
                        if (nextIndex < parent.Nodes.Count)
                        {
                            newTag = parent.Nodes[nextIndex].Tag;
                        }
                    }

                    map.RemoveLayer(tag as MapLayer);
                    if (selectedFeature.layer == tag)
                    {
                        SelectFeature(null, -1);
                    }
                    if (propertyGrid.SelectedObject == tag)
                    {
                        propertyGrid.SelectedObject = null;
                    }

                    saveMapFile();
                    PopulateMapLayerTreeView();
                    // newTag is null when the last layer was removed, in which case no node is
                    // selected.
                    SelectMapLayerTreeViewItem(newTag);
                    mapView.ZoomToFit();

                    // Removing the last layer disables export and rover import, and therefore
                    // reference import and processing as well.
                    exportButton.Enabled = (map.GetLayerCount() > 0);
                    addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                    addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                    startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                }
            }
        }

        /// <summary>
        /// Returns the map file path for the root, the layer's file path for a layer, and an empty
        /// string for anything else.
        /// </summary>
        private string GetToolTipText(object tag)
        {
            if (tag != null)
            {
                if (tag is Map)
                {
                    return ((Map)tag).MapFilePath;
                }
                else if (tag is MapLayer)
                {
                    return ((MapLayer)tag).GetFilePath();
                }
            }
            return "";
        }

        /// <summary>
        /// The tooltip is set again only when its text changes, so moving within one node does not
        /// restart it.
        /// </summary>
        private void mapLayersTreeView_MouseMove(object sender, MouseEventArgs e)
        {
            TreeNode node = mapLayersTreeView.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if (node.Tag != null)
                {
                    String toolTipText = GetToolTipText(node.Tag);
                    if (toolTipText != toolTip1.GetToolTip(mapLayersTreeView))
                    {
                        toolTip1.SetToolTip(mapLayersTreeView, toolTipText);
                    }
                }
                else
                {
                    toolTip1.SetToolTip(mapLayersTreeView, "");
                }
            }
            else
            {
                toolTip1.SetToolTip(mapLayersTreeView, "");
            }
        }

        /// <summary>
        /// Adds one row per raw file in collection order, with times converted to local time. The
        /// fifth cell holds a single space because DrawSubItem paints that column.
        /// </summary>
        private void PopulateRawDataListView()
        {
            rawDataListViewEx.Items.Clear();

            foreach (RawDataFile rd in rawDataFiles)
            {
                ListViewItem item = new ListViewItem(new string[]
                                {
                                    Path.GetFileName(rd.FileName),
                                    rd.StartTime.ToLocalTime().ToString(),
                                    rd.EndTime.ToLocalTime().ToString(),
                                    rd.Measurements,
                                    " "
                                });

                // Image 1 is the rover icon and image 0 the reference icon, as keyed in
                // rawDataImageList.
                if (rd.FileType == RawDataFile.DataType.Rover)
                {
                    item.ImageIndex = 1;
                }
                else
                {
                    item.ImageIndex = 0;
                }

                item.Tag = rd;
                rawDataListViewEx.Items.Add(item);
            }
        }

        /// <summary>
        /// Matches by reference and selects only the first match; because the list allows a single
        /// selection, any earlier selection is dropped.
        /// </summary>
        public void SelectRawDataListViewItem(object tag)
        {
            foreach (ListViewItem item in rawDataListViewEx.Items)
            {
                if (item.Tag == tag)
                {
                    item.Selected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Paints a time bar in the last column for each file. The bar's left edge and width are
        /// the file's start offset and duration as shares of the whole collection's time range,
        /// with 5 px margins; rovers are blue and references orange-yellow. Other columns are not
        /// painted here.
        /// </summary>
        private void rawDataListViewEx_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == 4)
            {
                if (e.Item.Tag != null && e.Item.Tag.GetType() == typeof(RawDataFile))
                {
                    RawDataFile rd = (RawDataFile)e.Item.Tag;

                    DateTime rdStart = rd.StartTime;
                    DateTime rdEnd = rd.EndTime;
                    TimeSpan rdSpan = rdEnd - rdStart;

                    DateTime rwStart = rawDataFiles.StartTime;
                    DateTime rwEnd = rawDataFiles.EndTime;
                    TimeSpan rwSpan = rwEnd - rwStart;

                    // Zero-length spans are skipped, which also keeps the division by the total
                    // span from dividing by zero.
                    if (rdSpan.TotalSeconds > 0 && rwSpan.TotalSeconds > 0)
                    {
                        TimeSpan rdDelta = rdStart - rwStart;

                        int x = e.Bounds.Left + 5;
                        int w = e.Bounds.Width - 10;

                        // The bar is placed by its share of the whole time range of the raw data;
                        // a file starting 1 h into a 4 h range in a 200 px column starts 50 px in.
                        Rectangle rect = new Rectangle(x + (int)(rdDelta.TotalSeconds * w / rwSpan.TotalSeconds), e.Bounds.Top, (int)(rdSpan.TotalSeconds * w / rwSpan.TotalSeconds), e.Bounds.Height);
                        // The bar is shrunk by 1 px on each side and by a quarter of its height at
                        // top and bottom, so a 20 px row gets a 10 px bar.
                        rect.Inflate(-1, -rect.Height / 4);
                        // Very short files are still drawn at least 2 px wide.
                        rect.Width = Math.Max(2, rect.Width);

                        if (rd.FileType == RawDataFile.DataType.Rover)
                        {
                            // SetSigmaBellShape(0.5f, 0.8f) places the gradient's end color at
                            // mid-height and fades it toward both edges.
                            LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Blue, Color.LightBlue, LinearGradientMode.Vertical);
                            brush.SetSigmaBellShape(0.5f, 0.8f);
                            e.Graphics.FillRectangle(brush, rect);
                            brush.Dispose();
                        }
                        else
                        {
                            LinearGradientBrush brush = new LinearGradientBrush(rect, Color.FromArgb(255, 200, 100), Color.FromArgb(255, 255, 128), LinearGradientMode.Vertical);
                            brush.SetSigmaBellShape(0.5f, 0.8f);
                            e.Graphics.FillRectangle(brush, rect);
                            brush.Dispose();
                        }

                        // The black outline is drawn after the fill so it stays visible.
                        e.Graphics.DrawRectangle(Pens.Black, rect);
                    }
                }
            }
        }

        /// <summary>
        /// When the list gets focus, any map feature selection is dropped and the grid shows the
        /// selected raw file.
        /// </summary>
        private void rawDataListViewEx_Enter(object sender, EventArgs e)
        {
            // Make sure no feature is selected
            SelectFeature(null, -1);

            if (rawDataListViewEx.SelectedItems.Count > 0)
            {
                removeRawDataButton.Enabled = true;
                propertyGrid.SelectedObject = rawDataListViewEx.SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// The remove icon follows the type of the selected file. The cast relies on every item's
        /// Tag being a RawDataFile, as PopulateRawDataListView sets it.
        /// </summary>
        private void rawDataListViewEx_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (rawDataListViewEx.SelectedItems.Count > 0)
            {
                RawDataFile file = (RawDataFile)rawDataListViewEx.SelectedItems[0].Tag;
                if (file.FileType == RawDataFile.DataType.Reference)
                {
                    removeRawDataButton.Image = MMO.Properties.Resources.RemoveReferenceData; 
                }
                else
                {
                    removeRawDataButton.Image = MMO.Properties.Resources.RemoveRoverData; 
                }
                removeRawDataButton.Enabled = true;
                propertyGrid.SelectedObject = rawDataListViewEx.SelectedItems[0].Tag;
            }
            else
            {
                removeRawDataButton.Enabled = false;
            }
        }

        private void rawDataListViewEx_Leave(object sender, EventArgs e)
        {
            removeRawDataButton.Enabled = false;
        }

        /// <summary>
        /// Delete in the list acts like the remove button.
        /// </summary>
        private void rawDataListViewEx_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                removeRawDataButton_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the selected files from the collection only, saves the raw file and rebuilds the
        /// list, then moves the selection to a neighboring row.
        /// </summary>
        private void removeRawDataButton_Click(object sender, EventArgs e)
        {
            if (rawDataListViewEx.SelectedItems.Count > 0)
            {
                // Captured before the list is rebuilt; for example, removing item 2 of 3 leaves
                // two items, and Math.Min then reselects index 1, the new last item.
                int index = rawDataListViewEx.SelectedIndices[0];

                foreach (ListViewItem item in rawDataListViewEx.SelectedItems)
                {
                    rawDataFiles.Remove((RawDataFile)item.Tag);
                }

                saveRawFile();
                PopulateRawDataListView();

                // The selection moves to the item that now sits at the removed index, or to the
                // new last item.
                index = Math.Min(index, rawDataListViewEx.Items.Count - 1);
                if (index >= 0)
                    rawDataListViewEx.Items[index].Selected = true;
                else
                {
                    propertyGrid.SelectedObject = null;
                    removeRawDataButton.Enabled = false;
                }

                // Removing the last rover disables reference import and processing; removing the
                // last reference disables only processing.
                addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
            }
        }

        /// <summary>
        /// A layer's style changed: the map and the tree icons are redrawn.
        /// </summary>
        private void mapLayer_SettingsChanged(object sender, EventArgs e)
        {
            mapView.Refresh();
            RefreshMapLayerTreeViewImages();
        }

        private void map_UnitsChanged(object sender, EventArgs e)
        {
            mapView.Refresh();
        }

        /// <summary>
        /// While a feature is selected the status bar keeps its coordinates, so the idle text is
        /// restored only when nothing is selected.
        /// </summary>
        private void mapView_MouseLeave(object sender, EventArgs e)
        {
            if (!selectedFeature.IsValid)
            {
                statusLabel.Text = MMO.Properties.Resources.Ready;
            }
        }

        /// <summary>
        /// With no selection, the status bar follows the cursor, converted from screen to map
        /// coordinates through MapLayer's shared transform; latitude is taken from y and longitude
        /// from x.
        /// </summary>
        private void mapView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!selectedFeature.IsValid)
            {
                MapPoint mp = new MapPoint();
                MapLayer.ScreenToLayer(e.Location, ref mp);

                if (MapLayer.isLatLon)
                {
                    LatitudeConverter latConv = new LatitudeConverter();
                    LongitudeConverter lonConv = new LongitudeConverter();
                    statusLabel.Text = string.Format("{0}: {1} - {2}: {3}",
                                                     MMO.Properties.Resources.Latitude, latConv.ConvertToString(mp.y),
                                                     MMO.Properties.Resources.Longitude, lonConv.ConvertToString(mp.x));
                }
                else
                {
                    DistanceConverter conv = new DistanceConverter();
                    statusLabel.Text = string.Format("{0}: {1} - {2}: {3}",
                                                     MMO.Properties.Resources.Easting, conv.ConvertToString(mp.x),
                                                     MMO.Properties.Resources.Northing, conv.ConvertToString(mp.y));
                }
            }
        }

        /// <summary>
        /// Shows the point of the selected feature at the slider's index, with its height, and
        /// redraws the map. Nothing changes when that point cannot be read. SelectFeature also
        /// calls this directly to show the coordinates of a single-point feature.
        /// </summary>
        private void statusSlider_ValueChanged(object sender, EventArgs e)
        {
            // Update the collected value
            selectedFeature.pointIndex = statusSlider.Value;

            double x = 0.0;
            double y = 0.0;
            double z = 0.0;

            if (selectedFeature.GetCurrentPoint(ref x, ref y, ref z))
            {
                // The slider has been moved
                if (MapLayer.isLatLon)
                {
                    LatitudeConverter latConv = new LatitudeConverter();
                    LongitudeConverter lonConv = new LongitudeConverter();
                    // The height is shown with the distance converter in lat/lon maps too, since
                    // only the horizontal position is angular.
                    DistanceConverter hConv = new DistanceConverter();
                    statusLabel.Text = string.Format("{0}: {1} - {2}: {3} - {4}: {5}",
                                                        MMO.Properties.Resources.Latitude, latConv.ConvertToString(y),
                                                        MMO.Properties.Resources.Longitude, lonConv.ConvertToString(x),
                                                        MMO.Properties.Resources.Height, hConv.ConvertToString(z));
                }
                else
                {
                    DistanceConverter conv = new DistanceConverter();
                    statusLabel.Text = string.Format("{0}: {1} - {2}: {3} - {4}: {5}",
                                                        MMO.Properties.Resources.Easting, conv.ConvertToString(x),
                                                        MMO.Properties.Resources.Northing, conv.ConvertToString(y),
                                                        MMO.Properties.Resources.Height, conv.ConvertToString(z));
                }

                mapView.Refresh();
            }
        }

        /// <summary>
        /// Creates an empty point layer at the chosen path. For the first layer of a map, the user
        /// must confirm a coordinate system; cancelling creates nothing. The line and polygon
        /// handlers below follow the same steps with another geometry.
        /// </summary>
        private void createPointShapeFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog form = new SaveFileDialog();
            form.Filter = MMO.Properties.Resources.PointShapeFileFilter.TrimEnd(new char[] {'|'});
            form.InitialDirectory = MapFolderPath;

            if (form.ShowDialog() == DialogResult.OK)
            {
                if (map.GetLayerCount() == 0)
                {
                    CoordinateSystemForm csForm = new CoordinateSystemForm(coordSystem);
                    if (csForm.ShowDialog() != DialogResult.OK) { return; }
                    InitMapCoordSystem();
                }

                // FilterIndex starts at 1, so 2 is the second entry of the filter resource; it
                // makes a layer with heights, and any other entry makes a 2D layer.
                Dimension dimension = (form.FilterIndex == 2) ? Dimension.MAP_2D3D : Dimension.MAP_2D;
                MapLayer layer = map.AddNewLayer(form.FileName, GeometryType.GEOMETRY_POINT, dimension);
                if (layer != null)
                {
                    saveMapFile();
                    PopulateMapLayerTreeView();
                    mapView.ZoomToFit();
                    SelectMapLayerTreeViewItem(layer);
                    mapLayersTreeView.Select();
                    // The attribute editor opens right after creation so fields can be defined
                    // before any feature is collected.
                    doEditAttributes(layer);

                    // The first layer of a map enables export and rover import, and, once the raw
                    // files exist, reference import and processing.
                    exportButton.Enabled = (map.GetLayerCount() > 0);
                    addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                    addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                    startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                }
                else
                {
                    MessageBoxEx.Show(string.Format(MMO.Properties.Resources.FailedToCreateFileFormat, form.FileName));
                }
            }
        }

        /// <summary>
        /// Same steps as point layer creation, with line geometry.
        /// </summary>
        private void createLineShapeFileButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog form = new SaveFileDialog();
            form.Filter = MMO.Properties.Resources.LineShapeFileFilter.TrimEnd(new char[] {'|'});
            form.InitialDirectory = MapFolderPath;

            if (form.ShowDialog() == DialogResult.OK)
            {
                if (map.GetLayerCount() == 0)
                {
                    CoordinateSystemForm csForm = new CoordinateSystemForm(coordSystem);
                    if (csForm.ShowDialog() != DialogResult.OK) { return; }
                    InitMapCoordSystem();
                }

                Dimension dimension = (form.FilterIndex == 2) ? Dimension.MAP_2D3D : Dimension.MAP_2D;
                MapLayer layer = map.AddNewLayer(form.FileName, GeometryType.GEOMETRY_LINE, dimension);
                if (layer != null)
                {
                    saveMapFile();
                    PopulateMapLayerTreeView();
                    mapView.ZoomToFit();
                    SelectMapLayerTreeViewItem(layer);
                    mapLayersTreeView.Select();
                    doEditAttributes(layer);

                    exportButton.Enabled = (map.GetLayerCount() > 0);
                    addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                    addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                    startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                }
                else
                {
                    MessageBoxEx.Show(string.Format(MMO.Properties.Resources.FailedToCreateFileFormat, form.FileName));
                }
            }
        }

        /// <summary>
        /// Same steps as point layer creation, with area geometry.
        /// </summary>
        private void createPolygonShapeFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog form = new SaveFileDialog();
            form.Filter = MMO.Properties.Resources.PolygonShapeFileFilter.TrimEnd(new char[] {'|'});
            form.InitialDirectory = MapFolderPath;

            if (form.ShowDialog() == DialogResult.OK)
            {
                if (map.GetLayerCount() == 0)
                {
                    CoordinateSystemForm csForm = new CoordinateSystemForm(coordSystem);
                    if (csForm.ShowDialog() != DialogResult.OK) { return; }
                    InitMapCoordSystem();
                }

                Dimension dimension = (form.FilterIndex == 2) ? Dimension.MAP_2D3D : Dimension.MAP_2D;
                MapLayer layer = map.AddNewLayer(form.FileName, GeometryType.GEOMETRY_AREA, dimension);
                if (layer != null)
                {
                    saveMapFile();
                    PopulateMapLayerTreeView();
                    mapView.ZoomToFit();
                    SelectMapLayerTreeViewItem(layer);
                    mapLayersTreeView.Select();
                    doEditAttributes(layer);

                    exportButton.Enabled = (map.GetLayerCount() > 0);
                    addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                    addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                    startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                }
                else
                {
                    MessageBoxEx.Show(string.Format(MMO.Properties.Resources.FailedToCreateFileFormat, form.FileName));
                }
            }
        }

        /// <summary>
        /// Opens the attribute editor for a vector layer; other layer types are ignored. The
        /// predefined name list is static and shared, so it is cleared and refilled on each call:
        /// picture, sound and time for every layer, length for lines, and perimeter and area for
        /// areas. These are the names UpdateAreasAndLengths looks for.
        /// </summary>
        private void doEditAttributes(MapLayer layer)
        {
            if (layer is VectorLayer)
            {
                VectorLayer vectorLayer = (VectorLayer)layer;

                LayerAttributesForm attForm = new LayerAttributesForm();
                attForm.AttributeCollection = vectorLayer.LayerAttributes;

                VectorLayer.MapLayerAttributeName.predefinedValues.Clear();
                VectorLayer.MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Picture);
                VectorLayer.MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Sound);
                VectorLayer.MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Time);
                switch (attForm.AttributeCollection.GetLayerGeometryType())
                {
                    case GeometryType.GEOMETRY_LINE:
                        VectorLayer.MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Length);
                        break;
                    case GeometryType.GEOMETRY_AREA:
                        VectorLayer.MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Perimeter);
                        VectorLayer.MapLayerAttributeName.predefinedValues.Add(Properties.Resources.Area);
                        break;
                }

                if (attForm.ShowDialog() == DialogResult.OK)
                {
                    attForm.AttributeCollection.Save();
                }
            }
        }

        /// <summary>
        /// Adds existing layer files. The first layer of an empty map sets the coordinate system. A
        /// later layer with no system, or with a different one, needs confirmation, and the default
        /// answer is No. Declined layers are removed, files that fail to open are reported, and the
        /// loop moves on.
        /// </summary>
        private void importLayersButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog form = new OpenFileDialog();
            form.Filter = MMO.Properties.Resources.LayerFilesFilter.TrimEnd(new char[] { '|' });
            form.Multiselect = true;
            form.InitialDirectory = MapFolderPath;
            if (form.ShowDialog() == DialogResult.OK)
            {
                MapLayer lastAddedLayer = null;

                foreach (string s in form.FileNames)
                {
                    MapLayer layer = map.AddLayer(s);
                    if (layer != null)
                    {
                        string layerWkt = layer.GetCoordSystemWkt();
                        // A count of 1 means this file became the map's first layer.
                        if (map.GetLayerCount() == 1)
                        {
                            if (layerWkt.Length != 0)
                            {
                                // The first layer's coordinate system starts the map's system,
                                // which the user then confirms; cancelling removes the layer and
                                // stops the import.
                                coordSystem.SetFromWKT(layerWkt, true); // don't override current proj
                            }
                            CoordinateSystemForm csForm = new CoordinateSystemForm(coordSystem);
                            if (csForm.ShowDialog() != DialogResult.OK)
                            {
                                map.RemoveLayer(layer);
                                // Returning here skips the rest of the selected files, and the map
                                // is not saved.
                                return;
                            }
                            InitMapCoordSystem();
                        }
                        else if (string.IsNullOrEmpty(layerWkt))
                        {
                            DialogResult rc = MessageBoxEx.Show(string.Format(MMO.Properties.Resources.CoordSystemUnknownAreYouSure, layer.GetName()),
                                            this.Text,
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Warning,
                                            MessageBoxDefaultButton.Button2 );

                            if (rc != DialogResult.Yes)
                            {
                                map.RemoveLayer(layer);
                                mapView.Refresh();
                                continue;
                            }
                        }
                        else if (!coordSystem.Compare(layerWkt))
                        {
                            DialogResult rc = MessageBoxEx.Show(string.Format(MMO.Properties.Resources.CoordSystemMismatchAreYouSure, layer.GetName()),
                                            this.Text,
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Warning,
                                            MessageBoxDefaultButton.Button2 );

                            if (rc != DialogResult.Yes)
                            {
                                map.RemoveLayer(layer);
                                mapView.Refresh();
                                continue;
                            }
                        }

                        // Only accepted layers count; the last one accepted is selected after the
                        // loop.
                        lastAddedLayer = layer;
                    }
                    else
                    {
                        MessageBoxEx.Show(string.Format(MMO.Properties.Resources.FailedToOpenFileFormat, s));
                    }
                }

                // Nothing is saved or refreshed when every file was declined or failed.
                if (lastAddedLayer != null)
                {
                    saveMapFile();
                    PopulateMapLayerTreeView();
                    mapView.ZoomToFit();
                    SelectMapLayerTreeViewItem(lastAddedLayer);
                    mapLayersTreeView.Select();

                    exportButton.Enabled = (map.GetLayerCount() > 0);
                    addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                    addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                    startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                }
            }
        }

        /// <summary>
        /// Copies the confirmed coordinate system into the map as WKT and display name and into
        /// MapLayer's two static settings. OpenFile repeats the last three steps on open, because
        /// the map already holds its WKT.
        /// </summary>
        private void InitMapCoordSystem()
        {
            map.SetCoordSystemWkt(coordSystem.GetWkt());
            // Geographic systems are named by their datum and projected ones by their system name,
            // each followed by the vertical datum.
            map.SetCoordSystemName(coordSystem.IsLatLon() ? coordSystem.GetDatumName() : coordSystem.GetSystemName(), 
                                           coordSystem.GetVerticalDatumName() );
            MapLayer.isLatLon = coordSystem.IsLatLon();
            MapLayer.unitsToMeters = 1.0 / coordSystem.MetersToUnits(1.0);
        }

        /// <summary>
        /// The single place where the selection changes; a null layer with index -1 clears it. A
        /// valid feature replaces the grid contents and sets up the slider; clearing puts back the
        /// selected tree node's object and the localized ready text.
        /// </summary>
        public void SelectFeature(VectorLayer layer, int index)
        {
            selectedFeature.layer = layer;
            selectedFeature.index = index;
            selectedFeature.pointIndex = 0;

            if (selectedFeature.IsValid)
            {
                // display the attributes of the newly selected feature
                // (emptied first: Mono's grid ignores the same object set again)
                propertyGrid.SelectedObject = null;
                propertyGrid.SelectedObject = selectedFeature;

                int count = selectedFeature.PointCount;
                // Features with several points get a slider covering indices 0 to count-1; single
                // points have their coordinates shown at once.
                if (count > 1)
                {
                    // The feature contains several points, configure the slider to move through them
                    statusSlider.Value = statusSlider.Minimum = 0;
                    // A line of 5 points gets a slider running from 0 to 4.
                    statusSlider.Maximum = count - 1;
                    statusSlider.Visible = true;
                    statusBar.Refresh();
                }
                else
                {
                    // The feature is a point: hide the slider
                    statusSlider_ValueChanged(this, EventArgs.Empty);
                    statusSlider.Visible = false;
                    statusBar.Refresh();
                }
            }
            else
            {
                propertyGrid.SelectedObject = null;

                TreeNode node = mapLayersTreeView.SelectedNode;
                if (node != null)
                {
                    object tag = node.Tag;
                    if (tag != null)
                    {
                        propertyGrid.SelectedObject = tag;
                    }
                }

                statusLabel.Text = MMO.Properties.Resources.Ready;
                statusSlider.Visible = false;
                statusBar.Refresh();
            }
        }

        /// <summary>
        /// Imports each selected rover file into the raw data folder, sharing one progress window.
        /// Each success is saved and listed at once, so a later failure leaves the earlier files in
        /// place. Errors are reported together at the end.
        /// </summary>
        private void addRoverDataButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog form = new OpenFileDialog();
            form.Filter = MMO.Properties.Resources.RoverRawDataFilesFilter.TrimEnd(new char[] {'|'});
            form.Multiselect = true;
            form.InitialDirectory = RawDataFolderPath;

            if (form.ShowDialog() == DialogResult.OK)
            {
                RawDataProcessForm progressForm = new RawDataProcessForm();
                progressForm.Show (this);

                foreach (string fileName in form.FileNames)
                {
                    RawDataFile rd = new RawDataFile(fileName);
                    rd.SetRawDataManager(progressForm);
                    if (rd.Import(RawDataFolderPath))
                    {
                        // The stored path is made relative because the imported file now lives in
                        // the raw data folder.
                        rd.RemoveAbsolutePath();    // the file proper is located in the map folder, at the proper place (RawDataFolderPath)
                        rawDataFiles.Add(rd);
                        saveRawFile();
                        PopulateRawDataListView();
                        SelectRawDataListViewItem(rd);
                        rawDataListViewEx.Select();

                        addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                        addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                        startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
                    }
                }

                progressForm.ReportErrors();
                progressForm.Close();
            }
        }

        private void downloadReferenceDataButton_Click(object sender, EventArgs e)
        {
            // Find the selection
            RawDataFile rd = null;
            // A rover counts as selected only while the remove button is enabled, which means the
            // list has focus and a selected row.
            if (removeRawDataButton.Enabled && rawDataListViewEx.SelectedItems.Count > 0)
            {
                RawDataFile file = rawDataListViewEx.SelectedItems[0].Tag as RawDataFile;
                if (file.FileType == RawDataFile.DataType.Rover)
                {
                    rd = file;
                }
            }

            WebRawDataManager manager = new WebRawDataManager(webReferenceStationNetwork, coordSystem, RawDataFolderPath);
            foreach (RawDataFile f in rawDataFiles)
            {
                if (f.FileType == RawDataFile.DataType.Rover)
                {
                    WebRawDataObservation o = new WebRawDataObservation(f.FileName, f.StationName, new Position(f.X, f.Y, f.Z), f.StartTime, f.EndTime);
                    if (rd != null)
                    {   
                        // Only the rover the user selected is marked; with no rover selected, the
                        // selection state of each observation is left at its default.
                        o.Selected = (f == rd); // select the user selection
                    }
                    manager.AddSubmittedObservation(o);
                }
            }

            // With no rover files, the dialog is not shown.
            if (manager.SubmittedObservations.Count > 0)
            {
                WebRawDataForm webRawDataForm = new WebRawDataForm(manager);
                // Unit sizes in meters and unit symbols are passed so the dialog shows distances
                // in the map's short and long units.
                webRawDataForm.ShortDistanceToMeters = Map.ShortDistUnitsToMeters(1.0);
                webRawDataForm.ShortDistanceUnitSymbol = Map.GetShortDistUnitName();
                webRawDataForm.LongDistanceToMeters = Map.LongDistUnitsToMeters(1.0);
                webRawDataForm.LongDistanceUnitSymbol = Map.GetLongDistUnitName();

                if (webRawDataForm.ShowDialog() == DialogResult.OK)
                {
                    // Each output file of the download becomes a reference file, imported without
                    // copying.
                    foreach (WebRawDataOutputFile file in manager.OutputFiles)
                    {
                        AddReferenceRawData(new BaseReferenceStation(file.FileName), false);
                    }
                }
            }
        }

        /// <summary>
        /// Each chosen file becomes a base station and is imported with a copy into the raw data
        /// folder.
        /// </summary>
        private void importReferenceDataButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog form = new OpenFileDialog();
            form.Filter = MMO.Properties.Resources.ReferenceRawDataFilesFilter.TrimEnd(new char[] {'|'});
            form.Multiselect = true;
            form.InitialDirectory = RawDataFolderPath;

            if (form.ShowDialog() == DialogResult.OK)
            {
                foreach (string fileName in form.FileNames)
                {
                    AddReferenceRawData(new BaseReferenceStation(fileName), true);
                }
            }
        }

        /// <summary>
        /// Wraps a base station in a raw data file and imports it, either by copying into the raw
        /// data folder or in place. It then adds, saves, lists and selects it. Errors are reported
        /// only when the import fails, and each call opens its own progress window.
        /// </summary>
        private void AddReferenceRawData(BaseReferenceStation baseStation, bool copyToRawDataFolder)
        {
            if (baseStation == null)
                return;

            RawDataFile rd = new RawDataFile(baseStation);
            RawDataProcessForm progressForm = new RawDataProcessForm();
            rd.SetRawDataManager(progressForm);

            progressForm.Show (this);

            bool importResult = false;

            if (copyToRawDataFolder)
            {
                importResult = rd.Import(RawDataFolderPath);
            }
            else
            {
                importResult = rd.Import();
            }

            if (importResult)
            {
                // The stored path is made relative, as for rover files, so the entry resolves
                // against the raw data folder.
                rd.RemoveAbsolutePath();    // the file proper is located in the map folder, at the proper place (RawDataFolderPath)
                rawDataFiles.Add(rd);
                saveRawFile();
                PopulateRawDataListView();
                SelectRawDataListViewItem(rd);
                rawDataListViewEx.Select();

                addRoverDataButton.Enabled = (map.GetLayerCount() > 0);
                addReferenceDataButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0);
                startProcessButton.Enabled = (map.GetLayerCount() > 0) && (rawDataFiles.GetRoverFileCount() > 0) && (rawDataFiles.GetReferenceFileCount() > 0);
            }
            else
            {
                progressForm.ReportErrors();
            }
            progressForm.Close();
        }

        /// <summary>
        /// Runs post-processing. Each rover is solved against every reference that overlaps it in
        /// time, longest overlap first, and the vectors and events of every baseline that succeeds
        /// are gathered. Shape layers are then corrected, the vector layer is built, and the
        /// quality check and measurement update run.
        /// </summary>
        private void startProcessButton_Click(object sender, EventArgs e)
        {
            // Previous results are undone first so that processing always starts again from the
            // original shape files; if a layer cannot be restored, nothing is processed.
            if (!UndoPostProcessing()) { return; }  // get data back

            RawDataProcessForm progressForm = new RawDataProcessForm();
            // The form is kept in a field so that the quality check run below reuses it instead of
            // opening a second progress window.
            this.progressForm = progressForm;   // shared with the quality control
            progressForm.Show (this);

            VectorCollection solutions = new VectorCollection();
            EventCollection events = new EventCollection();

            ProcessOptions options = new ProcessOptions();
            options.RawDataFolder = RawDataFolderPath;

            foreach (RawDataFile rover in rawDataFiles.RoverFiles)
            {
                List<RawDataFile> references = new List<RawDataFile>();

                foreach (RawDataFile reference in rawDataFiles.ReferenceFiles)
                {
                    // Reference files that share no time with this rover are skipped. The others
                    // are inserted in order of decreasing overlap, so the reference with the
                    // longest common span is processed first; on equal overlap the newer one goes
                    // in front.
                    TimeSpan overlap = RawDataFile.GetCommonTimeSpan(rover, reference);
                    if (overlap > TimeSpan.Zero)
                    {
                        bool inserted = false;
                        // If overlaps of 2 h and 1 h are already listed, a new 1.5 h reference
                        // fails the test at index 0 and goes in at index 1, ahead of the 1 h one.
                        for (int i = 0; i < references.Count; i++)
                        {
                            if (overlap >= RawDataFile.GetCommonTimeSpan(rover, references[i]))
                            {
                                references.Insert(i, reference);
                                inserted = true;
                                break;
                            }
                        }
                        if (!inserted)
                        {
                            references.Add(reference);
                        }
                    }
                }

                if (references.Count > 0)
                {
                    foreach (RawDataFile reference in references)
                    {
                        // The rover reports its progress into this run's window.
                        rover.SetRawDataManager(progressForm);
                        VectorCollection vectors;
                        EventCollection baselineEvents;
                        // A baseline that fails is skipped, and the others still contribute their
                        // vectors and events.
                        if (PostProcessing.ProcessBaseline(reference, rover, options, out vectors, out baselineEvents))
                        {
                            solutions.AddRange(vectors);
                            events.AddRange(baselineEvents);
                        }
                    }
                }
            }

            if (solutions.Count > 0)
            {
                // Returns the vectors that matched a feature point; the corrected layer copies are
                // created along the way.
                VectorCollection usedSolutions = UpdatePostProcessingShapeLayers(solutions, events);

                MapLayer vectors = null;
                // With the registry switch set, every solution goes into the vector layer, which
                // is hidden when some solutions were used. Otherwise only the used solutions are
                // written, and the layer is taken back out of the map although its file stays on
                // disk for the quality check to read.
                if (SystemTestWantsAllResults())
                {                    
                    vectors = CreatePostProcessingVectorLayer(solutions, usedSolutions);
                    if ((vectors != null) && (usedSolutions.Count > 0))
                    {
                        vectors.isVisible = false;
                    }
                }
                else
                {
                    vectors = CreatePostProcessingVectorLayer(usedSolutions, usedSolutions);
                    if (vectors != null)
                    {
                        map.RemoveLayer(vectors);
                    }
                }

                if (vectors != null)
                {
                    if (usedSolutions.Count > 0)
                    {
                        // The quality check and the length and area update run only when at least
                        // one solution changed a feature.
                        CheckPostProcessingVectorQuality();
                        UpdateAreasAndLengths();
                    }

                    saveMapFile();
                    PopulateMapLayerTreeView();
                    mapView.ZoomToFit();
                }
            }

            progressForm.ReportErrors();
            progressForm.Close();

            this.progressForm = null;
            // Undo is enabled whenever the vector file is now on disk.
            undoProcessButton.Enabled = PostProcessingDone();
            // Selecting the same feature again refreshes the attributes shown, which may have
            // changed during processing.
            SelectFeature(selectedFeature.layer, selectedFeature.index); // bug #1220, refresh attributes display
        }

        /// <summary>
        /// The map is saved and redrawn even when a restore fails, because derived vector layers
        /// may already be gone; in that case the undo button stays enabled.
        /// </summary>
        private void undoProcessButton_Click(object sender, EventArgs e)
        {
            bool restored = UndoPostProcessing();

            saveMapFile();
            PopulateMapLayerTreeView();
            mapView.ZoomToFit();

            if (restored)
            {
                undoProcessButton.Enabled = false;

                SelectFeature(selectedFeature.layer, selectedFeature.index); // bug #1220, refresh attributes display
            }
        }

        /// <summary>
        /// The vector layers go first, then each shape layer is restored from backup, and only then
        /// are the final and post-processed copies of each layer removed and the source shown
        /// again.
        /// </summary>
        private bool UndoPostProcessing()
        {
            // Vectors.shp is kept on disk out of the map (for the quality check): open it so that
            // it is removed with its files.
            string vectorsFile = Path.Combine(MapFolderPath, MMO.Properties.Resources.Vectors + ".shp");
            if (PostProcessingDone() && map.GetLayer(vectorsFile) == null) { map.AddLayer(vectorsFile); }
            // Removal is by display name, and each call removes at most one layer with that name.
            RemovePostProcessingLayer(MMO.Properties.Resources.Vectors);
            RemovePostProcessingLayer(MMO.Properties.Resources.GoodVectors);
            RemovePostProcessingLayer(MMO.Properties.Resources.BadVectors);

            // Stops at the first layer that cannot be restored; the derived copies of the shape
            // layers are then left in the map.
            foreach (ShapeLayer layer in map.ShapeLayers())
            {
                if (!RestoreLayer(layer))
                {
                    MessageBoxEx.Show(string.Format(MMO.Properties.Resources.CannotRestoreShapeFile, layer.GetName()));
                    return false;
                }
            }

            // The layers are copied into a list because removing layers inside the loop would
            // change the map's own collection.
            List<MapLayer> layers = new List<MapLayer>(map.ShapeLayers());
            foreach (MapLayer layer in layers)
            {
                // Source layers were hidden when a corrected copy was made, so undo shows every
                // shape layer again.
                layer.isVisible = true;
                // For a layer named Trees, the layers named 'Trees (<final suffix>)' and 'Trees
                // (<post-processed suffix>)' are removed along with their files.
                string s = string.Format("{0} ({1})", layer.GetName(), MMO.Properties.Resources.FinalSuffix);
                RemovePostProcessingLayer(s);
                s = string.Format("{0} ({1})", layer.GetName(), MMO.Properties.Resources.PostProcessedSuffix);
                RemovePostProcessingLayer(s);
            }

            return true;
        }

        /// <summary>
        /// Processing counts as done when '&lt;vectors name&gt;.shp' exists in the map folder; the
        /// file stays on disk even after its layer is taken out of the map.
        /// </summary>
        private bool PostProcessingDone()
        {
            return File.Exists(Path.Combine(MapFolderPath, MMO.Properties.Resources.Vectors + ".shp"));
        }

        /// <summary>
        /// The copy is named "&lt;name&gt; (&lt;suffix&gt;)" beside the source, and the .shp, its
        /// companion files and each menu attribute's .mnu file are copied over any file already
        /// there. Any exception returns null.
        /// </summary>
        private ShapeLayer CloneLayer(ShapeLayer layer, string suffix)
        {
            try
            {
                string sourceFile = layer.GetStorage().GetFilePath();
                string sourceFolder = Path.GetDirectoryName(sourceFile);
                string fileName = Path.GetFileNameWithoutExtension(sourceFile);
                // For 'Roads.shp' and suffix S, the copy is 'Roads (S).shp' in the same folder.
                string derivedFileName = string.Format("{0} ({1})", fileName, suffix);
                string destFile = Path.Combine(sourceFolder, derivedFileName + ".shp");
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, destFile, true);
                }
                else
                {
                    // Without the source .shp nothing is copied and no layer is created.
                    return null;
                }

                foreach (string suffixExtension in shapeCoExtensions)
                {
                    sourceFile = Path.Combine(sourceFolder, fileName + suffixExtension);
                    destFile = Path.Combine(sourceFolder, derivedFileName + suffixExtension);
                    if (File.Exists(sourceFile))
                    {
                        File.Copy(sourceFile, destFile, true);
                    }
                }

                foreach (VectorLayer.MapLayerAttributeDefinition def in layer.LayerAttributes)
                {
                    // A menu field named Type copies 'RoadsType.mnu' to 'Roads (S)Type.mnu'.
                    if (def.LayerAttributeType == VectorLayer.MapLayerAttributeType.Menu)
                    {
                        sourceFile = Path.Combine(sourceFolder, fileName + def.LayerAttributeName + ".mnu");
                        destFile = Path.Combine(sourceFolder, derivedFileName + def.LayerAttributeName + ".mnu");
                        if (File.Exists(sourceFile))
                        {
                            File.Copy(sourceFile, destFile, true);
                        }
                    }
                }

                // destFile last named a companion file; the copy is opened by its .shp
                return (ShapeLayer)map.InsertLayer(layer, Path.Combine(sourceFolder, derivedFileName + ".shp"));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The copy receives the source layer's geometry, dimension, attribute definitions and
        /// symbol settings, but no features.
        /// </summary>
        private ShapeLayer CloneLayerStructure(ShapeLayer layer, string suffix)
        {
            string sourceFile = layer.GetStorage().GetFilePath();
            string sourceFolder = Path.GetDirectoryName(sourceFile);
            string fileName = Path.GetFileNameWithoutExtension(sourceFile);
            string derivedFileName = string.Format("{0} ({1})", fileName, suffix);
            string destFile = Path.Combine(sourceFolder, derivedFileName + ".shp");

            // The new file follows CloneLayer's naming, so the structural copy of 'Roads.shp' is
            // 'Roads (S).shp'.
            ShapeLayer newLayer = (ShapeLayer)map.InsertNewLayer(layer, destFile, layer.GetStorage().GetGeometryType(), layer.GetStorage().GetDimension());
            if (newLayer != null)
            {
                if (newLayer != null)
                {
                    foreach (VectorLayer.MapLayerAttributeDefinition def in layer.LayerAttributes)
                    {
                        // Each definition goes through the copy constructor before it is added to
                        // the new layer.
                        newLayer.LayerAttributes.Add(new VectorLayer.MapLayerAttributeDefinition(def));
                    }
                    // The field list is saved before the symbol settings are copied.
                    newLayer.LayerAttributes.Save();
                    newLayer.LayerSymbol = layer.LayerSymbol;
                    newLayer.LayerColor = layer.LayerColor;
                    newLayer.LayerStyle = layer.LayerStyle;
                    newLayer.LayerFill = layer.LayerFill;
                    newLayer.LayerScale = layer.LayerScale;
                    return newLayer;
                }
            }
            // else silently ignore it
            return null;
        }

        /// <summary>
        /// The backup is written as "&lt;name&gt;.bak.shp" plus the matching companion files,
        /// overwriting any earlier backup.
        /// </summary>
        private bool BackupLayer(ShapeLayer layer)
        {
            try
            {
                string sourceFile = layer.GetStorage().GetFilePath();
                string sourceFolder = Path.GetDirectoryName(sourceFile);
                string fileName = Path.GetFileNameWithoutExtension(sourceFile);
                // For 'Roads.shp' the backup files are 'Roads.bak.shp', 'Roads.bak.dbf',
                // 'Roads.bak.shx' and so on.
                string destFile = Path.Combine(sourceFolder, fileName + ".bak.shp");
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, destFile, true);
                }
                else
                {
                    return false;
                }

                foreach (string suffixExtension in shapeCoExtensions)
                {
                    sourceFile = Path.Combine(sourceFolder, fileName + suffixExtension);
                    destFile = Path.Combine(sourceFolder, fileName + ".bak" + suffixExtension);
                    if (File.Exists(sourceFile))
                    {
                        File.Copy(sourceFile, destFile, true);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the layer, copies every .bak file over its live file and deletes the backup, then
        /// reopens the storage in the finally block whether or not the copies succeeded.
        /// </summary>
        private bool RestoreLayer(ShapeLayer layer)
        {
            try
            {
                // Close the layer
                layer.Close();

                // Paths are read after Close and are used to find the backups next to the layer
                // file.
                string layerFile = layer.GetStorage().GetFilePath();
                string layerFolder = Path.GetDirectoryName(layerFile);
                string fileName = Path.GetFileNameWithoutExtension(layerFile);

                string backupFile = Path.Combine(layerFolder, fileName + ".bak.shp");
                // When no backup exists the layer is left as it is and the restore still counts as
                // a success.
                if (File.Exists(backupFile))
                {
                    File.Copy(backupFile, layerFile, true);
                    File.Delete(backupFile);
                }

                foreach (string suffixExtension in shapeCoExtensions)
                {
                    string layerSuffixFile = Path.Combine(layerFolder, fileName + suffixExtension);
                    string backupSuffixFile = Path.Combine(layerFolder, fileName + ".bak" + suffixExtension);

                    if (File.Exists(backupSuffixFile))
                    {
                        File.Copy(backupSuffixFile, layerSuffixFile, true);
                        File.Delete(backupSuffixFile);
                    }
                }
                
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                layer.GetStorage().Open();
            }
        }

        /// <summary>
        /// Dispatches each shape layer by geometry type. The list is copied first because creating
        /// a corrected copy inserts new layers into the map. A vector used in several layers
        /// appears once for each use.
        /// </summary>
        private VectorCollection UpdatePostProcessingShapeLayers(VectorCollection solutions, EventCollection events)
        {
            VectorCollection usedSolutions = new VectorCollection();
            if (solutions.Count == 0)
                return usedSolutions;

            List<MapLayer> shapeLayers = new List<MapLayer>(map.ShapeLayers());
            foreach (ShapeLayer layer in shapeLayers)
            {
                switch (layer.GetStorage().GetGeometryType())
                {
                case GeometryType.GEOMETRY_POINT:
                    usedSolutions.AddRange(UpdatePostProcessingPointShapeLayer(layer, solutions, events));
                    break;
                case GeometryType.GEOMETRY_LINE:
                case GeometryType.GEOMETRY_AREA:
                    usedSolutions.AddRange(UpdatePostProcessingLineShapeLayer(layer, solutions, events));
                    break;
                }
            }

            return usedSolutions;
        }

        /// <summary>
        /// For each point feature, asks GetPostProcessingPoint for a corrected position. On the
        /// first match, a full copy and an empty structural copy, which is hidden, are made.
        /// Matched points are moved in the full copy and added with their attributes to the hidden
        /// copy, and the source layer is hidden.
        /// </summary>
        private VectorCollection UpdatePostProcessingPointShapeLayer(ShapeLayer layer, VectorCollection solutions, EventCollection events)
        {
            VectorCollection usedSolutions = new VectorCollection();

            // With zero features the loop never runs, so the progress division never sees a count
            // of zero.
            int count = layer.GetStorage().GetFeatureCount();
            MapPoint curPt = new MapPoint();
            double x, y, z;

            // Don't update the actual layer, but create a new one
            ShapeLayer finalLayer = null;
            ShapeLayer hiddenLayer = null;
            // One attribute buffer is reused for every feature.
            AttributeCollection attributes = new AttributeCollection();

            for (int index = 0; index < count; index++)
            {
                if (layer.GetStorage().GetPoint(index, ref curPt))
                {
                    // Check the point location against the event collection (current layer location)
                    Vector vector = GetPostProcessingPoint(curPt, solutions, events, out x, out y, out z);
                    // The vector's rover file receives the progress report, so it shows under the
                    // file that supplied the correction.
                    if (vector != null)
                    {
                        // Progress is a whole-number percentage of features visited; with 4
                        // features the reports read 25, 50, 75 and 100.
                        vector.RoverFile.OnUpdateShapeFile(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.UpdatingLayer, layer.GetName(), vector.RoverFile.FileName, (100 *(index + 1)) / count));

                        // The copy layers are created lazily on the first matched point, so a
                        // layer with no matched point gets no derived files at all.
                        if (finalLayer == null)
                        {
                            finalLayer = CloneLayer(layer, MMO.Properties.Resources.FinalSuffix);

                            if (finalLayer != null)
                            {
                                hiddenLayer = CloneLayerStructure(layer, MMO.Properties.Resources.PostProcessedSuffix);
                                if (hiddenLayer != null)
                                {
                                    hiddenLayer.isVisible = false;
                                }
                            }
                        }

                        if (finalLayer != null)
                        {
                            // The point is moved in the copy only; the source layer is then hidden
                            // but its file is left untouched.
                            finalLayer.GetStorage().SetPoint(index, x, y, z);

                            // The hidden copy gets the corrected point only when the source
                            // attributes can be read, so its features carry the same attribute
                            // values.
                            if ((hiddenLayer!= null) && layer.GetStorage().GetAttributes(index, ref attributes))
                            {
                                hiddenLayer.GetStorage().AddPoint(x, y, z, attributes);
                            }

                            usedSolutions.Add(vector);
                            layer.isVisible = false;
                        }
                        else
                        {
                            vector.RoverFile.OnUpdateShapeFileError(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.UpdatingLayer, layer.GetName(), vector.RoverFile.FileName, RawDataUpdateShapeFileStatus.StatusCode.CannotCreateLayerPP));

                            // If the copy layer cannot be created, processing of this layer stops
                            // at once and returns the solutions used up to that point.
                            return usedSolutions;
                        }
                    }
                    else
                    {
                        // Points with no solution still advance the progress, reported against the
                        // first solution's rover file.
                        solutions[0].RoverFile.OnUpdateShapeFile(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.UpdatingLayer, layer.GetName(), solutions[0].RoverFile.FileName, (100 * (index + 1)) / count));
                    }
                }
            }

            return usedSolutions;
        }

        /// <summary>
        /// Corrects line and area layers point by point in the same way as points, writing whole
        /// lines back to the full copy and only the corrected points to the hidden copy.
        /// </summary>
        private VectorCollection UpdatePostProcessingLineShapeLayer(ShapeLayer layer, VectorCollection solutions, EventCollection events)
        {
            VectorCollection usedSolutions = new VectorCollection();

            int count = layer.GetStorage().GetFeatureCount();
            // One line buffer is reused for every feature in both passes.
            Line line = layer.NewLine();
            Line resultLine = null;
            MapPoint curPt = new MapPoint();
            double x, y, z;

            // Don't update the actual layer, but create a new one
            ShapeLayer finalLayer = null;
            ShapeLayer hiddenLayer = null;
            AttributeCollection attributes = new AttributeCollection();

            // A first pass counts every point of every line so that the progress percentage can be
            // based on points rather than features.
            long totalPoints = 0;
            for (int index = 0; index < count; index++)
            {
                if (layer.GetStorage().GetLine(index, line))
                {
                    totalPoints += line.GetPointCount();
                }
            }

            long visitedPoints = 0;
            for (int index = 0; index < count; index++)
            {
                if (layer.GetStorage().GetLine(index, line))
                {
                    // If at least one points in this line has been pinpointed then keep 
                    // a copy of this line and write it in the hidden layer
                    bool recorded = false;
                    int pointCount = line.GetPointCount(); 
                    // Progress counts the points of earlier lines plus this one's index; with 200
                    // points in all and 50 before this line, point 10 reports (100 × 60) / 200 =
                    // 30.
                    for (int ptIndex = 0; ptIndex < pointCount; ptIndex++)
                    {
                        if (line.GetPoint(ptIndex, ref curPt))
                        {
                            // Check the point location against the event collection (current layer location)
                            Vector vector = GetPostProcessingPoint(curPt, solutions, events, out x, out y, out z);
                            if (vector != null)
                            {
                                // Notify user before a possibly costly serie of update operations
                                vector.RoverFile.OnUpdateShapeFile(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.UpdatingLayer, layer.GetName(), vector.RoverFile.FileName, (int)((100 * (visitedPoints + ptIndex)) / totalPoints)));

                                if (finalLayer == null)
                                {
                                    finalLayer = CloneLayer(layer, MMO.Properties.Resources.FinalSuffix);

                                    if (finalLayer != null)
                                    {
                                        hiddenLayer = CloneLayerStructure(layer, MMO.Properties.Resources.PostProcessedSuffix);
                                        if (hiddenLayer != null)
                                        {
                                            hiddenLayer.isVisible = false;
                                        }
                                    }
                                }

                                if (finalLayer != null)
                                {
                                    usedSolutions.Add(vector);
                                    // The point is changed in the in-memory line, which is written
                                    // to the copy layer only after the whole line has been
                                    // scanned.
                                    line.SetPoint(ptIndex, x, y, z);
                                    if (hiddenLayer != null)
                                    {
                                        if (resultLine == null)
                                        {
                                            // The hidden layer receives only the corrected points
                                            // of each line, gathered in a new line that is started
                                            // on the first match.
                                            resultLine = hiddenLayer.NewLine();
                                        }
                                        if (resultLine != null)
                                        {
                                            resultLine.AddPoint(x, y, z);
                                        }
                                    }
                                    recorded = true;
                                }
                                else
                                {
                                    vector.RoverFile.OnUpdateShapeFileError(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.UpdatingLayer, layer.GetName(), vector.RoverFile.FileName, RawDataUpdateShapeFileStatus.StatusCode.CannotCreateLayerPP));

                                    return usedSolutions;
                                }
                            }
                            else
                            {
                                solutions[0].RoverFile.OnUpdateShapeFile(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.UpdatingLayer, layer.GetName(), solutions[0].RoverFile.FileName, (int)(100 * (visitedPoints + ptIndex) / totalPoints)));
                            }
                        }
                    }

                    // if there's result, output ...
                    if (recorded)
                    {
                        // Only lines with at least one corrected point are written back, keeping
                        // the feature index of the source line.
                        finalLayer.GetStorage().SetLine(index, line);
                        if (resultLine != null)
                        {
                            if (layer.GetStorage().GetAttributes(index, ref attributes))
                            {
                                hiddenLayer.GetStorage().AddLine(resultLine, attributes);
                            }
                            // The line is reset so that the next feature starts a fresh line in
                            // the hidden layer.
                            resultLine = null;
                        }

                        layer.isVisible = false;
                    }
                    // Added after the line whether or not it matched, so progress covers every
                    // point.
                    visitedPoints += pointCount;
                }
            }

            return usedSolutions;
        }

        // Returns a point in the solution vector that is as close as the cursor from the background vectors,
        // If there is more than one event on the background line, and several event points are found, the best point in the collection is the one that is spatially the closest to the background vector point
        // Also returns the x, y, z for this location in x, y, z
        private Vector GetPostProcessingPoint(MapPoint point, VectorCollection solutions, EventCollection events, out double x, out double y, out double z)
        {
            // x, y and z are overwritten by every conversion attempt, so the best candidate is
            // kept separately in newX, newY and newZ and copied back only once the search is done.
            double newX = 0.0, newY = 0.0, newZ = 0.0;
            x = y = z = 0.0;
            Vector result = null;

            // Only the first event that coincides with the point is used; the method returns from
            // inside this loop whether or not a solution matched, so later coinciding events are
            // never examined.
            foreach (Event evt in events)
            {
                if (MapLayer.AreCoincidingPoints(evt.RealTimeX, evt.RealTimeY, point.x, point.y))
                {
                    DateTime evtTime = evt.Time;

                    // Among solutions from the event's rover file whose time window holds the
                    // event time, the one with more epochs wins, and on equal epochs the one with
                    // the lower PDOP.
                    foreach (Vector solution in solutions)
                    {
                        // Half the vector span is rounded up to whole seconds and converted to
                        // ticks (10,000,000 per second); a span of 3 s gives a window of 2 s on
                        // each side of the solution time.
                        TimeSpan span = new TimeSpan((long)(Math.Ceiling(solution.Span * 0.5) * TimeSpan.TicksPerSecond));
                        // A solution at 10:00:00 with a 3 s span and an event averaging of 5 s
                        // accepts event times from 09:59:58 to 10:00:07.
                        TimeSpan averaging = new TimeSpan((long)(evt.Averaging * TimeSpan.TicksPerSecond));

                        // solution may differ from previously checked one 
                        if ((solution.RoverFile == evt.RoverFile) && (evtTime >= solution.Time - span) && (evtTime <= solution.Time + span + averaging))
                        {
                            // ... the correct time segment.

                            // The local position of the vector will be returned in x, y, z
                            // We want to locate the segment that has the closest end point from the background vector end point
                            if (coordSystem.WgsToLocal(solution.RoverPosition.x, solution.RoverPosition.y, solution.RoverPosition.z, ref x, ref y, ref z))
                            {
                                // if slaves are the same and that pdop is better
                                if ( (result == null) || (result.Epochs < solution.Epochs) || ((result.Epochs == solution.Epochs) && (result.PDOP > solution.PDOP)) )
                                {
                                    // The converted position of the best candidate so far is kept,
                                    // since the next conversion overwrites x, y and z.
                                    result = solution;
                                    newX = x;
                                    newY = y;
                                    newZ = z;
                                }
                            }
                        }
                    }

                    if (result != null)
                    {
                        // The winning vector is copied so that span, epochs and offset changes
                        // made here never alter the vector kept in the solution collection.
                        Vector resultClone = new Vector(result);    // But keep the original of the solution
                        // A zero-span result with a positive averaging time is given the averaging
                        // time as both its span and its epoch count.
                        if ((evt.Averaging > 0) && (result.Span == 0))
                        {
                            // The "Event" is a "TAKE POINT" (see Bug #1140) 
                            // No need to "extend" the result, it was computed to be exactly on the event point
                            resultClone.Span = resultClone.Epochs = evt.Averaging;
                        }

                        // The caller receives the best candidate's local position, which the lines
                        // below may shift by the offset.
                        x = newX;
                        y = newY;
                        z = newZ;
                        // The stored offset is applied to the position returned to the caller and
                        // is also recorded on the copied vector.
                        if (evt.HasOffset)
                        {
                            MapLayer.ApplyOffset(ref x, ref y, ref z, evt.RealTimeHorizontalOffset, evt.RealTimeOffsetBearing, evt.RealTimeVerticalOffset);
                            resultClone.SetRealTimeOffset(evt.RealTimeHorizontalOffset, evt.RealTimeOffsetBearing, evt.RealTimeVerticalOffset);
                            return resultClone;
                        }

                        return resultClone;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes one layer by display name from the map, clears the selection or grid if they
        /// held it, and deletes its .shp and companion files. Nothing happens if no layer has that
        /// name.
        /// </summary>
        private void RemovePostProcessingLayer(string layerName)
        {
            foreach (ShapeLayer layer in map.ShapeLayers())
            {
                // Only the first layer with this name is removed, together with its .shp and
                // companion files; a failed delete is only traced.
                if (layer.GetName() == layerName)
                {
                    // Remove the layer from the map
                    map.RemoveLayer(layer);
                    if (selectedFeature.layer == layer)
                    {
                        SelectFeature(null, -1);
                    }
                    if (propertyGrid.SelectedObject == layer)
                    {
                        propertyGrid.SelectedObject = null;
                    }

                    // Remove the shape file from disk...
                    try
                    {
                        string shapeFile = layer.GetStorage().GetFilePath();
                        string shapeFileFolder = Path.GetDirectoryName(shapeFile);
                        string shapeFileName = Path.GetFileNameWithoutExtension(shapeFile);

                        if (File.Exists(shapeFile))
                        {
                            File.Delete(shapeFile);
                        }

                        foreach (string shapeFileSuffixExtension in shapeCoExtensions)
                        {
                            string shapeFileSuffixFile = Path.Combine(shapeFileFolder, shapeFileName + shapeFileSuffixExtension);

                            if (File.Exists(shapeFileSuffixFile))
                            {
                                File.Delete(shapeFileSuffixFile);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }

                    // The loop stops here because the layer collection was changed by the removal.
                    break;
                }
            }
        }

        /// <summary>
        /// Creates '&lt;vectors name&gt;.shp' in the map folder as a light gray line layer and adds
        /// one line per vector from base to rover, plus a third point at the offset position when
        /// the vector carries a real-time offset. Returns null with no vectors or when the layer
        /// cannot be created.
        /// </summary>
        private MapLayer CreatePostProcessingVectorLayer(VectorCollection vectors, VectorCollection usedVectors)
        {
            if (vectors.Count > 0)
            {
                MapLayer newMapLayer = CreateNewVectorLayer(MMO.Properties.Resources.Vectors, VectorLayer.LayerColorType.LightGray);
                if (newMapLayer != null)
                {
                    if (newMapLayer is ShapeLayer)
                    {
                        ShapeLayer layer = newMapLayer as ShapeLayer;

                        // Progress steps by vector; with 4 vectors it reports 25, 50, 75 and 100.
                        int count = vectors.Count;
                        int item = 1;
                        // Now populate the layer with the actual solutions
                        double x1 = 0.0;
                        double y1 = 0.0;
                        double z1 = 0.0;
                        double x2 = 0.0;
                        double y2 = 0.0;
                        double z2 = 0.0;
                        Line resultLine;

                        foreach (Vector vector in vectors)
                        {
                            vector.RoverFile.OnUpdateShapeFile(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.CreatingVectors, layer.GetName(), vector.RoverFile.FileName, (100 * item++) / count));

                            // The rover is point 2 and the base point 1, matching the field names
                            // 'Easting 2' and 'Easting 1'.
                            coordSystem.WgsToLocal(vector.RoverPosition.x, vector.RoverPosition.y, vector.RoverPosition.z, ref x2, ref y2, ref z2);
                            coordSystem.WgsToLocal(vector.BasePosition.x, vector.BasePosition.y, vector.BasePosition.z, ref x1, ref y1, ref z1);

                            resultLine = layer.NewLine();
                            resultLine.AddPoint(x1, y1, z1);
                            resultLine.AddPoint(x2, y2, z2);

                            // better display
                            if (vector.HasOffset)
                            {
                                MapLayer.ApplyOffset(ref x2, ref y2, ref z2, vector.RealTimeHorizontalOffset, vector.RealTimeOffsetBearing, vector.RealTimeVerticalOffset);
                                resultLine.AddPoint(x2, y2, z2);
                            }

                            AttributeCollection attributes = new AttributeCollection();
                            // Attribute positions 0 to 14 must match the order in which
                            // CreateNewVectorLayer defines its fields; the quality check reads
                            // HRMS, VRMS, PDOP and the used flag by these same positions.
                            attributes.SetNumber(0, Map.MetersToShortDistUnits(vector.Length));
                            attributes.SetNumber(1, Map.MetersToShortDistUnits(vector.HRMS));
                            attributes.SetNumber(2, Map.MetersToShortDistUnits(vector.VRMS));
                            attributes.SetNumber(3, vector.PDOP);
                            attributes.SetNumber(4, x1);
                            attributes.SetNumber(5, y1);
                            attributes.SetNumber(6, z1);
                            attributes.SetNumber(7, x2);
                            attributes.SetNumber(8, y2);
                            attributes.SetNumber(9, z2);
                            // Written as eight characters of local time, the width given to the
                            // Time field.
                            attributes.SetText(10, vector.Time.ToLocalTime().ToString("HH:mm:ss"));
                            attributes.SetNumber(11, vector.Span);
                            attributes.SetNumber(12, vector.Epochs);
                            attributes.SetNumber(13, vector.SVs);
                            // This flag tells the quality check which vectors changed a feature;
                            // unused vectors are ignored there.
                            attributes.SetTrue(14, usedVectors.Contains(vector));
                            layer.GetStorage().AddLine(resultLine, attributes);
                        }
                    }
                    else
                    {
                        // should not happen, but managed something went wrong...
                        vectors[0].RoverFile.OnUpdateShapeFileError(new RawDataUpdateShapeFileStatus(RawDataUpdateShapeFileStatus.OperationStep.CreatingVectors, MMO.Properties.Resources.Vectors, vectors[0].RoverFile.FileName, RawDataUpdateShapeFileStatus.StatusCode.CannotCreateVectors));
                    }

                    return newMapLayer;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a new 3D line layer named layerName in the map folder, in the given color and thin
        /// style, with 15 fields in fixed order: Length, HRMS, VRMS, PDOP, Easting/Northing/Height
        /// 1, Easting/Northing/Height 2, Time, Span, Epochs, SVs and Used.
        /// </summary>
        private MapLayer CreateNewVectorLayer(string layerName, VectorLayer.LayerColorType color)
        {
            MapLayer newMapLayer = map.AddNewLayer(Path.Combine(MapFolderPath, layerName + ".shp"), GeometryType.GEOMETRY_LINE, Dimension.MAP_2D3D);
            if (newMapLayer != null)
            {
                if (newMapLayer is ShapeLayer)
                {
                    ShapeLayer layer = newMapLayer as ShapeLayer;
                    layer.LayerColor = color;
                    layer.LayerStyle = VectorLayer.LayerStyleType.Thin;

                    VectorLayer.MapLayerAttributeDefinition def = new VectorLayer.MapLayerAttributeDefinition();
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Length";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "HRMS";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "VRMS";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "PDOP";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 1;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Easting 1";
                    def.type = AttributeType.ATT_NUMBER;
                    // Lat/lon coordinates need eight decimals; projected coordinates keep three.
                    def.precision = MapLayer.isLatLon ? 8 : 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Northing 1";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = MapLayer.isLatLon ? 8 : 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Height 1";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Easting 2";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = MapLayer.isLatLon ? 8 : 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Northing 2";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = MapLayer.isLatLon ? 8 : 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Height 2";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 3;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Time";
                    def.type = AttributeType.ATT_TEXT;
                    def.width = 8;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Span";
                    def.type = AttributeType.ATT_NUMBER;
                    def.precision = 1;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Epochs";
                    def.type = AttributeType.ATT_NUMBER;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "SVs";
                    def.type = AttributeType.ATT_NUMBER;
                    layer.LayerAttributes.Add(def);
                    def = new VectorLayer.MapLayerAttributeDefinition();
                    def.name = "Used";
                    def.type = AttributeType.ATT_TRUE;
                    layer.LayerAttributes.Add(def);
                    // The field list is saved once, after all fields are added.
                    layer.LayerAttributes.Save();
                }
            }
            return newMapLayer;
        }

        private bool CheckPostProcessingVectorQuality()
        {
            // The check runs only when a vector file exists in the map folder. The good and bad
            // layers are rebuilt from it on every run, so changed thresholds in the options are
            // applied again.
            if (PostProcessingDone())
            {
                RemovePostProcessingLayer(MMO.Properties.Resources.GoodVectors);
                RemovePostProcessingLayer(MMO.Properties.Resources.BadVectors);

                MapLayer newMapLayer = CreateNewVectorLayer(MMO.Properties.Resources.GoodVectors, VectorLayer.LayerColorType.BrightGreen);
                if ((newMapLayer != null) && (newMapLayer is ShapeLayer))
                {
                    ShapeLayer goodVectors = newMapLayer as ShapeLayer;
                    newMapLayer = CreateNewVectorLayer(MMO.Properties.Resources.BadVectors, VectorLayer.LayerColorType.Red);
                    if ((newMapLayer != null) && (newMapLayer is ShapeLayer))
                    {
                        ShapeLayer badVectors = newMapLayer as ShapeLayer;

                        string mapSHP = Path.Combine(MapFolderPath, MMO.Properties.Resources.Vectors + ".shp");
                        // The full vector file is opened as a layer only to be read; the good and
                        // bad layers are already in place to receive its lines.
                        newMapLayer = map.AddLayer(mapSHP);

                        if ((newMapLayer != null) && (newMapLayer is ShapeLayer))
                        {
                            ShapeLayer sourceVectors = newMapLayer as ShapeLayer;
                            int count = sourceVectors.GetStorage().GetFeatureCount();
                            AttributeCollection attributes = new AttributeCollection();
                            Line resultLine = sourceVectors.NewLine();

                            // the quality control may be long, show a progress form unless one is already shown
                            bool bypassProgressForm = (null != progressForm);
                            if (!bypassProgressForm)
                            {
                                progressForm = new RunningForm();
                                progressForm.Show(this);
                            }

                            progressForm.Text = MMO.Properties.Resources.QualityControl;
                            progressForm.StatusText = MMO.Properties.Resources.CheckingVectors;
                            progressForm.Refresh();

                            for (int index = 0; index < count; index++)
                            {
                                // The percentage is computed with whole numbers, so with 3 vectors
                                // it reads 33, 66 and 100.
                                progressForm.ProgressPercentage = (((index + 1) * 100) / count);

                                if (sourceVectors.GetStorage().GetAttributes(index, ref attributes) && sourceVectors.GetStorage().GetLine(index, resultLine))
                                {
                                    // Vectors that did not change a feature go into neither layer.
                                    bool used = attributes.IsTrue(14);
                                    if (used)
                                    {
                                        double hrms = attributes.GetNumber(1);
                                        double vrms = attributes.GetNumber(2);
                                        double pdop = attributes.GetNumber(3);

                                        // qc.Check compares the three values with the thresholds
                                        // from the options; passing vectors go into the green
                                        // layer and the rest into the red layer.
                                        if (qc.Check(hrms, vrms, pdop))
                                        {
                                            goodVectors.GetStorage().AddLine(resultLine, attributes);
                                        }
                                        else
                                        {
                                            badVectors.GetStorage().AddLine(resultLine, attributes);
                                        }
                                    }
                                }
                            }

                            if (!bypassProgressForm)
                            {
                                progressForm.Close();
                                progressForm = null;
                            }

                            // we want to get rid of the global file in case user chooses not to keep it
                            map.RemoveLayer(sourceVectors);
                        }
                    }
                }

                // This returns true once the vector file exists, even if a layer could not be
                // created.
                return true;
            }

            return false;
        }

        /// <summary>
        /// This holds one line or area layer with the indices of its length, perimeter and area
        /// fields that must be recomputed.
        /// </summary>
        class ImpactedLayer
        {
            private VectorLayer layer;
            /// <summary>
            /// Chooses which lists UpdateAreasAndLengths writes: perimeter and area for areas,
            /// length for lines.
            /// </summary>
            private bool isArea;

            /// <summary>
            /// Positions in the layer's field list; a layer may have several fields with the same
            /// name, and each one receives the result.
            /// </summary>
            private List<int> lengthFieldIndexList = new List<int>();
            private List<int> perimeterFieldIndexList = new List<int>();
            private List<int> areaFieldIndexList = new List<int>();

            public ImpactedLayer(VectorLayer layer, bool isArea)
            {
                this.layer = layer;
                this.isArea = isArea;
            }

            public VectorLayer Layer
            {
                get
                {
                    return layer;
                }
            }

            public bool IsArea
            {
                get
                {
                    return isArea;
                }
            }

            public List<int> LengthFieldIndexList
            {
                get
                {
                    return lengthFieldIndexList;
                }
            }

            public void AddLengthFieldIndex(int index)
            {
                lengthFieldIndexList.Add(index);
            }

            public List<int> PerimeterFieldIndexList
            {
                get
                {
                    return perimeterFieldIndexList;
                }
            }

            public void AddPerimeterFieldIndex(int index)
            {
                perimeterFieldIndexList.Add(index);
            }

            public List<int> AreaFieldIndexList
            {
                get
                {
                    return areaFieldIndexList;
                }
            }

            public void AddAreaFieldIndex(int index)
            {
                areaFieldIndexList.Add(index);
            }
        }   // class ImpactedLayer

        /// <summary>
        /// Recomputes measured fields after processing has moved points. A first pass collects
        /// non-empty line and area layers with numeric fields named Length, Perimeter or Area,
        /// skipping the three vector layers. A second pass runs each feature's points through an
        /// Areameter and writes the results in the map's display units.
        /// </summary>
        private void UpdateAreasAndLengths()
        {
            List<ImpactedLayer> impactedLayers = new List<ImpactedLayer>();
            // The feature total only decides whether the second pass runs.
            int totalCount = 0;
            for (int i = 0; i < map.GetLayerCount(); i++)
            {
                if (map.GetLayer(i) is VectorLayer)
                {
                    VectorLayer layer = map.GetLayer(i) as VectorLayer;

                    // The layers built by processing are skipped because their length fields hold
                    // vector data, not measured lengths.
                    if ((layer.LayerName != MMO.Properties.Resources.Vectors) &&
                        (layer.LayerName != MMO.Properties.Resources.GoodVectors) &&
                        (layer.LayerName != MMO.Properties.Resources.BadVectors) &&
                        (layer.GetStorage().GetFeatureCount() > 0))
                    {
                        if ((layer.GetStorage().GetGeometryType() == GeometryType.GEOMETRY_LINE) ||
                            (layer.GetStorage().GetGeometryType() == GeometryType.GEOMETRY_AREA))
                        {
                            // Locate the attributes we need to update
                            ImpactedLayer impactedLayer = null;
                            for (int j = 0; j < layer.LayerAttributes.Count; j++)
                            {
                                VectorLayer.MapLayerAttributeDefinition def = layer.LayerAttributes[j];
                                // Fields are matched by their localized names, and only numeric
                                // fields are updated; a layer with no such field is left alone.
                                if (def.LayerAttributeType == VectorLayer.MapLayerAttributeType.Numeric)
                                {
                                    if (layer.GetStorage().GetGeometryType() == GeometryType.GEOMETRY_LINE)
                                    {
                                        if (def.LayerAttributeName == MMO.Properties.Resources.Length)
                                        {
                                            if (impactedLayer == null)
                                            {
                                                impactedLayer = new ImpactedLayer(layer, false);
                                            }
                                            impactedLayer.AddLengthFieldIndex(j);
                                        }
                                    }
                                    else
                                    {
                                        if (def.LayerAttributeName == MMO.Properties.Resources.Perimeter)
                                        {
                                            if (impactedLayer == null)
                                            {
                                                impactedLayer = new ImpactedLayer(layer, true);
                                            }
                                            impactedLayer.AddPerimeterFieldIndex(j);
                                        }
                                        else if (def.LayerAttributeName == MMO.Properties.Resources.Area)
                                        {
                                            if (impactedLayer == null)
                                            {
                                                impactedLayer = new ImpactedLayer(layer, true);
                                            }
                                            impactedLayer.AddAreaFieldIndex(j);
                                        }
                                    }
                                }
                            }   // loop on attributes

                            // Layers with no matching field are left out, so their features are
                            // never read.
                            if (impactedLayer != null)
                            {
                                totalCount += impactedLayer.Layer.GetStorage().GetFeatureCount();
                                impactedLayers.Add(impactedLayer);
                            }
                        }   // line or area
                    }   // not post-pro layers
                }   // layers
            }   // loop on layers

            if (totalCount > 0)
            {
                int currentCount = 0;
                Areameter areameter = new Areameter();
                foreach (ImpactedLayer layer in impactedLayers)
                {
                    VectorStorage layerStorage = layer.Layer.GetStorage();

                    AttributeCollection attributes = new AttributeCollection();

                    Line line = layer.Layer.NewLine();
                    MapPoint pt = new MapPoint();
                    for (int feature = 0; feature < layerStorage.GetFeatureCount(); feature++)
                    {
                        if (layerStorage.GetLine(feature, line))
                        {
                            // This is not an estimate (well, except for multipart...)
                            // We're going for a full update

                            ++currentCount;

                            areameter.Reset();
                            // Coordinates are scaled to the default units before measuring, and
                            // the lat/lon flag selects the kind of measurement the areameter does.
                            double units = coordSystem.GetDefaultUnitsPerUnit();
                            bool coordSystemLatLon = coordSystem.IsLatLon();
                            for (int ptIndex = 0; ptIndex < line.GetPointCount(); ptIndex++)
                            {
                                if (line.GetPoint(ptIndex, ref pt))
                                {
                                    // Step takes y before x, that is, northing or latitude first,
                                    // and each coordinate is scaled by the default-units factor.
                                    areameter.Step(pt.y * units, pt.x * units, coordSystemLatLon);
                                }
                            }

                            // update attributes
                            layerStorage.GetAttributes(feature, ref attributes);
                            if (layer.IsArea)
                            {
                                foreach (int resultIndex in layer.PerimeterFieldIndexList)
                                {
                                    // Results are converted to the map's display units and stored
                                    // as absolute values, so the direction of a polygon's points
                                    // never gives a negative area.
                                    attributes.SetNumber(resultIndex, Math.Abs(Map.MetersToLongDistUnits(areameter.GetPerimeter())));
                                }
                                foreach (int resultIndex in layer.AreaFieldIndexList)
                                {
                                    attributes.SetNumber(resultIndex, Math.Abs(Map.SqMetersToAreaUnits(areameter.GetArea())));
                                }
                            }
                            else
                            {
                                foreach (int resultIndex in layer.LengthFieldIndexList)
                                {
                                    attributes.SetNumber(resultIndex, Math.Abs(Map.MetersToLongDistUnits(areameter.GetLength())));
                                }
                            }
                            // The whole attribute set read for this feature is written back, so
                            // fields other than the measured ones keep their values.
                            layerStorage.SetAttributes(feature, attributes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports the visible vector layers in sorted order. The save dialog starts in the export
        /// folder with the map's name; filter entry 1 means KML and entry 2 ASCII. Each written
        /// file is then opened with the system's default handler, and errors there are ignored.
        /// </summary>
        private void exportButton_Click(object sender, EventArgs e)
        {
            VectorLayerCollection layers = new VectorLayerCollection();
            int i;
            for (i = 0; i < map.GetLayerCount(); i++)
            {
                MapLayer layer = map.GetLayer(i);
                if (layer.isVisible)
                {
                    if (layer is VectorLayer)
                    {
                        layers.Add(layer as VectorLayer);
                    }
                }
            }

            // With nothing visible to export, the method returns before the export folder is
            // created.
            if (layers.Count == 0)
            {
                return;
            }

            // Sort the layers in the order of selection: first added = first drawn
            // Collection is by reference, no need to "regenerate" it...
            layers.Sort();
            
            // The dialog's file name only suggests a base name; the export form decides the final
            // file names, which it lists in ExportFileNames.
            SaveFileDialog form = new SaveFileDialog();
            form.Title = MMO.Properties.Resources.ExportAs;
            form.Filter = MMO.Properties.Resources.ExportAsFileFilter.TrimEnd(new char[] {'|'});
            if (!Directory.Exists(ExportFolderPath))
            {
                Directory.CreateDirectory(ExportFolderPath);
            }
            form.InitialDirectory = ExportFolderPath;   // The export folder is a subfolder of the map folder
            form.FileName = MapFileNameWithoutExtension;

            if (form.ShowDialog() == DialogResult.OK)
            {
                VectorLayerExportForm exportForm = new VectorLayerExportForm(layers, form.FileName);
                // Any other filter index leaves the export form's own default format.
                switch (form.FilterIndex)
                {
                    case 1:
                        exportForm.ExportFormat = VectorLayerExportForm.ExportType.KML;
                        break;
                    case 2:
                        exportForm.ExportFormat = VectorLayerExportForm.ExportType.ASCII;
                        break;
                }
                if (exportForm.ShowDialog() == DialogResult.OK)
                {
                    foreach (string fileName in exportForm.ExportFileNames)
                    {
                        try
                        {
                            // Mono cannot shell-open a data file: on Linux the desktop's opener.
                            if (Environment.OSVersion.Platform == PlatformID.Unix)
                                System.Diagnostics.Process.Start("xdg-open", "\"" + fileName + "\"");
                            else
                                System.Diagnostics.Process.Start(fileName);
                        }
                        catch
                        {
                            // Fail silently...
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the per-user value KeepAllVectors. A missing key or an empty value means false;
        /// 'Yes' or 'y' means true and 'no' means false.
        /// </summary>
        private bool SystemTestWantsAllResults()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Fentera\MMO");
            if (key != null)
            {
                try
                {
                    string result = key.GetValue("KeepAllVectors", "").ToString().ToLower();
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Any value beginning with 'y', in either case, enables keeping all
                        // vectors.
                        return ('y' == result[0]);
                    }
                }
                finally
                {
                    // The key is closed even when reading the value throws.
                    key.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Adds new and open to the quick access frequent commands, then reads the color scheme,
        /// toolbar layout, map units and quality thresholds from the user's registry key. A missing
        /// or unrecognized value keeps the current setting, and with no key only the frequent
        /// commands change.
        /// </summary>
        private void LoadDefaults()
        {
            ribbonControl.QatFrequentCommands.Add(newButton);
            ribbonControl.QatFrequentCommands.Add(openButton);
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Fentera\MMO");
            if (key != null)
            {
                try
                {
                    string result = key.GetValue("ColorScheme", "").ToString();
                    if (result == eOffice2007ColorScheme.Blue.ToString())
                    {
                        ribbonControl.Office2007ColorTable = eOffice2007ColorScheme.Blue;
                        buttonStyleOffice2007Blue.Checked = true;
                    }
                    else if (result == eOffice2007ColorScheme.Black.ToString())
                    {
                        ribbonControl.Office2007ColorTable = eOffice2007ColorScheme.Black;
                        buttonStyleOffice2007Black.Checked = true;
                    }
                    else if (result == eOffice2007ColorScheme.Silver.ToString())
                    {
                        ribbonControl.Office2007ColorTable = eOffice2007ColorScheme.Silver;
                        buttonStyleOffice2007Silver.Checked = true;
                    }

                    result = key.GetValue("QatLayout", "").ToString();
                    if (result != "" && result != null)
                    {
                        ribbonControl.QatLayout = result;
                    }

                    result = key.GetValue("MapDistanceUnits", "").ToString();
                    // Units are stored as enum names and matched against each defined value; an
                    // unknown name leaves the map's units unchanged.
                    foreach (Map.LinearUnits value in Enum.GetValues(typeof(Map.LinearUnits)))
                    {
                        if (result == value.ToString())
                        {
                            map.MapDistanceUnits = value;
                            break;
                        }
                    }
                    result = key.GetValue("MapAreaUnits", "").ToString();
                    foreach (Map.SquareUnits value in Enum.GetValues(typeof(Map.SquareUnits)))
                    {
                        if (result == value.ToString())
                        {
                            map.MapAreaUnits = value;
                            break;
                        }
                    }

                    result = key.GetValue("MaxHRMS", "").ToString();
                    double d;
                    // TryParse uses the current culture, as does the ToString in SaveDefaults, so
                    // thresholds round-trip as long as the culture stays the same.
                    if (double.TryParse(result, out d))
                    {
                        qc.MaxHRMS = d;
                    }
                    result = key.GetValue("MaxVRMS", "").ToString();
                    if (double.TryParse(result, out d))
                    {
                        qc.MaxVRMS = d;
                    }
                    result = key.GetValue("MaxPDOP", "").ToString();
                    if (double.TryParse(result, out d))
                    {
                        qc.MaxPDOP = d;
                    }
                }
                finally
                {
                    key.Close();
                }
            }
        }

        /// <summary>
        /// Creates the key if needed and writes the same values LoadDefaults reads, as strings.
        /// </summary>
        private void SaveDefaults()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Fentera\MMO");
            try
            {
                key.SetValue("ColorScheme", ribbonControl.Office2007ColorTable.ToString());
                key.SetValue("QatLayout", ribbonControl.QatLayout);
                key.SetValue("MapDistanceUnits", map.MapDistanceUnits.ToString());
                key.SetValue("MapAreaUnits", map.MapAreaUnits.ToString());
                key.SetValue("MaxHRMS", qc.MaxHRMS.ToString());
                key.SetValue("MaxVRMS", qc.MaxVRMS.ToString());
                key.SetValue("MaxPDOP", qc.MaxPDOP.ToString());
            }
            finally
            {
                key.Close();
            }
        }

        /// <summary>
        /// Handles all three style buttons; their shared option group in the designer keeps exactly
        /// one of them checked.
        /// </summary>
        private void StyleChange(object sender, EventArgs e)
        {
            ButtonItem bi = sender as ButtonItem;
            if (bi == buttonStyleOffice2007Blue)
            {
                ribbonControl.Office2007ColorTable = eOffice2007ColorScheme.Blue;
            }
            else if (bi == buttonStyleOffice2007Black)
            {
                ribbonControl.Office2007ColorTable = eOffice2007ColorScheme.Black;
            }
            else if (bi == buttonStyleOffice2007Silver)
            {
                ribbonControl.Office2007ColorTable = eOffice2007ColorScheme.Silver;
            }

            Refresh();
        }

        // Multilingual support

        #region IManMachineInterface Members

        public string GetLocalizedString(string value)
        {
            // Find a string
            try
            {
                // ResourceManager returns null for an unknown name, and any exception also gives
                // null.
                return MMO.Properties.Resources.ResourceManager.GetString(value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// No images are supplied through this interface; callers always get null.
        /// </summary>
        public Image GetImage(string value)
        {
            return null;
        }

        #endregion

        #region IUnitSettings Members

        /// <summary>
        /// Geographic when the map's coordinate system is latitude/longitude, otherwise projected.
        /// </summary>
        public GNSS.SystemType SystemType
        {
            get
            {
                if (coordSystem.IsLatLon())
                    return GNSS.SystemType.Geographic;

                return GNSS.SystemType.Projected;
            }
        }

        public GNSS.LinearUnit LinearUnit
        {
            get
            {
                // More than 3 units per meter is taken to mean feet; meters give 1, feet about
                // 3.28.
                if (coordSystem.MetersToUnits(1.0) <= 3.0)
                    return GNSS.LinearUnit.Meters;

                return GNSS.LinearUnit.Feet;
            }
        }

        /// <summary>
        /// Angles are always reported as degrees, minutes and seconds.
        /// </summary>
        public GNSS.AngularUnit AngularUnit
        {
            get
            {
                return GNSS.AngularUnit.DegreesMinutesSeconds;
            }
        }

        /// <summary>
        /// The confidence level is always Standard.
        /// </summary>
        public GNSS.ConfidenceLevel ConfidenceLevel
        {
            get
            {
                return GNSS.ConfidenceLevel.Standard;
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer's component container, which owns the image lists and the tooltip,
        /// then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: a ribbon with process, raw data and map bars and a start menu
        /// with five recent-file buttons; a status bar with progress bar, label and slider; the raw
        /// data list at the bottom, the layer tree on the left, the property grid on the right and
        /// the map view. The event handlers used above are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            ribbonControl = new RibbonControl();
            homeRibbonPanel = new RibbonPanel();
            processRibbonBar = new RibbonBar();
            startProcessButton = new ButtonItem();
            undoProcessButton = new ButtonItem();
            rawDataRibbonBar = new RibbonBar();
            addRoverDataButton = new ButtonItem();
            addReferenceDataButton = new ButtonItem();
            downloadReferenceDataButton = new ButtonItem();
            importReferenceDataButton = new ButtonItem();
            removeRawDataButton = new ButtonItem();
            mapRibbonBar = new RibbonBar();
            addLayersButton = new ButtonItem();
            createLayerButton = new ButtonItem();
            createPointShapeFile = new ButtonItem();
            createLineShapeFileButton = new ButtonItem();
            createPolygonShapeFile = new ButtonItem();
            importLayersButton = new ButtonItem();
            removeLayerButton = new ButtonItem();
            exportButton = new ButtonItem();
            homeRibbonTab = new RibbonTabItem();
            buttonChangeStyle = new ButtonItem();
            buttonStyleOffice2007Blue = new ButtonItem();
            buttonStyleOffice2007Black = new ButtonItem();
            buttonStyleOffice2007Silver = new ButtonItem();
            helpButton = new ButtonItem();
            office2007StartButton = new Office2007StartButton();
            itemContainer1 = new ItemContainer();
            itemContainer2 = new ItemContainer();
            itemContainer3 = new ItemContainer();
            newButton = new ButtonItem();
            openButton = new ButtonItem();
            itemContainer4 = new ItemContainer();
            mruLabel = new LabelItem();
            mruButton1 = new ButtonItem();
            mruButton2 = new ButtonItem();
            mruButton3 = new ButtonItem();
            mruButton4 = new ButtonItem();
            mruButton5 = new ButtonItem();
            itemContainer5 = new ItemContainer();
            optionsButton = new ButtonItem();
            exitButton = new ButtonItem();
            qatCustomizeItem1 = new QatCustomizeItem();
            buttonItem1 = new ButtonItem();
            statusBar = new Bar();
            processProgressBar = new ProgressBarItem();
            statusLabel = new LabelItem();
            statusSlider = new SliderItem();
            bottomPanel = new System.Windows.Forms.Panel();
            rawDataListViewEx = new DevComponents.DotNetBar.Controls.ListViewEx();
            fileNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            startTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
            endTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
            dataColumnHeader = new System.Windows.Forms.ColumnHeader();
            timeTagColumnHeader = new System.Windows.Forms.ColumnHeader();
            rawDataImageList = new System.Windows.Forms.ImageList(components);
            mapImageList = new System.Windows.Forms.ImageList(components);
            bottomSplitter = new ExpandableSplitter();
            leftPanel = new System.Windows.Forms.Panel();
            mapLayersTreeView = new TreeView();
            LayersToolbar = new Bar();
            labelItem5 = new LabelItem();
            leftSplitter = new ExpandableSplitter();
            rightPanel = new System.Windows.Forms.Panel();
            propertyGrid = new System.Windows.Forms.PropertyGrid();
            propertiesToolbar = new Bar();
            propertiesLabel = new LabelItem();
            rightSplitter = new ExpandableSplitter();
            buttonItem2 = new ButtonItem();
            mapView = new MapView();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            ribbonControl.SuspendLayout();
            homeRibbonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(statusBar)).BeginInit();
            bottomPanel.SuspendLayout();
            leftPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(LayersToolbar)).BeginInit();
            rightPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(propertiesToolbar)).BeginInit();
            SuspendLayout();
            // 
            // ribbonControl
            // 
            ribbonControl.CaptionVisible = true;
            ribbonControl.Controls.Add(homeRibbonPanel);
            resources.ApplyResources(ribbonControl, "ribbonControl");
            ribbonControl.EnableQatPlacement = false;
            ribbonControl.Items.AddRange(new BaseItem[] {
                homeRibbonTab,
                buttonChangeStyle,
                helpButton});
            ribbonControl.KeyTipsFont = new Font("Tahoma", 7F);
            ribbonControl.Name = "ribbonControl";
            ribbonControl.QuickToolbarItems.AddRange(new BaseItem[] {
                office2007StartButton,
                qatCustomizeItem1});
            ribbonControl.Style = eDotNetBarStyle.Office2007;
            ribbonControl.TabGroupHeight = 14;
            // 
            // homeRibbonPanel
            // 
            homeRibbonPanel.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            homeRibbonPanel.Controls.Add(processRibbonBar);
            homeRibbonPanel.Controls.Add(rawDataRibbonBar);
            homeRibbonPanel.Controls.Add(mapRibbonBar);
            resources.ApplyResources(homeRibbonPanel, "homeRibbonPanel");
            homeRibbonPanel.Name = "homeRibbonPanel";
            // 
            // processRibbonBar
            // 
            processRibbonBar.AutoOverflowEnabled = true;
            resources.ApplyResources(processRibbonBar, "processRibbonBar");
            processRibbonBar.Items.AddRange(new BaseItem[] {
                startProcessButton,
                undoProcessButton});
            processRibbonBar.LicenseKey = "DOTNETBAR-LICENSE-KEY-PLACEHOLDER";
            processRibbonBar.Name = "processRibbonBar";
            processRibbonBar.Style = eDotNetBarStyle.Office2007;
            // 
            // startProcessButton
            // 
            startProcessButton.Enabled = false;
            startProcessButton.Image = ((Image)(resources.GetObject("startProcessButton.Image")));
            startProcessButton.ImagePaddingHorizontal = 8;
            startProcessButton.ImagePosition = eImagePosition.Top;
            startProcessButton.Name = "startProcessButton";
            startProcessButton.Stretch = true;
            resources.ApplyResources(startProcessButton, "startProcessButton");
            startProcessButton.Click += new EventHandler(startProcessButton_Click);
            // 
            // undoProcessButton
            // 
            undoProcessButton.Enabled = false;
            undoProcessButton.Image = ((Image)(resources.GetObject("undoProcessButton.Image")));
            undoProcessButton.ImagePaddingHorizontal = 8;
            undoProcessButton.ImagePosition = eImagePosition.Top;
            undoProcessButton.Name = "undoProcessButton";
            resources.ApplyResources(undoProcessButton, "undoProcessButton");
            undoProcessButton.Click += new EventHandler(undoProcessButton_Click);
            // 
            // rawDataRibbonBar
            // 
            rawDataRibbonBar.AutoOverflowEnabled = true;
            resources.ApplyResources(rawDataRibbonBar, "rawDataRibbonBar");
            rawDataRibbonBar.Items.AddRange(new BaseItem[] {
                addRoverDataButton,
                addReferenceDataButton,
                removeRawDataButton});
            rawDataRibbonBar.LicenseKey = "DOTNETBAR-LICENSE-KEY-PLACEHOLDER";
            rawDataRibbonBar.Name = "rawDataRibbonBar";
            rawDataRibbonBar.Style = eDotNetBarStyle.Office2007;
            // 
            // addRoverDataButton
            // 
            addRoverDataButton.Enabled = false;
            addRoverDataButton.Image = ((Image)(resources.GetObject("addRoverDataButton.Image")));
            addRoverDataButton.ImagePaddingHorizontal = 8;
            addRoverDataButton.ImagePosition = eImagePosition.Top;
            addRoverDataButton.Name = "addRoverDataButton";
            resources.ApplyResources(addRoverDataButton, "addRoverDataButton");
            addRoverDataButton.Click += new EventHandler(addRoverDataButton_Click);
            // 
            // addReferenceDataButton
            // 
            addReferenceDataButton.AutoExpandOnClick = true;
            addReferenceDataButton.Enabled = false;
            addReferenceDataButton.Image = ((Image)(resources.GetObject("addReferenceDataButton.Image")));
            addReferenceDataButton.ImagePaddingHorizontal = 8;
            addReferenceDataButton.ImagePosition = eImagePosition.Top;
            addReferenceDataButton.Name = "addReferenceDataButton";
            addReferenceDataButton.SubItems.AddRange(new BaseItem[] {
                downloadReferenceDataButton,
                importReferenceDataButton});
            resources.ApplyResources(addReferenceDataButton, "addReferenceDataButton");
            // 
            // downloadReferenceDataButton
            // 
            downloadReferenceDataButton.ButtonStyle = eButtonStyle.ImageAndText;
            downloadReferenceDataButton.Image = ((Image)(resources.GetObject("downloadReferenceDataButton.Image")));
            downloadReferenceDataButton.ImagePaddingHorizontal = 8;
            downloadReferenceDataButton.Name = "downloadReferenceDataButton";
            resources.ApplyResources(downloadReferenceDataButton, "downloadReferenceDataButton");
            downloadReferenceDataButton.Click += new EventHandler(downloadReferenceDataButton_Click);
            // 
            // importReferenceDataButton
            // 
            importReferenceDataButton.Image = ((Image)(resources.GetObject("importReferenceDataButton.Image")));
            importReferenceDataButton.ImagePaddingHorizontal = 8;
            importReferenceDataButton.Name = "importReferenceDataButton";
            resources.ApplyResources(importReferenceDataButton, "importReferenceDataButton");
            importReferenceDataButton.Click += new EventHandler(importReferenceDataButton_Click);
            // 
            // removeRawDataButton
            // 
            removeRawDataButton.Enabled = false;
            removeRawDataButton.Image = MMO.Properties.Resources.RemoveRoverData;
            removeRawDataButton.ImagePaddingHorizontal = 8;
            removeRawDataButton.ImagePosition = eImagePosition.Top;
            removeRawDataButton.Name = "removeRawDataButton";
            resources.ApplyResources(removeRawDataButton, "removeRawDataButton");
            removeRawDataButton.Click += new EventHandler(removeRawDataButton_Click);
            // 
            // mapRibbonBar
            // 
            mapRibbonBar.AutoOverflowEnabled = true;
            resources.ApplyResources(mapRibbonBar, "mapRibbonBar");
            mapRibbonBar.Items.AddRange(new BaseItem[] {
                addLayersButton,
                removeLayerButton,
                exportButton});
            mapRibbonBar.LicenseKey = "DOTNETBAR-LICENSE-KEY-PLACEHOLDER";
            mapRibbonBar.Name = "mapRibbonBar";
            mapRibbonBar.Style = eDotNetBarStyle.Office2007;
            // 
            // addLayersButton
            // 
            addLayersButton.AutoExpandOnClick = true;
            addLayersButton.Enabled = false;
            addLayersButton.Image = ((Image)(resources.GetObject("addLayersButton.Image")));
            addLayersButton.ImagePaddingHorizontal = 8;
            addLayersButton.ImagePosition = eImagePosition.Top;
            addLayersButton.Name = "addLayersButton";
            addLayersButton.SubItems.AddRange(new BaseItem[] {
                createLayerButton,
                importLayersButton});
            resources.ApplyResources(addLayersButton, "addLayersButton");
            // 
            // createLayerButton
            // 
            createLayerButton.ButtonStyle = eButtonStyle.ImageAndText;
            createLayerButton.Image = ((Image)(resources.GetObject("createLayerButton.Image")));
            createLayerButton.ImagePaddingHorizontal = 8;
            createLayerButton.Name = "createLayerButton";
            createLayerButton.SubItems.AddRange(new BaseItem[] {
                createPointShapeFile,
                createLineShapeFileButton,
                createPolygonShapeFile});
            resources.ApplyResources(createLayerButton, "createLayerButton");
            // 
            // createPointShapeFile
            // 
            createPointShapeFile.ButtonStyle = eButtonStyle.ImageAndText;
            createPointShapeFile.Image = ((Image)(resources.GetObject("createPointShapeFile.Image")));
            createPointShapeFile.ImagePaddingHorizontal = 8;
            createPointShapeFile.Name = "createPointShapeFile";
            resources.ApplyResources(createPointShapeFile, "createPointShapeFile");
            createPointShapeFile.Click += new EventHandler(createPointShapeFile_Click);
            // 
            // createLineShapeFileButton
            // 
            createLineShapeFileButton.ButtonStyle = eButtonStyle.ImageAndText;
            createLineShapeFileButton.Image = ((Image)(resources.GetObject("createLineShapeFileButton.Image")));
            createLineShapeFileButton.ImagePaddingHorizontal = 8;
            createLineShapeFileButton.Name = "createLineShapeFileButton";
            resources.ApplyResources(createLineShapeFileButton, "createLineShapeFileButton");
            createLineShapeFileButton.Click += new EventHandler(createLineShapeFileButton_Click);
            // 
            // createPolygonShapeFile
            // 
            createPolygonShapeFile.ButtonStyle = eButtonStyle.ImageAndText;
            createPolygonShapeFile.Image = ((Image)(resources.GetObject("createPolygonShapeFile.Image")));
            createPolygonShapeFile.ImagePaddingHorizontal = 8;
            createPolygonShapeFile.Name = "createPolygonShapeFile";
            resources.ApplyResources(createPolygonShapeFile, "createPolygonShapeFile");
            createPolygonShapeFile.Click += new EventHandler(createPolygonShapeFile_Click);
            // 
            // importLayersButton
            // 
            importLayersButton.Image = ((Image)(resources.GetObject("importLayersButton.Image")));
            importLayersButton.ImagePaddingHorizontal = 8;
            importLayersButton.Name = "importLayersButton";
            resources.ApplyResources(importLayersButton, "importLayersButton");
            importLayersButton.Click += new EventHandler(importLayersButton_Click);
            // 
            // removeLayerButton
            // 
            removeLayerButton.Enabled = false;
            removeLayerButton.Image = ((Image)(resources.GetObject("removeLayerButton.Image")));
            removeLayerButton.ImagePaddingHorizontal = 8;
            removeLayerButton.ImagePosition = eImagePosition.Top;
            removeLayerButton.Name = "removeLayerButton";
            resources.ApplyResources(removeLayerButton, "removeLayerButton");
            removeLayerButton.Click += new EventHandler(removeLayerButton_Click);
            // 
            // exportButton
            // 
            exportButton.Enabled = false;
            exportButton.Image = ((Image)(resources.GetObject("exportButton.Image")));
            exportButton.ImagePaddingHorizontal = 8;
            exportButton.ImagePosition = eImagePosition.Top;
            exportButton.Name = "exportButton";
            resources.ApplyResources(exportButton, "exportButton");
            exportButton.Click += new EventHandler(exportButton_Click);
            // 
            // homeRibbonTab
            // 
            homeRibbonTab.Checked = true;
            homeRibbonTab.ImagePaddingHorizontal = 8;
            homeRibbonTab.Name = "homeRibbonTab";
            homeRibbonTab.Panel = homeRibbonPanel;
            resources.ApplyResources(homeRibbonTab, "homeRibbonTab");
            // 
            // buttonChangeStyle
            // 
            buttonChangeStyle.AutoExpandOnClick = true;
            buttonChangeStyle.ImagePaddingHorizontal = 8;
            buttonChangeStyle.ItemAlignment = eItemAlignment.Far;
            buttonChangeStyle.Name = "buttonChangeStyle";
            buttonChangeStyle.SubItems.AddRange(new BaseItem[] {
                buttonStyleOffice2007Blue,
                buttonStyleOffice2007Black,
                buttonStyleOffice2007Silver});
            resources.ApplyResources(buttonChangeStyle, "buttonChangeStyle");
            // 
            // buttonStyleOffice2007Blue
            // 
            buttonStyleOffice2007Blue.Checked = true;
            buttonStyleOffice2007Blue.ImagePaddingHorizontal = 8;
            buttonStyleOffice2007Blue.Name = "buttonStyleOffice2007Blue";
            buttonStyleOffice2007Blue.OptionGroup = "style";
            resources.ApplyResources(buttonStyleOffice2007Blue, "buttonStyleOffice2007Blue");
            buttonStyleOffice2007Blue.Click += new EventHandler(StyleChange);
            // 
            // buttonStyleOffice2007Black
            // 
            buttonStyleOffice2007Black.ImagePaddingHorizontal = 8;
            buttonStyleOffice2007Black.Name = "buttonStyleOffice2007Black";
            buttonStyleOffice2007Black.OptionGroup = "style";
            resources.ApplyResources(buttonStyleOffice2007Black, "buttonStyleOffice2007Black");
            buttonStyleOffice2007Black.Click += new EventHandler(StyleChange);
            // 
            // buttonStyleOffice2007Silver
            // 
            buttonStyleOffice2007Silver.ImagePaddingHorizontal = 8;
            buttonStyleOffice2007Silver.Name = "buttonStyleOffice2007Silver";
            buttonStyleOffice2007Silver.OptionGroup = "style";
            resources.ApplyResources(buttonStyleOffice2007Silver, "buttonStyleOffice2007Silver");
            buttonStyleOffice2007Silver.Click += new EventHandler(StyleChange);
            // 
            // helpButton
            // 
            helpButton.Image = ((Image)(resources.GetObject("helpButton.Image")));
            helpButton.ImagePaddingHorizontal = 8;
            helpButton.Name = "helpButton";
            resources.ApplyResources(helpButton, "helpButton");
            helpButton.Click += new EventHandler(helpButton_Click);
            // 
            // office2007StartButton
            // 
            office2007StartButton.AutoExpandOnClick = true;
            office2007StartButton.CanCustomize = false;
            office2007StartButton.HotTrackingStyle = eHotTrackingStyle.Image;
            office2007StartButton.Image = ((Image)(resources.GetObject("office2007StartButton.Image")));
            office2007StartButton.ImagePaddingHorizontal = 2;
            office2007StartButton.ImagePaddingVertical = 2;
            office2007StartButton.Name = "office2007StartButton";
            office2007StartButton.ShowSubItems = false;
            office2007StartButton.SubItems.AddRange(new BaseItem[] {
                itemContainer1});
            resources.ApplyResources(office2007StartButton, "office2007StartButton");
            office2007StartButton.ExpandChange += new EventHandler(office2007StartButton_ExpandChange);
            // 
            // itemContainer1
            // 
            itemContainer1.BackgroundStyle.Class = "RibbonFileMenuContainer";
            itemContainer1.LayoutOrientation = eOrientation.Vertical;
            itemContainer1.MinimumSize = new Size(0, 0);
            itemContainer1.Name = "itemContainer1";
            itemContainer1.SubItems.AddRange(new BaseItem[] {
                itemContainer2,
                itemContainer5});
            // 
            // itemContainer2
            // 
            itemContainer2.BackgroundStyle.Class = "RibbonFileMenuTwoColumnContainer";
            itemContainer2.ItemSpacing = 0;
            itemContainer2.MinimumSize = new Size(0, 0);
            itemContainer2.Name = "itemContainer2";
            itemContainer2.SubItems.AddRange(new BaseItem[] {
                itemContainer3,
                itemContainer4});
            // 
            // itemContainer3
            // 
            itemContainer3.BackgroundStyle.Class = "RibbonFileMenuColumnOneContainer";
            itemContainer3.LayoutOrientation = eOrientation.Vertical;
            itemContainer3.MinimumSize = new Size(120, 0);
            itemContainer3.Name = "itemContainer3";
            itemContainer3.SubItems.AddRange(new BaseItem[] {
                newButton,
                openButton});
            // 
            // newButton
            // 
            newButton.ButtonStyle = eButtonStyle.ImageAndText;
            newButton.Image = ((Image)(resources.GetObject("newButton.Image")));
            newButton.ImagePaddingHorizontal = 8;
            newButton.Name = "newButton";
            newButton.SubItemsExpandWidth = 24;
            resources.ApplyResources(newButton, "newButton");
            newButton.Click += new EventHandler(newButton_Click);
            // 
            // openButton
            // 
            openButton.ButtonStyle = eButtonStyle.ImageAndText;
            openButton.Image = ((Image)(resources.GetObject("openButton.Image")));
            openButton.ImagePaddingHorizontal = 8;
            openButton.Name = "openButton";
            openButton.SubItemsExpandWidth = 24;
            resources.ApplyResources(openButton, "openButton");
            openButton.Click += new EventHandler(openButton_Click);
            // 
            // itemContainer4
            // 
            itemContainer4.BackgroundStyle.Class = "RibbonFileMenuColumnTwoContainer";
            itemContainer4.LayoutOrientation = eOrientation.Vertical;
            itemContainer4.MinimumSize = new Size(180, 0);
            itemContainer4.Name = "itemContainer4";
            itemContainer4.SubItems.AddRange(new BaseItem[] {
                mruLabel,
                mruButton1,
                mruButton2,
                mruButton3,
                mruButton4,
                mruButton5});
            // 
            // mruLabel
            // 
            mruLabel.BorderSide = eBorderSide.Bottom;
            mruLabel.BorderType = eBorderType.Etched;
            mruLabel.CanCustomize = false;
            mruLabel.Name = "mruLabel";
            mruLabel.PaddingBottom = 2;
            mruLabel.PaddingTop = 2;
            mruLabel.Stretch = true;
            resources.ApplyResources(mruLabel, "mruLabel");
            // 
            // mruButton1
            // 
            mruButton1.CanCustomize = false;
            mruButton1.ImagePaddingHorizontal = 8;
            mruButton1.Name = "mruButton1";
            resources.ApplyResources(mruButton1, "mruButton1");
            mruButton1.Click += new EventHandler(mruButton_Click);
            // 
            // mruButton2
            // 
            mruButton2.CanCustomize = false;
            mruButton2.ImagePaddingHorizontal = 8;
            mruButton2.Name = "mruButton2";
            resources.ApplyResources(mruButton2, "mruButton2");
            mruButton2.Click += new EventHandler(mruButton_Click);
            // 
            // mruButton3
            // 
            mruButton3.CanCustomize = false;
            mruButton3.ImagePaddingHorizontal = 8;
            mruButton3.Name = "mruButton3";
            resources.ApplyResources(mruButton3, "mruButton3");
            mruButton3.Click += new EventHandler(mruButton_Click);
            // 
            // mruButton4
            // 
            mruButton4.CanCustomize = false;
            mruButton4.ImagePaddingHorizontal = 8;
            mruButton4.Name = "mruButton4";
            resources.ApplyResources(mruButton4, "mruButton4");
            mruButton4.Click += new EventHandler(mruButton_Click);
            // 
            // mruButton5
            // 
            mruButton5.CanCustomize = false;
            mruButton5.ImagePaddingHorizontal = 8;
            mruButton5.Name = "mruButton5";
            resources.ApplyResources(mruButton5, "mruButton5");
            mruButton5.Click += new EventHandler(mruButton_Click);
            // 
            // itemContainer5
            // 
            itemContainer5.BackgroundStyle.Class = "RibbonFileMenuBottomContainer";
            itemContainer5.HorizontalItemAlignment = eHorizontalItemsAlignment.Right;
            itemContainer5.MinimumSize = new Size(0, 0);
            itemContainer5.Name = "itemContainer5";
            itemContainer5.SubItems.AddRange(new BaseItem[] {
                optionsButton,
                exitButton});
            // 
            // optionsButton
            // 
            optionsButton.ButtonStyle = eButtonStyle.ImageAndText;
            optionsButton.ColorTable = eButtonColor.OrangeWithBackground;
            optionsButton.Image = ((Image)(resources.GetObject("optionsButton.Image")));
            optionsButton.ImagePaddingHorizontal = 8;
            optionsButton.Name = "optionsButton";
            optionsButton.SubItemsExpandWidth = 24;
            resources.ApplyResources(optionsButton, "optionsButton");
            optionsButton.Click += new EventHandler(optionsButton_Click);
            // 
            // exitButton
            // 
            exitButton.ButtonStyle = eButtonStyle.ImageAndText;
            exitButton.ColorTable = eButtonColor.OrangeWithBackground;
            exitButton.Image = ((Image)(resources.GetObject("exitButton.Image")));
            exitButton.ImagePaddingHorizontal = 8;
            exitButton.Name = "exitButton";
            exitButton.SubItemsExpandWidth = 24;
            resources.ApplyResources(exitButton, "exitButton");
            exitButton.Click += new EventHandler(exitButton_Click);
            // 
            // qatCustomizeItem1
            // 
            qatCustomizeItem1.Name = "qatCustomizeItem1";
            // 
            // buttonItem1
            // 
            buttonItem1.ImagePaddingHorizontal = 8;
            buttonItem1.Name = "buttonItem1";
            resources.ApplyResources(buttonItem1, "buttonItem1");
            // 
            // statusBar
            // 
            resources.ApplyResources(statusBar, "statusBar");
            statusBar.AccessibleRole = AccessibleRole.StatusBar;
            statusBar.BarType = eBarType.StatusBar;
            statusBar.GrabHandleStyle = eGrabHandleStyle.ResizeHandle;
            statusBar.Items.AddRange(new BaseItem[] {
                processProgressBar,
                statusLabel,
                statusSlider});
            statusBar.ItemSpacing = 2;
            statusBar.Name = "statusBar";
            statusBar.Stretch = true;
            statusBar.Style = eDotNetBarStyle.Office2007;
            statusBar.TabStop = false;
            // 
            // processProgressBar
            // 
            processProgressBar.ChunkGradientAngle = 0F;
            processProgressBar.MenuVisibility = eMenuVisibility.VisibleAlways;
            processProgressBar.Name = "processProgressBar";
            processProgressBar.RecentlyUsed = false;
            processProgressBar.Visible = false;
            // 
            // statusLabel
            // 
            statusLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            statusLabel.Name = "statusLabel";
            resources.ApplyResources(statusLabel, "statusLabel");
            // 
            // statusSlider
            // 
            resources.ApplyResources(statusSlider, "statusSlider");
            statusSlider.LabelWidth = 1;
            statusSlider.Name = "statusSlider";
            statusSlider.TrackMarker = false;
            statusSlider.Value = 0;
            statusSlider.Visible = false;
            statusSlider.Width = 100;
            statusSlider.ValueChanged += new EventHandler(statusSlider_ValueChanged);
            // 
            // bottomPanel
            // 
            bottomPanel.Controls.Add(rawDataListViewEx);
            resources.ApplyResources(bottomPanel, "bottomPanel");
            bottomPanel.Name = "bottomPanel";
            // 
            // rawDataListViewEx
            // 
            rawDataListViewEx.Border.Class = "ListViewBorder";
            rawDataListViewEx.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                fileNameColumnHeader,
                startTimeColumnHeader,
                endTimeColumnHeader,
                dataColumnHeader,
                timeTagColumnHeader});
            resources.ApplyResources(rawDataListViewEx, "rawDataListViewEx");
            rawDataListViewEx.FullRowSelect = true;
            rawDataListViewEx.GridLines = true;
            rawDataListViewEx.MultiSelect = false;
            rawDataListViewEx.Name = "rawDataListViewEx";
            rawDataListViewEx.SmallImageList = rawDataImageList;
            rawDataListViewEx.UseCompatibleStateImageBehavior = false;
            rawDataListViewEx.View = View.Details;
            rawDataListViewEx.SelectedIndexChanged += new EventHandler(rawDataListViewEx_SelectedIndexChanged);
            rawDataListViewEx.Leave += new EventHandler(rawDataListViewEx_Leave);
            rawDataListViewEx.Enter += new EventHandler(rawDataListViewEx_Enter);
            rawDataListViewEx.KeyDown += new KeyEventHandler(rawDataListViewEx_KeyDown);
            rawDataListViewEx.DrawSubItem += new DrawListViewSubItemEventHandler(rawDataListViewEx_DrawSubItem);
            // 
            // fileNameColumnHeader
            // 
            resources.ApplyResources(fileNameColumnHeader, "fileNameColumnHeader");
            // 
            // startTimeColumnHeader
            // 
            resources.ApplyResources(startTimeColumnHeader, "startTimeColumnHeader");
            // 
            // endTimeColumnHeader
            // 
            resources.ApplyResources(endTimeColumnHeader, "endTimeColumnHeader");
            // 
            // dataColumnHeader
            // 
            resources.ApplyResources(dataColumnHeader, "dataColumnHeader");
            // 
            // timeTagColumnHeader
            // 
            resources.ApplyResources(timeTagColumnHeader, "timeTagColumnHeader");
            // 
            // rawDataImageList
            // 
            rawDataImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("rawDataImageList.ImageStream")));
            rawDataImageList.TransparentColor = Color.Transparent;
            rawDataImageList.Images.SetKeyName(0, "reference.png");
            rawDataImageList.Images.SetKeyName(1, "mobile.png");
            // 
            // mapImageList
            // 
            mapImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("mapImageList.ImageStream")));
            mapImageList.TransparentColor = Color.Transparent;
            mapImageList.Images.SetKeyName(0, "map.png");
            // 
            // bottomSplitter
            // 
            bottomSplitter.BackColor2 = Color.FromArgb(101, 147, 207);
            bottomSplitter.BackColor2SchemePart = eColorSchemePart.PanelBorder;
            bottomSplitter.BackColorSchemePart = eColorSchemePart.PanelBackground;
            resources.ApplyResources(bottomSplitter, "bottomSplitter");
            bottomSplitter.ExpandableControl = bottomPanel;
            bottomSplitter.ExpandFillColor = Color.FromArgb(101, 147, 207);
            bottomSplitter.ExpandFillColorSchemePart = eColorSchemePart.PanelBorder;
            bottomSplitter.ExpandLineColor = Color.FromArgb(0, 0, 0);
            bottomSplitter.ExpandLineColorSchemePart = eColorSchemePart.ItemText;
            bottomSplitter.GripDarkColor = Color.FromArgb(0, 0, 0);
            bottomSplitter.GripDarkColorSchemePart = eColorSchemePart.ItemText;
            bottomSplitter.GripLightColor = Color.FromArgb(227, 239, 255);
            bottomSplitter.GripLightColorSchemePart = eColorSchemePart.BarBackground;
            bottomSplitter.HotBackColor = Color.FromArgb(252, 151, 61);
            bottomSplitter.HotBackColor2 = Color.FromArgb(255, 184, 94);
            bottomSplitter.HotBackColor2SchemePart = eColorSchemePart.ItemPressedBackground2;
            bottomSplitter.HotBackColorSchemePart = eColorSchemePart.ItemPressedBackground;
            bottomSplitter.HotExpandFillColor = Color.FromArgb(101, 147, 207);
            bottomSplitter.HotExpandFillColorSchemePart = eColorSchemePart.PanelBorder;
            bottomSplitter.HotExpandLineColor = Color.FromArgb(0, 0, 0);
            bottomSplitter.HotExpandLineColorSchemePart = eColorSchemePart.ItemText;
            bottomSplitter.HotGripDarkColor = Color.FromArgb(101, 147, 207);
            bottomSplitter.HotGripDarkColorSchemePart = eColorSchemePart.PanelBorder;
            bottomSplitter.HotGripLightColor = Color.FromArgb(227, 239, 255);
            bottomSplitter.HotGripLightColorSchemePart = eColorSchemePart.BarBackground;
            bottomSplitter.Name = "bottomSplitter";
            bottomSplitter.Style = eSplitterStyle.Office2007;
            bottomSplitter.TabStop = false;
            // 
            // leftPanel
            // 
            leftPanel.Controls.Add(mapLayersTreeView);
            leftPanel.Controls.Add(LayersToolbar);
            resources.ApplyResources(leftPanel, "leftPanel");
            leftPanel.Name = "leftPanel";
            // 
            // mapLayersTreeView
            // 
            mapLayersTreeView.CheckBoxes = true;
            resources.ApplyResources(mapLayersTreeView, "mapLayersTreeView");
            mapLayersTreeView.HideSelection = false;
            mapLayersTreeView.ImageList = mapImageList;
            mapLayersTreeView.Name = "mapLayersTreeView";
            mapLayersTreeView.ShowLines = false;
            mapLayersTreeView.ShowPlusMinus = false;
            mapLayersTreeView.ShowRootLines = false;
            mapLayersTreeView.AfterCheck += new TreeViewEventHandler(mapLayersTreeView_AfterCheck);
            mapLayersTreeView.Enter += new EventHandler(mapLayersTreeView_Enter);
            mapLayersTreeView.AfterSelect += new TreeViewEventHandler(mapLayersTreeView_AfterSelect);
            mapLayersTreeView.Leave += new EventHandler(mapLayersTreeView_Leave);
            mapLayersTreeView.MouseMove += new MouseEventHandler(mapLayersTreeView_MouseMove);
            mapLayersTreeView.KeyDown += new KeyEventHandler(mapLayersTreeView_KeyDown);
            // 
            // LayersToolbar
            // 
            resources.ApplyResources(LayersToolbar, "LayersToolbar");
            LayersToolbar.DockSide = eDockSide.Left;
            LayersToolbar.Items.AddRange(new BaseItem[] {
                labelItem5});
            LayersToolbar.Name = "LayersToolbar";
            LayersToolbar.Stretch = true;
            LayersToolbar.Style = eDotNetBarStyle.Office2007;
            LayersToolbar.TabStop = false;
            // 
            // labelItem5
            // 
            labelItem5.Name = "labelItem5";
            resources.ApplyResources(labelItem5, "labelItem5");
            // 
            // leftSplitter
            // 
            leftSplitter.BackColor2 = Color.FromArgb(101, 147, 207);
            leftSplitter.BackColor2SchemePart = eColorSchemePart.PanelBorder;
            leftSplitter.BackColorSchemePart = eColorSchemePart.PanelBackground;
            leftSplitter.ExpandableControl = leftPanel;
            leftSplitter.ExpandFillColor = Color.FromArgb(101, 147, 207);
            leftSplitter.ExpandFillColorSchemePart = eColorSchemePart.PanelBorder;
            leftSplitter.ExpandLineColor = Color.FromArgb(0, 0, 0);
            leftSplitter.ExpandLineColorSchemePart = eColorSchemePart.ItemText;
            leftSplitter.GripDarkColor = Color.FromArgb(0, 0, 0);
            leftSplitter.GripDarkColorSchemePart = eColorSchemePart.ItemText;
            leftSplitter.GripLightColor = Color.FromArgb(227, 239, 255);
            leftSplitter.GripLightColorSchemePart = eColorSchemePart.BarBackground;
            leftSplitter.HotBackColor = Color.FromArgb(252, 151, 61);
            leftSplitter.HotBackColor2 = Color.FromArgb(255, 184, 94);
            leftSplitter.HotBackColor2SchemePart = eColorSchemePart.ItemPressedBackground2;
            leftSplitter.HotBackColorSchemePart = eColorSchemePart.ItemPressedBackground;
            leftSplitter.HotExpandFillColor = Color.FromArgb(101, 147, 207);
            leftSplitter.HotExpandFillColorSchemePart = eColorSchemePart.PanelBorder;
            leftSplitter.HotExpandLineColor = Color.FromArgb(0, 0, 0);
            leftSplitter.HotExpandLineColorSchemePart = eColorSchemePart.ItemText;
            leftSplitter.HotGripDarkColor = Color.FromArgb(101, 147, 207);
            leftSplitter.HotGripDarkColorSchemePart = eColorSchemePart.PanelBorder;
            leftSplitter.HotGripLightColor = Color.FromArgb(227, 239, 255);
            leftSplitter.HotGripLightColorSchemePart = eColorSchemePart.BarBackground;
            resources.ApplyResources(leftSplitter, "leftSplitter");
            leftSplitter.Name = "leftSplitter";
            leftSplitter.Style = eSplitterStyle.Office2007;
            leftSplitter.TabStop = false;
            // 
            // rightPanel
            // 
            rightPanel.Controls.Add(propertyGrid);
            rightPanel.Controls.Add(propertiesToolbar);
            resources.ApplyResources(rightPanel, "rightPanel");
            rightPanel.Name = "rightPanel";
            // 
            // propertyGrid
            // 
            resources.ApplyResources(propertyGrid, "propertyGrid");
            propertyGrid.Name = "propertyGrid";
            propertyGrid.PropertySort = PropertySort.NoSort;
            propertyGrid.ToolbarVisible = false;
            // 
            // propertiesToolbar
            // 
            resources.ApplyResources(propertiesToolbar, "propertiesToolbar");
            propertiesToolbar.DockSide = eDockSide.Right;
            propertiesToolbar.Items.AddRange(new BaseItem[] {
                propertiesLabel});
            propertiesToolbar.Name = "propertiesToolbar";
            propertiesToolbar.Stretch = true;
            propertiesToolbar.Style = eDotNetBarStyle.Office2007;
            propertiesToolbar.TabStop = false;
            // 
            // propertiesLabel
            // 
            propertiesLabel.Name = "propertiesLabel";
            resources.ApplyResources(propertiesLabel, "propertiesLabel");
            // 
            // rightSplitter
            // 
            rightSplitter.BackColor2 = Color.FromArgb(101, 147, 207);
            rightSplitter.BackColor2SchemePart = eColorSchemePart.PanelBorder;
            rightSplitter.BackColorSchemePart = eColorSchemePart.PanelBackground;
            resources.ApplyResources(rightSplitter, "rightSplitter");
            rightSplitter.ExpandableControl = rightPanel;
            rightSplitter.ExpandFillColor = Color.FromArgb(101, 147, 207);
            rightSplitter.ExpandFillColorSchemePart = eColorSchemePart.PanelBorder;
            rightSplitter.ExpandLineColor = Color.FromArgb(0, 0, 0);
            rightSplitter.ExpandLineColorSchemePart = eColorSchemePart.ItemText;
            rightSplitter.GripDarkColor = Color.FromArgb(0, 0, 0);
            rightSplitter.GripDarkColorSchemePart = eColorSchemePart.ItemText;
            rightSplitter.GripLightColor = Color.FromArgb(227, 239, 255);
            rightSplitter.GripLightColorSchemePart = eColorSchemePart.BarBackground;
            rightSplitter.HotBackColor = Color.FromArgb(252, 151, 61);
            rightSplitter.HotBackColor2 = Color.FromArgb(255, 184, 94);
            rightSplitter.HotBackColor2SchemePart = eColorSchemePart.ItemPressedBackground2;
            rightSplitter.HotBackColorSchemePart = eColorSchemePart.ItemPressedBackground;
            rightSplitter.HotExpandFillColor = Color.FromArgb(101, 147, 207);
            rightSplitter.HotExpandFillColorSchemePart = eColorSchemePart.PanelBorder;
            rightSplitter.HotExpandLineColor = Color.FromArgb(0, 0, 0);
            rightSplitter.HotExpandLineColorSchemePart = eColorSchemePart.ItemText;
            rightSplitter.HotGripDarkColor = Color.FromArgb(101, 147, 207);
            rightSplitter.HotGripDarkColorSchemePart = eColorSchemePart.PanelBorder;
            rightSplitter.HotGripLightColor = Color.FromArgb(227, 239, 255);
            rightSplitter.HotGripLightColorSchemePart = eColorSchemePart.BarBackground;
            rightSplitter.Name = "rightSplitter";
            rightSplitter.Style = eSplitterStyle.Office2007;
            rightSplitter.TabStop = false;
            // 
            // buttonItem2
            // 
            buttonItem2.AutoExpandOnClick = true;
            buttonItem2.Image = ((Image)(resources.GetObject("buttonItem2.Image")));
            buttonItem2.ImagePaddingHorizontal = 8;
            buttonItem2.ImagePosition = eImagePosition.Top;
            buttonItem2.Name = "buttonItem2";
            resources.ApplyResources(buttonItem2, "buttonItem2");
            // 
            // mapView
            // 
            mapView.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(mapView, "mapView");
            mapView.Name = "mapView";
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mapView);
            Controls.Add(rightSplitter);
            Controls.Add(rightPanel);
            Controls.Add(leftSplitter);
            Controls.Add(leftPanel);
            Controls.Add(bottomSplitter);
            Controls.Add(bottomPanel);
            Controls.Add(statusBar);
            Controls.Add(ribbonControl);
            Name = "MainForm";
            WindowState = FormWindowState.Maximized;
            Shown += new EventHandler(MainForm_Shown);
            FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            ribbonControl.ResumeLayout(false);
            ribbonControl.PerformLayout();
            homeRibbonPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(statusBar)).EndInit();
            bottomPanel.ResumeLayout(false);
            leftPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(LayersToolbar)).EndInit();
            rightPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(propertiesToolbar)).EndInit();
            ResumeLayout(false);
        }
    }
}
