/*
 * Lets the user pick a coordinate system for a TransfoProxy.MCoordSystemEx from three linked lists
 * (filter, datum, grid) and a geoid list, and applies the choice to that object when the dialog
 * closes with OK. On Load, systems are read as WKT lines from Predefined.csl and User.csl beside
 * the executable, after a built-in WGS 84 entry. Each system is named by its first quoted string
 * in the form filter/datum/grid, and the GSCO helpers split that name. arrayWKT and
 * m_iSystems_count hold the loaded entries and are shared by every list builder, which assume that
 * entries of one filter and datum sit next to each other. The New and Properties buttons open
 * CoordinateSystemParamForm, and a saved new system is written to User.csl and shown in the lists.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar;
using System.Collections.Generic;
using TransfoProxy;
using System.IO;

namespace MMO
{
    public class CoordinateSystemForm : Office2007Form
    {
        /// <summary>
        /// List of the available projection types.
        /// </summary>
        public static List<string> arrayProjectionTypes = new List<string>();

        /// <summary>
        /// Predifined Coordinate System List Name.
        /// </summary>
        const string PREDEFINED_CSL = "Predefined.csl";
        /// <summary>
        /// User Coordinate System List Name.
        /// </summary>
        const string USER_CSL = "User.csl";
        /// <summary>
        /// Define how the angle in the wkt are defined.
        /// </summary>
        const double dRAD_PER_DEG = (Math.PI / 180.0);

        /// <summary>
        /// A system named just "WGS 84", like the built-in entry Load adds, has no slash; the list
        /// builders put it under NO_COUNTRY_AREA with datum WGS 84, and CSNameRestituion maps the
        /// full lat/long name back to it.
        /// </summary>
        const string WGS84_NAME = "WGS 84";
        const string NOC_WGS84_NOP_NAME = "World Geodetic System/WGS 84/Latitude/Longitude";
        const string NOC_WGS84_NAME = "World Geodetic System/WGS 84";
        const string NO_COUNTRY_AREA = "World Geodetic System";

        /// <summary>
        /// Grid part used for geographic systems, whose names have only filter and datum; the grid
        /// list shows it as the localized LatitudeLongitude resource instead.
        /// </summary>
        public const string NO_PROJECTION = "Latitude/Longitude";

        /// <summary>
        /// Projection names as they appear in PROJECTION["..."] of a WKT; CSnameControlFromWKT
        /// accepts a projection only if it is one of those added to arrayProjectionTypes.
        /// </summary>
        public const string CS_PCN_Transverse_Mercator = "Transverse_Mercator";
        public const string CS_PCN_Lambert_Conformal_Conic_1SP = "Lambert_Conformal_Conic_1SP";
        public const string CS_PCN_Lambert_Conformal_Conic_2SP = "Lambert_Conformal_Conic_2SP";
        public const string CS_PCN_Oblique_Stereographic = "Oblique_Stereographic";
        public const string CS_PCN_Oblique_Mercator_83 = "Oblique_Mercator_83";
        public const string CS_PCN_Hotine_Oblique_Mercator = "Hotine_Oblique_Mercator";
        public const string CS_PCN_Stereographic = "Stereographic";
        public const string CS_PCN_Lambert_Conformal_Conic_27 = "Lambert_Conformal_Conic_27";
        public const string CS_PCN_Transverse_Mercator_27 = "Transverse_Mercator_27";
        public const string CS_PCN_Transverse_Mercator_Alaska_27 = "Transverse_Mercator_Alaska_27";
        public const string CS_PCN_Oblique_Mercator_27 = "Oblique_Mercator_27";
        public const string CS_PCN_Ground_System = "Ground_System";
        public const string CS_PCN_Ground_System_Azimuth = "Ground_System_Azimuth";
        public const string CS_PCN_Transverse_Mercator_OSTN02 = "Transverse_Mercator_OSTN02";
        public const string CS_PCN_Oblique_Stereographic_RD2000 = "Oblique_Stereographic_RD2000";
        public const string CS_PCN_Oblique_Stereographic_RD2004 = "Oblique_Stereographic_RD2004";
        public const string CS_PCN_Oblique_Mercator = "Oblique_Mercator";
        public const string CS_PCN_Lambert_Conformal_Conic_2SP_Belgium = "Lambert_Conformal_Conic_2SP_Belgium";
        public const string CS_PCN_Cassini_Soldner = "Cassini_Soldner";
        public const string CS_PCN_Transverse_Mercator_34 = "Transverse_Mercator_34";
        public const string CS_PCN_Oblique_Mercator_HD72 = "Oblique_Mercator_HD72";
        public const string CS_PCN_Krovak_Oblique_Conic_Conformal = "Krovak_Oblique_Conic_Conformal";
        public const string CS_PCN_Lambert_Conformal_Conic = "Lambert_Conformal_Conic";
        public const string CS_PCN_Gauss_Cruger = "Gauss_Kruger";
        public const string CS_PCN_Transverse_Mercator_GGRS87 = "Transverse_Mercator_GGRS87";

        const int NUMBER_PRTYPE = 22;

        /// <summary>
        /// Filter of systems created with the New button; NEW is the datum name in that button's
        /// template WKT.
        /// </summary>
        const string USER = "USER";
        const string NEW_DATUM = "NEW";

        /// <summary>
        /// Geoid name stored when no geoid is used; it equals the VERT_DATUM name in the WKT
        /// templates of Load and newButton_Click.
        /// </summary>
        private const string ELLIPSOID = "Ellipsoid";

        private System.ComponentModel.IContainer components = null;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.LabelX labelX3;
        private DevComponents.DotNetBar.Controls.ComboBoxEx m_CountriesList;
        private DevComponents.DotNetBar.Controls.ComboBoxEx m_DatumsList;
        private DevComponents.DotNetBar.Controls.ComboBoxEx m_GridsList;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevComponents.DotNetBar.ButtonX propertiesButton;
        private DevComponents.DotNetBar.ButtonX newButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevComponents.DotNetBar.ButtonX cancelButton;
        private DevComponents.DotNetBar.ButtonX okButton;
        private DevComponents.DotNetBar.Controls.ComboBoxEx m_GeoidsList;
        private DevComponents.DotNetBar.LabelX labelX4;
        private DevComponents.DotNetBar.PanelEx panelEx1;

        double DegreesToRadians(double dDegrees)
        {
            return dDegrees * Math.PI / 180;
        }
        double RadiansToDegrees(double dRadians)
        {
            return dRadians * (180 / Math.PI);
        }

        /// <summary>
        /// Loaded WKT lines without their trailing ';', in load order: built-in WGS 84, predefined,
        /// user, then the initial system if nothing matched it. UserCslCreationChange inserts into
        /// it and the parameter dialog receives the same list.
        /// </summary>
        List<string> arrayWKT = new List<string>();

        /// <summary>
        /// Object the dialog reads the initial system from and writes the chosen one into.
        /// </summary>
        TransfoProxy.MCoordSystemEx coordSystem = null;
        bool m_bIsValid = false;
        bool m_bToDegrees;
        /// <summary>
        /// Index in arrayWKT of the built-in WGS 84 entry, set in Load before it is added.
        /// </summary>
        int m_index_WGS84;
        int m_index_Filter;
        int m_index_Datum;
        int m_index_Grid;
        /// <summary>
        /// Store the full pathname of predefined coordinate system list.
        /// </summary>
        string strPredifinedFile;
        /// <summary>
        /// Store the full pathname of user coordinate system list.
        /// </summary>
        string strUserFile;
        /// <summary>
        /// 57.29577951308231 is 180/π, the number of degrees in one radian.
        /// </summary>
        double m_dDegreesPerUnit;

        /// <summary>
        /// WKT to apply to coordSystem. During Load it also marks whether the initial system has
        /// been found among the loaded lines: it equals m_initWKT once matched.
        /// </summary>
        string m_currWKT;
        /// <summary>
        /// WKT of the system coordSystem held when the dialog loaded, after name normalization;
        /// empty if coordSystem was null.
        /// </summary>
        string m_initWKT;
        /// <summary>
        /// In/out buffer of CSnameControlFromWKT: the caller puts a WKT line here, and it comes
        /// back with a normalized name, or empty if rejected.
        /// </summary>
        string m_changedWKT;

        /// <summary>
        /// Datum last shown, so that m_DatumsList_SelectionChangeCommitted can ignore a commit that
        /// keeps the same datum.
        /// </summary>
        string m_sCurDatum;
        /// <summary>
        /// Vertical datum name passed to SetVerticalDatum: ELLIPSOID, the EGM84 label, or a .geo
        /// file name without extension; m_GeoidsUse tells whether it is a real geoid.
        /// </summary>
        string m_sCurGeoid;
        string m_sEllipsoidDatum;
        string m_sEGM84Datum;
        bool m_bIsGeodetic;
        bool m_bIsProjected;
        bool m_bIsGeocentric;
        bool m_GeoidsUse;

        /// <summary>
        /// Number of entries in arrayWKT that the list builders scan; it is raised together with
        /// every addition to arrayWKT.
        /// </summary>
        int m_iSystems_count;

        /// <summary>
        /// Set false only when the chosen system is under the USER filter.
        /// </summary>
        bool f_read_only;

        CoordinateSystemParamForm m_pCSDataDlg = null;

        /// <summary>
        /// Constructor of the dialog.
        /// </summary>
        public CoordinateSystemForm(TransfoProxy.MCoordSystemEx coordSystem)
        {
            this.coordSystem = coordSystem;
            m_bIsValid = false;
            m_bToDegrees = false;
            m_index_Filter = -1;
            m_index_Datum = -1;
            m_index_Grid = -1;
            m_bIsGeodetic = false;
            m_bIsProjected = false;
            m_bIsGeocentric = false;
            m_dDegreesPerUnit = 57.29577951308231;
            m_iSystems_count = 0;
            m_index_WGS84 = 0;
            m_sCurDatum = "";
            m_sCurGeoid = "";

            strPredifinedFile = System.IO.Path.Combine(Application.StartupPath, PREDEFINED_CSL);
            strUserFile = System.IO.Path.Combine(Application.StartupPath, USER_CSL);

            m_currWKT = "";
            m_initWKT = "";
            m_changedWKT = "";
            {
                // The list is static, so later dialogs reuse it as is.
                if (arrayProjectionTypes.Count == 0)
                {
                    // The list is static and filled once per process. NUMBER_PRTYPE (22) is how
                    // many entries CSnameControlFromWKT compares, and the projection names are
                    // accepted only if found there.
                    arrayProjectionTypes.Add(NO_PROJECTION);
                    arrayProjectionTypes.Add(CS_PCN_Cassini_Soldner);
                    arrayProjectionTypes.Add(CS_PCN_Hotine_Oblique_Mercator);
                    arrayProjectionTypes.Add(CS_PCN_Krovak_Oblique_Conic_Conformal);
                    arrayProjectionTypes.Add(CS_PCN_Lambert_Conformal_Conic_1SP);
                    arrayProjectionTypes.Add(CS_PCN_Lambert_Conformal_Conic_2SP);
                    arrayProjectionTypes.Add(CS_PCN_Lambert_Conformal_Conic_2SP_Belgium);
                    arrayProjectionTypes.Add(CS_PCN_Lambert_Conformal_Conic_27);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Mercator);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Mercator_27);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Mercator_83);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Mercator_HD72);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Stereographic);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Stereographic_RD2000);
                    arrayProjectionTypes.Add(CS_PCN_Oblique_Stereographic_RD2004);
                    arrayProjectionTypes.Add(CS_PCN_Stereographic);
                    arrayProjectionTypes.Add(CS_PCN_Transverse_Mercator);
                    arrayProjectionTypes.Add(CS_PCN_Transverse_Mercator_27);
                    arrayProjectionTypes.Add(CS_PCN_Transverse_Mercator_34);
                    arrayProjectionTypes.Add(CS_PCN_Transverse_Mercator_Alaska_27);
                    arrayProjectionTypes.Add(CS_PCN_Transverse_Mercator_GGRS87);
                    arrayProjectionTypes.Add(CS_PCN_Transverse_Mercator_OSTN02);
                }
            }

            // Localized labels for the first two geoid entries;
            // m_GeoidsList_SelectionChangeCommitted compares against m_sEllipsoidDatum to switch
            // geoids off.
            m_sEllipsoidDatum = MMO.Properties.Resources.EllipsoidDatum;
            m_sEGM84Datum =  MMO.Properties.Resources.EGM84Datum;
            m_GeoidsUse = false;

            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, takes text and layout from the form resources, and wires the
        /// handlers. OK and Cancel only set DialogResult; the work for OK runs in
        /// CoordinateSystemForm_FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoordinateSystemForm));
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.labelX3 = new DevComponents.DotNetBar.LabelX();
            this.m_CountriesList = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.m_DatumsList = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.m_GridsList = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.propertiesButton = new DevComponents.DotNetBar.ButtonX();
            this.newButton = new DevComponents.DotNetBar.ButtonX();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.cancelButton = new DevComponents.DotNetBar.ButtonX();
            this.okButton = new DevComponents.DotNetBar.ButtonX();
            this.m_GeoidsList = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.labelX4 = new DevComponents.DotNetBar.LabelX();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.SuspendLayout();
            // labelX1
            resources.ApplyResources(this.labelX1, "labelX1");
            this.labelX1.BackColor = System.Drawing.Color.Transparent;
            this.labelX1.Name = "labelX1";
            // labelX2
            resources.ApplyResources(this.labelX2, "labelX2");
            this.labelX2.BackColor = System.Drawing.Color.Transparent;
            this.labelX2.Name = "labelX2";
            // labelX3
            resources.ApplyResources(this.labelX3, "labelX3");
            this.labelX3.BackColor = System.Drawing.Color.Transparent;
            this.labelX3.Name = "labelX3";
            // m_CountriesList
            this.m_CountriesList.DisplayMember = "Text";
            this.m_CountriesList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_CountriesList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_CountriesList.FormattingEnabled = true;
            resources.ApplyResources(this.m_CountriesList, "m_CountriesList");
            this.m_CountriesList.Name = "m_CountriesList";
            this.m_CountriesList.SelectionChangeCommitted += new System.EventHandler(this.m_CountriesList_SelectionChangeCommitted);
            // m_DatumsList
            this.m_DatumsList.DisplayMember = "Text";
            this.m_DatumsList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_DatumsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_DatumsList.FormattingEnabled = true;
            resources.ApplyResources(this.m_DatumsList, "m_DatumsList");
            this.m_DatumsList.Name = "m_DatumsList";
            this.m_DatumsList.SelectionChangeCommitted += new System.EventHandler(this.m_DatumsList_SelectionChangeCommitted);
            // m_GridsList
            this.m_GridsList.DisplayMember = "Text";
            this.m_GridsList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_GridsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_GridsList.FormattingEnabled = true;
            resources.ApplyResources(this.m_GridsList, "m_GridsList");
            this.m_GridsList.Name = "m_GridsList";
            this.m_GridsList.SelectionChangeCommitted += new System.EventHandler(this.m_GridsList_SelectionChangeCommitted);
            // tableLayoutPanel2
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.propertiesButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.newButton, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // propertiesButton
            this.propertiesButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.propertiesButton, "propertiesButton");
            this.propertiesButton.Name = "propertiesButton";
            this.propertiesButton.Click += new System.EventHandler(this.propertiesButton_Click);
            // newButton
            this.newButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Name = "newButton";
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // tableLayoutPanel3
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.cancelButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.okButton, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // cancelButton
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // okButton
            this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // m_GeoidsList
            this.m_GeoidsList.DisplayMember = "Text";
            this.m_GeoidsList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_GeoidsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_GeoidsList.FormattingEnabled = true;
            resources.ApplyResources(this.m_GeoidsList, "m_GeoidsList");
            this.m_GeoidsList.Name = "m_GeoidsList";
            this.m_GeoidsList.SelectionChangeCommitted += new System.EventHandler(this.m_GeoidsList_SelectionChangeCommitted);
            // labelX4
            resources.ApplyResources(this.labelX4, "labelX4");
            this.labelX4.BackColor = System.Drawing.Color.Transparent;
            this.labelX4.Name = "labelX4";
            // panelEx1
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelEx1.Controls.Add(this.m_GeoidsList);
            this.panelEx1.Controls.Add(this.labelX1);
            this.panelEx1.Controls.Add(this.labelX4);
            this.panelEx1.Controls.Add(this.labelX3);
            this.panelEx1.Controls.Add(this.tableLayoutPanel3);
            this.panelEx1.Controls.Add(this.labelX2);
            this.panelEx1.Controls.Add(this.tableLayoutPanel2);
            this.panelEx1.Controls.Add(this.m_CountriesList);
            this.panelEx1.Controls.Add(this.m_GridsList);
            this.panelEx1.Controls.Add(this.m_DatumsList);
            resources.ApplyResources(this.panelEx1, "panelEx1");
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx1.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx1.Style.GradientAngle = 90;
            // CoordinateSystemForm
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelEx1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CoordinateSystemForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CoordinateSystemForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CoordinateSystemForm_FormClosing);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the first quoted string of a WKT, trimmed of spaces and commas:
        /// COMPD_CS["France/NTF/Lambert",... gives "France/NTF/Lambert". With no quote, or with an
        /// empty name "", the result is empty, because the second search then finds no later quote,
        /// or finds it at the start.
        /// </summary>
        string GSCOGetFilterDatumGridName(string szWKT)
        {
            string szFilterDatumGridName = "";
            int iStartName, iFinName;

            iStartName = szWKT.IndexOf('"') + 1;
            iFinName = szWKT.IndexOf('"', iStartName);

            if (iFinName >= 0 && iStartName >= 0 && iFinName > iStartName)
            {
                szFilterDatumGridName = szWKT.Substring(iStartName, iFinName - iStartName);
            }
            char[] charsToTrim = { ' ', ',' };

            return szFilterDatumGridName.Trim(charsToTrim);
        }

        /// <summary>
        /// Returns the text after the first slash up to the next quote: a WKT named
        /// "France/NTF/Lambert" gives "NTF/Lambert". With no slash the start is 0, which the check
        /// below rejects, so the result is empty.
        /// </summary>
        string GSCOGetDatumGridName(string szWKT)
        {
            string szDatumGridName = "";

            int iStartName, iFinName;

            // Skip predefined filter name if any...
            iStartName = szWKT.IndexOf('/') + 1;

            if (iStartName < 0)
                iStartName = szWKT.IndexOf('"') + 1;

            iFinName = szWKT.IndexOf('"', iStartName);
            if (iFinName >= 0 && iStartName > 0 && iFinName > iStartName)
            {
                szDatumGridName = szWKT.Substring(iStartName, iFinName - iStartName);
            }
            return szDatumGridName;
        }

        //==========================================================
        string GSCOGetFilterName(string szSystem)
        {
            string szFilterName = "";

            int iFinFilter = szSystem.IndexOf('/');

            if (iFinFilter >= 0)
                szFilterName = szSystem.Substring(0, iFinFilter);

            return szFilterName;
        }

        /// <summary>
        /// Returns the part between the first and second slash, or everything after the only slash:
        /// "France/NTF/Lambert" gives "NTF", and "USER/NEW" gives "NEW". With no slash, or with two
        /// adjacent slashes, the result is empty.
        /// </summary>
        string GSCOGetDatumName(string szSystem)
        {
            string szDatumName = "";
            int iStartName, iFinName;

            // Skip filter name
            iStartName = szSystem.IndexOf('/') + 1;
            // Get datum name
            iFinName = szSystem.IndexOf('/', iStartName);
            if (iFinName < 0 && iStartName > 0)
                szDatumName = szSystem.Substring(iStartName);
            else
                if ((iStartName > 0) && (iFinName > iStartName))
                    szDatumName = szSystem.Substring(iStartName, iFinName - iStartName);

            return szDatumName;
        }

        /// <summary>
        /// Returns the name up to the second slash, or the whole name if it has one slash:
        /// "France/NTF/Lambert" gives "France/NTF". With no slash the result is empty.
        /// </summary>
        string GSCOGetFilterDatumName(string szSystem)
        {
            string szFilterDatumName = "";
            int iStartName;

            int iFinFilter = szSystem.IndexOf('/');

            if (iFinFilter >= 0)
            {
                // Skip filter name
                iStartName = szSystem.IndexOf('/', iFinFilter + 1);
                if (iStartName < 0)
                    szFilterDatumName = szSystem;
                else
                    szFilterDatumName = szSystem.Substring(0, iStartName);
            }
            return szFilterDatumName;
        }

        /// <summary>
        /// Returns what follows the second slash, so "World Geodetic System/WGS
        /// 84/Latitude/Longitude" gives "Latitude/Longitude". A two-part name such as "France/NTF"
        /// gives NO_PROJECTION, and a name without slash gives "".
        /// </summary>
        string GSCOGetGridName(string szSystem)
        {
            string szGridName = "";
            int iStartName;

            int iFinFilter = szSystem.IndexOf('/');

            if (iFinFilter >= 0)
            {
                // Skip filter name
                iStartName = szSystem.IndexOf('/', iFinFilter + 1);
                if (iStartName >= 0)
                    szGridName = szSystem.Substring(iStartName + 1);
                else
                    szGridName = NO_PROJECTION;
            }
            return szGridName;
        }

        /// <summary>
        /// Fills the datum list for the selected filter by scanning arrayWKT. Only a datum that
        /// differs from the one before it is added, and the scan stops at the first entry after the
        /// filter's run, so entries of one filter must be grouped and sorted by datum. The first
        /// datum is selected, which raises no SelectionChangeCommitted event.
        /// </summary>
        void DatumsListCreate()
        {
            m_index_Filter = m_CountriesList.SelectedIndex;
            if (m_index_Filter < 0)
                return;

            bool f_read_filterlist = false;

            m_DatumsList.Items.Clear();
            string szFilterName = (m_CountriesList.Items[m_index_Filter]).ToString();
            string szOldDatumName = "";

            for (int i = 0; i < m_iSystems_count; i++)
            {
                string szDatumGridName = GSCOGetFilterDatumGridName(arrayWKT[i]);
                if (szDatumGridName == "")
                    continue;

                string szFilterCur = GSCOGetFilterName(szDatumGridName);
                // The built-in entry named just "WGS 84" belongs to NO_COUNTRY_AREA, as in the
                // filter list Load builds.
                if (szDatumGridName == WGS84_NAME)
                    szFilterCur = NO_COUNTRY_AREA;

                if (szFilterCur == szFilterName)
                {
                    f_read_filterlist = true;

                    string szDatumName = GSCOGetDatumName(szDatumGridName);
                    if (szFilterCur == NO_COUNTRY_AREA)
                        szDatumName = WGS84_NAME;
                    if (szDatumName != szOldDatumName)
                        m_DatumsList.Items.Add(szDatumName);

                    szOldDatumName = szDatumName;
                }
                else
                    if (f_read_filterlist)
                        break;
            }
            // Load builds the filter list from these same entries, so a filter chosen there yields
            // at least one datum.
            m_DatumsList.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the grid list for the selected filter and datum. It stops after their run of
        /// entries, as DatumsListCreate does, and selects the first grid. It also stores the datum
        /// index that CoordinateSystemCreate and the handlers read later.
        /// </summary>
        private void GridsListCreate()
        {
            m_index_Filter = m_CountriesList.SelectedIndex;
            m_index_Datum = m_DatumsList.SelectedIndex;
            if (m_index_Filter < 0 || m_index_Datum < 0)
                return;

            bool f_read_filterlist = false;

            m_GridsList.Items.Clear();
            string szFilterName = (m_CountriesList.Items[m_index_Filter]).ToString();
            string szDatumName = (m_DatumsList.Items[m_index_Datum]).ToString();
            string szOldGridName = "";

            // Except for UTM, UPS and USER, a lat/long choice is offered first. Setting
            // szOldGridName to NO_PROJECTION keeps a two-part entry right after it from adding a
            // second lat/long line.
            if (szFilterName != "UTM" && szFilterName != "UPS" && szFilterName != USER)
            {
                szOldGridName = NO_PROJECTION;
                m_GridsList.Items.Add(MMO.Properties.Resources.LatitudeLongitude);
            }

            string szFilterDatumName = (szFilterName + "/" + szDatumName);

            for (int i = 0; i < m_iSystems_count; i++)
            {
                string szDatumGridName = GSCOGetFilterDatumGridName(arrayWKT[i]);
                if (szDatumGridName == "")
                    continue;

                string szFilterDatumCur = GSCOGetFilterDatumName(szDatumGridName);

                if (szFilterDatumCur == szFilterDatumName)
                {
                    f_read_filterlist = true;

                    string szCurGridName = GSCOGetGridName(szDatumGridName);
                    if (szCurGridName != szOldGridName)
                    {
                        if (szCurGridName == NO_PROJECTION)
                        {
                            m_GridsList.Items.Add(MMO.Properties.Resources.LatitudeLongitude);
                        }
                        else
                        {
                            m_GridsList.Items.Add(szCurGridName);
                        }
                    }
                    szOldGridName = szCurGridName;
                }
                else
                    if (f_read_filterlist)
                        break;
            }
            m_GridsList.SelectedIndex = 0;
        }

        //==========================================
        void CSnameControlFromWKT()
        {
            // Overload for lines read from the CSL files, where a line with an empty name is kept
            // unchanged.
            CSnameControlFromWKT(true);
        }

        //==========================================
        void CSnameControlFromWKT(bool bFromCSL)
        {
            string szDatumGridName;
            string szDatumName;
            string szGridName;

            if (m_changedWKT == "")
                return;

            szDatumGridName = GSCOGetFilterDatumGridName(m_changedWKT);
            // A name of exactly "WGS 84" is left as it is and counts as found: setting m_currWKT
            // to m_initWKT is the mark LoadCSL and Load test.
            if (szDatumGridName == WGS84_NAME)
            {
                m_currWKT = m_initWKT;
                return;
            }

            if (szDatumGridName == "")
            {
                if (!bFromCSL)
                {
                    int iStartName, iFinName;
                    szDatumGridName = USER;

                    iStartName = m_changedWKT.IndexOf('"') + 1;
                    iFinName = m_changedWKT.IndexOf('"', iStartName);

                    if (iFinName >= 0 && iStartName >= 0 && iFinName == iStartName)
                    {
                        m_changedWKT = m_changedWKT.Insert(iStartName, szDatumGridName);
                    }
                    else
                        return;
                }
                else return;
            }

            // Replace below substitutes every occurrence of the old name text in the WKT, not only
            // the one in the first quotes.
            szDatumName = GSCOGetDatumName(szDatumGridName);
            if (szDatumName == "")
            {
                int iOld = m_changedWKT.IndexOf(",DATUM");
                if (iOld >= 0)
                {
                    iOld = m_changedWKT.IndexOf("[\"", iOld);
                    if (iOld > 0)
                    {
                        iOld += 2;
                        int iNew = m_changedWKT.IndexOf("\",", iOld);
                        if (iNew > iOld)
                        {
                            szDatumName = m_changedWKT.Substring(iOld, iNew - iOld);

                            string szFilterDatumGridName = szDatumGridName + "/" + szDatumName;
                            m_changedWKT = m_changedWKT.Replace(szDatumGridName, szFilterDatumGridName);

                            szDatumGridName = szFilterDatumGridName;
                        }
                    }
                }
            }

            // Runs only if the name now has exactly two parts; a one-part name whose datum could
            // not be read gives "" here and is left alone.
            szGridName = GSCOGetGridName(szDatumGridName);
            if (szGridName == NO_PROJECTION)
            {
                int iOld = m_changedWKT.IndexOf(",PROJECTION");
                if (iOld >= 0)
                {
                    iOld = m_changedWKT.IndexOf("[\"", iOld);
                    if (iOld > 0)
                    {
                        iOld += 2;
                        int iNew = m_changedWKT.IndexOf("\"]", iOld);
                        if (iNew > iOld)
                        {
                            szGridName = m_changedWKT.Substring(iOld, iNew - iOld);

                            // Create the list of the projection types
                            int iPrType;
                            // Only projection names in the NUMBER_PRTYPE (22) entries of
                            // arrayProjectionTypes are accepted. An unknown projection clears
                            // m_changedWKT, so the line is dropped.
                            for (iPrType = 0; iPrType < NUMBER_PRTYPE; iPrType++)
                            {
                                if (szGridName == arrayProjectionTypes[iPrType])
                                    break;
                            }

                            if (iPrType == NUMBER_PRTYPE)
                            {
                                m_changedWKT = "";
                                return;
                            }

                            string szFilterDatumGridName = szDatumGridName + "/" + szGridName;
                            m_changedWKT = m_changedWKT.Replace(szDatumGridName, szFilterDatumGridName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each normalized line of a CSL file to arrayWKT. A missing or unreadable file adds
        /// nothing, without a message. It must run after m_initWKT is set, because it also looks
        /// for a line matching the initial system.
        /// </summary>
        void LoadCSL(string szFileFullPath)
        {
            string[] strArrayCSL;
            try
            {
                strArrayCSL = File.ReadAllLines(szFileFullPath);
            }
            catch
            {
                return;
            }
            foreach (string szLine in strArrayCSL)
            {
                m_changedWKT = szLine;

                CSnameControlFromWKT();

                // Lines cleared by CSnameControlFromWKT, such as blank lines or unknown
                // projections, are skipped. A line with an empty name is still added, and the list
                // builders skip it.
                if (m_changedWKT == "")
                    continue;

                // The last character is removed: UserCslCreationChange writes each line with a ';'
                // appended.
                arrayWKT.Add(m_changedWKT.Substring(0, m_changedWKT.Length - 1));

                // similar system on the list
                if (m_initWKT != "" && m_currWKT != m_initWKT)
                {
                    string old_filter = GSCOGetFilterDatumGridName(m_initWKT);

                    if (old_filter != WGS84_NAME)
                    {
                        string new_filter = GSCOGetFilterDatumGridName(m_changedWKT);
                        if (old_filter == new_filter)
                            m_currWKT = m_initWKT;
                        else if (szFileFullPath == strPredifinedFile && GSCOGetGridName(old_filter) == NO_PROJECTION)
                        {
                            string old_datum_filter = GSCOGetFilterDatumName(old_filter);
                            string new_datum_filter = GSCOGetFilterDatumName(new_filter);
                            if (old_datum_filter == new_datum_filter)
                            {
                                m_currWKT = m_initWKT;
                            }
                        }
                    }
                }
                m_iSystems_count++;
            }
        }

        /// <summary>
        /// Turns "World Geodetic System/WGS 84/Latitude/Longitude", which the lists produce for the
        /// WGS 84 lat/long choice, into "WGS 84", the name of the built-in entry.
        /// </summary>
        void CSNameRestituion(ref string sCSName)
        {
            if (sCSName.IndexOf(NOC_WGS84_NOP_NAME) >= 0)
                sCSName = sCSName.Replace(NOC_WGS84_NOP_NAME, WGS84_NAME);
        }

        /// <summary>
        /// Finds the WKT for the selected filter, datum and grid, stores it in m_currWKT and
        /// applies it to coordSystem. It returns false if a list has no selection, no entry
        /// matches, or coordSystem rejects the WKT.
        /// </summary>
        private bool CoordinateSystemCreate()
        {
            f_read_only = true;

            m_index_Filter = m_CountriesList.SelectedIndex;
            m_index_Datum = m_DatumsList.SelectedIndex;
            m_index_Grid = m_GridsList.SelectedIndex;

            if (m_index_Filter < 0 || m_index_Datum < 0 || m_index_Grid < 0)
                return false;

            int i;

            string szFilterName = (m_CountriesList.Items[m_index_Filter]).ToString();
            string szDatumName = (m_DatumsList.Items[m_index_Datum]).ToString();
            string szGridName = (m_GridsList.Items[m_index_Grid]).ToString();

            String sLatLong = MMO.Properties.Resources.LatitudeLongitude;

            if (sLatLong == szGridName)
                szGridName = NO_PROJECTION;

            string szFilterDatumName = szFilterName + "/" + szDatumName;
            string szFilterDatumGridName = szFilterDatumName + "/" + szGridName;

            CSNameRestituion(ref szFilterDatumGridName);

            // For lat/long the first entry with the same filter and datum is used. If its name has
            // a grid, a geographic WKT is derived from it: the name is cut to filter/datum, and
            // the text from ",PROJCS" up to "GEOGCS" and from ",PROJECTION" up to "VERT_CS" is
            // each replaced by one comma.
            if (szGridName == NO_PROJECTION && szFilterDatumGridName != WGS84_NAME)
            {
                for (i = 0; i < m_iSystems_count; i++)
                {
                    string szFilterDatumGridNameCur = GSCOGetFilterDatumGridName(arrayWKT[i]);
                    string szDatumCur = GSCOGetFilterDatumName(szFilterDatumGridNameCur);

                    if (szFilterDatumName == szDatumCur)
                    {
                        m_currWKT = arrayWKT[i];

                        if (szFilterDatumGridNameCur == szFilterDatumName)
                            break;

                        m_currWKT = m_currWKT.Replace(szFilterDatumGridNameCur, szDatumCur);

                        int iOld = m_currWKT.IndexOf(",PROJCS");
                        int iNew = m_currWKT.IndexOf("GEOGCS", Math.Max(0, iOld));

                        if (iNew >= 0 && iOld >= 0 && iNew > iOld)
                        {
                            szDatumCur = m_currWKT.Substring(iOld, iNew - iOld);
                            m_currWKT = m_currWKT.Replace(szDatumCur, ",");
                        }

                        iOld = m_currWKT.IndexOf(",PROJECTION");
                        iNew = m_currWKT.IndexOf("VERT_CS", Math.Max(0, iOld));

                        if (iNew >= 0 && iOld >= 0 && iNew > iOld)
                        {
                            szDatumCur = m_currWKT.Substring(iOld, iNew - iOld);
                            m_currWKT = m_currWKT.Replace(szDatumCur, ",");
                        }
                        break;

                    }
                }
            }
            else
                // check from list
                for (i = 0; i < m_iSystems_count; i++)
                {
                    string szFilterDatumGridNameCur = GSCOGetFilterDatumGridName(arrayWKT[i]);
                    if (szFilterDatumGridName == szFilterDatumGridNameCur)
                    {
                        m_currWKT = arrayWKT[i];
                        break;
                    }
                }

            // Both loops break on a match, so i reaches m_iSystems_count only when nothing
            // matched.
            if (i == m_iSystems_count)
                return false;

            if (szFilterName == USER)
                f_read_only = false;

            // 0.0174532925199433 is π/180, so angles that an entry gives in radians are stated in
            // degrees.
            m_currWKT = m_currWKT.Replace("UNIT[\"Radians\",1]", "UNIT[\"Degrees\",0.0174532925199433]");
            if (!CoordinateSystemCreateFromWKT())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies m_currWKT and then the vertical datum from the geoid list; it returns false if
        /// either step fails, and coordSystem may keep the WKT even when the second step fails.
        /// </summary>
        private bool CoordinateSystemCreateFromWKT()
        {
            if (!coordSystem.SetFromWKT(m_currWKT))
            {
                return false;
            }
            return coordSystem.SetVerticalDatum(m_sCurGeoid, m_GeoidsUse);
        }

        /// <summary>
        /// Opens the parameter dialog on coordSystem and arrayWKT: editable for a new system,
        /// read-only otherwise. It returns true only when a new system is saved with OK.
        /// </summary>
        private bool CoordinateSystemProperties(bool fnew_system)
        {
            bool result = false;
            m_pCSDataDlg = new CoordinateSystemParamForm();

            if (m_pCSDataDlg == null)
                return result;

            m_pCSDataDlg.coordSystem = coordSystem;
            m_pCSDataDlg.newSystem = fnew_system;
            m_pCSDataDlg.readOnly = !fnew_system;
            m_pCSDataDlg.arrayWKT = arrayWKT;

            DialogResult DlgResult = m_pCSDataDlg.ShowDialog();

            if (fnew_system && DlgResult == DialogResult.OK)
            {
                UserCslCreationChange();

                // After a new system is saved, the dialog selects its USER filter, datum and grid.
                // This assumes UserCslCreationChange put the system under USER, and reading the
                // datum item below throws if the new datum is not found.
                m_CountriesList.SelectedItem = USER;
                m_index_Filter = m_CountriesList.SelectedIndex;

                this.DatumsListCreate();
                m_DatumsList.SelectedItem = m_pCSDataDlg.newDatumName;
                m_index_Datum = m_DatumsList.SelectedIndex;
                m_sCurDatum = m_DatumsList.Items[m_index_Datum].ToString();

                this.GridsListCreate();
                if (!m_pCSDataDlg.isNewSystemLatLong)
                {
                    m_GridsList.SelectedItem = m_pCSDataDlg.newGridName;
                    m_index_Grid = m_GridsList.SelectedIndex;
                }
                else
                {
                    m_GridsList.SelectedItem = MMO.Properties.Resources.LatitudeLongitude;
                    m_index_Grid = m_GridsList.SelectedIndex;
                }
                 
                result = true;
            }
            else if (DlgResult == DialogResult.Cancel)
            {
                result = false;
            }

            m_pCSDataDlg.Dispose();
            return result;
        }

        /// <summary>
        /// For new coordinate system creation.
        /// </summary>
        void UserCslCreationChange()
        {
            string szLine = coordSystem.GetWkt();
            string szInsert = GSCOGetFilterDatumGridName(szLine);

            int numberCSL = 0;
            List<string> arrayCSL = new List<string>();
            bool readFailed = false;

            // User Coordinate System List processing.
            try
            {
                string[] strArrayCSL = File.ReadAllLines(strUserFile);
                foreach (string strLine in strArrayCSL)
                {
                    // Blank lines are skipped, as LoadCSL skips them.
                    if (strLine.Length > 0)
                        arrayCSL.Add(strLine.Substring(0, strLine.Length - 1));
                }
                numberCSL = arrayCSL.Count;                                
            }
            catch (Exception ex)
            {
                // A missing file only means no user system yet. One that cannot be read is not
                // rewritten below, so its entries are kept.
                if (File.Exists(strUserFile))
                {
                    readFailed = true;
                    MessageBoxEx.Show(ex.Message);
                }
            }

            int i;
            for (i = 0; i < numberCSL; i++)
            {
                string curname = GSCOGetFilterDatumGridName(arrayCSL[i]);
                if (szInsert == curname)
                    break;
            }
            if (i < numberCSL)
            {
                arrayCSL[i] = szLine;
                // The loaded entry of that name is replaced: skipped user lines and an appended
                // initial system leave no fixed offset between the file and arrayWKT.
                arrayWKT[arrayWKT.FindIndex(w => GSCOGetFilterDatumGridName(w) == szInsert)] = szLine;
            }
            else if (i == numberCSL)
            {
                int j;
                for (j = 0; j < numberCSL; j++)
                {
                    string szDatumGridName = GSCOGetFilterDatumGridName(arrayCSL[j]);
                    string szDatumName = GSCOGetDatumName(szDatumGridName);
                    if (szDatumName == m_pCSDataDlg.newDatumName)
                    {
                        arrayCSL.Insert(j, szLine);
                        int k = arrayWKT.FindIndex(w => GSCOGetFilterDatumGridName(w) == szDatumGridName);
                        arrayWKT.Insert(k >= 0 ? k : arrayWKT.Count, szLine);
                        break;
                    }
                }
                if (j == numberCSL)
                {
                    arrayCSL.Add(szLine);
                    // After the last user entry, which an appended initial system may follow.
                    int k = arrayWKT.FindLastIndex(w => GSCOGetFilterName(GSCOGetFilterDatumGridName(w)) == USER);
                    arrayWKT.Insert(k >= 0 ? k + 1 : arrayWKT.Count, szLine);
                }

                numberCSL++;
                m_iSystems_count++;

                // i equals numberCSL here, so i == 0 means the file held no entry and the USER
                // filter is not yet listed.
                if (i == 0)
                    m_CountriesList.Items.Add(USER);
            }

            // User Coordinate System List creation.
            if (readFailed)
                return;
            try
            {
                string[] writeArrayCSL = new string[numberCSL];
                for (i = 0; i < numberCSL; i++)
                {
                    // The ';' is appended to every line written; LoadCSL removes it again.
                    writeArrayCSL[i] = arrayCSL[i] + ';';
                }
                File.WriteAllLines(strUserFile, writeArrayCSL );
            }
            catch (Exception ex)
            {
                // The system stays listed for this session; the user is told it was not saved.
                MessageBoxEx.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds the dialog state. It normalizes the initial system, adds the built-in WGS 84
        /// entry, loads both CSL files, adds the initial system if no line matched it, fills the
        /// filter list, and selects the initial system or, failing that, the first filter. It then
        /// reads the initial vertical datum to choose the geoid.
        /// </summary>
        private void CoordinateSystemForm_Load(object sender, EventArgs e)
        {
            if (!coordSystem.IsNull())
            {
                m_initWKT = coordSystem.GetWkt();
                m_changedWKT = m_initWKT;
                CSnameControlFromWKT(false);
                m_initWKT = m_changedWKT;
            }
            m_index_WGS84 = m_iSystems_count;
            arrayWKT.Add(@"COMPD_CS[""WGS 84"",GEOGCS[""""" + 
","+
@"DATUM[""WGS 84"",SPHEROID[""WGS 84"",6378137,298.257223563] ,TOWGS84["+
"0, 0, 0, 0, 0, 0, 0]],"+
"PRIMEM[\"Greenwich\",0],UNIT[\"Degrees\",0.0174532925199433],"+
"AXIS[\"Long\",East],"+
"AXIS[\"Lat\",North]],"+
"VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],UNIT[\"Meters\",1],AXIS[\"Height\",Up]]]");
            m_iSystems_count++;

            LoadCSL(strPredifinedFile);
            LoadCSL(strUserFile);

            // The initial system is listed only when no loaded line matched it.
            if (m_currWKT != m_initWKT && m_initWKT != "")
            {
                arrayWKT.Add(m_initWKT);
                m_iSystems_count++;
            }

            // Filter List Form

            int i;
            string szFilterNamePrev = "";

            m_CountriesList.Items.Clear();

            for (i = 0; i < m_iSystems_count; i++)
            {
                string szDatumGridName = GSCOGetFilterDatumGridName(arrayWKT[i]);
                if (szDatumGridName == "")
                    continue;

                string szFilterName = GSCOGetFilterName(szDatumGridName);
                if (szDatumGridName == WGS84_NAME) szFilterName = NO_COUNTRY_AREA;

                // Like the datum list, only a filter differing from the one before it is added.
                if (szFilterName != szFilterNamePrev)
                    m_CountriesList.Items.Add(szFilterName);
                szFilterNamePrev = szFilterName;
            }

            // Create Datums List
            if (m_initWKT != "")
            {
                string szFilterDatumGridName = GSCOGetFilterDatumGridName(m_initWKT);
                m_CountriesList.SelectedItem = GSCOGetFilterName(szFilterDatumGridName);
                m_index_Filter = m_CountriesList.SelectedIndex;
                if (m_index_Filter >= 0)
                {
                    DatumsListCreate();

                    m_DatumsList.SelectedItem = GSCOGetDatumName(szFilterDatumGridName);
                    m_index_Datum = m_DatumsList.SelectedIndex;
                    if (m_index_Datum >= 0)
                    {
                        GridsListCreate();

                        string szGridName = GSCOGetGridName(szFilterDatumGridName);
                        m_GridsList.SelectedItem = szGridName;
                        m_index_Grid = m_GridsList.SelectedIndex;
                    }
                }
                else
                {
                    m_index_Filter = 0;
                    m_CountriesList.SelectedIndex = m_index_Filter;
                }
            }

            // Any missing selection resets the dialog to the first filter with its first datum and
            // grid.
            if (m_index_Filter < 0 || m_index_Datum < 0 || m_index_Grid < 0)
            {
                m_index_Filter = 0;
                m_CountriesList.SelectedIndex = m_index_Filter;
                DatumsListCreate();
                GridsListCreate();
            }

            m_index_Datum = m_DatumsList.SelectedIndex;
            m_index_Grid = m_GridsList.SelectedIndex;
            m_sCurDatum = m_DatumsList.Items[m_index_Datum].ToString();
                   
            if (m_initWKT != "")
            {
                int indVert = m_initWKT.IndexOf("VERT_DATUM[\"");
                if (indVert > 0)
                {
                    // 12 is the length of VERT_DATUM[" and moves the index to the first character
                    // of the name.
                    indVert = indVert + 12;
                    int indVert2 = m_initWKT.IndexOf("\"", indVert);

                    if (indVert2 > 0 && indVert2 > indVert)
                    {
                        m_sCurGeoid = m_initWKT.Substring(indVert, indVert2 - indVert);
                    }
                }
            }

            int indSelected = -1;

            m_GeoidsList.Items.Clear();
            m_GeoidsList.Items.Add(m_sEllipsoidDatum);
            m_GeoidsList.Items.Add(m_sEGM84Datum);

            // indSelected only tells whether the geoid was found; the selection is made by item
            // below.
            if (m_sEGM84Datum == m_sCurGeoid)
                indSelected = 1;

            string sGeoidDirectory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles), @"Fentera\Geoids");
            if (Directory.Exists(sGeoidDirectory))
            {
                string[] geoids = Directory.GetFiles(sGeoidDirectory, "*.geo");
                for (int j = 0; j < geoids.Length; j++)
                {
                    string geoidName = Path.GetFileNameWithoutExtension(geoids[j]);
                    if (geoidName == m_sCurGeoid)
                        indSelected = j;

                    m_GeoidsList.Items.Add(geoidName);
                }
            }

            // An unknown or missing geoid falls back to the ellipsoid, stored as ELLIPSOID so the
            // WKT templates and SetVerticalDatum get the same name.
            if (indSelected < 0)
            {
                m_GeoidsUse = false;
                m_GeoidsList.SelectedItem = m_sEllipsoidDatum;
                m_sCurGeoid = ELLIPSOID;
            }
            else
            {
                m_GeoidsUse = true;
                m_GeoidsList.SelectedItem = m_sCurGeoid;
            }
        }

        /// <summary>
        /// A new filter rebuilds both dependent lists with their first items selected;
        /// m_index_Datum is set inside GridsListCreate.
        /// </summary>
        private void m_CountriesList_SelectionChangeCommitted(object sender, EventArgs e)
        {
            DatumsListCreate();
            GridsListCreate();
            m_index_Grid = m_GridsList.SelectedIndex;
            m_sCurDatum = m_DatumsList.Items[m_index_Datum].ToString();
        }

        /// <summary>
        /// On a real datum change, the grid list is rebuilt and the previous grid is kept if the
        /// new filter and datum have an entry with it; otherwise the first grid stays selected.
        /// </summary>
        private void m_DatumsList_SelectionChangeCommitted(object sender, EventArgs e)
        {
            m_index_Filter = m_CountriesList.SelectedIndex;
            string szFilterName = (m_CountriesList.Items[m_index_Filter]).ToString();
            m_index_Datum = m_DatumsList.SelectedIndex;
            string szDatumName = (m_DatumsList.Items[m_index_Datum]).ToString();

            if (szDatumName == m_sCurDatum)
                return;

            m_sCurDatum = szDatumName;

            m_index_Grid = m_GridsList.SelectedIndex;
            string szGridName = (m_GridsList.Items[m_index_Grid]).ToString();

            String sLatLong = MMO.Properties.Resources.LatitudeLongitude;
            if (szGridName == sLatLong)
                szGridName = NO_PROJECTION;

            string szFilterDatumName = szFilterName + "/" + szDatumName;
            string szFilterDatumGridName = szFilterDatumName + "/" + szGridName;

            CSNameRestituion(ref szFilterDatumGridName);

            // Only the next line depends on this test: for lat/long the search uses the two-part
            // name. The loop and the rebuild below always run.
            if (szFilterDatumGridName.IndexOf(NO_PROJECTION) > 0)
                szFilterDatumGridName = szFilterDatumName;
                int i;        
                for (i = 0; i < m_iSystems_count; i++)
                {
                    string szFilterDatumGridNameCur = GSCOGetFilterDatumGridName(arrayWKT[i]);
                    if (szFilterDatumGridNameCur == szFilterDatumGridName)
                        break;
                }

                GridsListCreate();
                if (i < m_iSystems_count)
                    m_GridsList.SelectedItem = szGridName;

                m_index_Grid = m_GridsList.SelectedIndex;
        }

        private void m_GridsList_SelectionChangeCommitted(object sender, EventArgs e)
        {
            m_index_Grid = m_GridsList.SelectedIndex;
        }

        /// <summary>
        /// Choosing the ellipsoid label turns the geoid off; any other item is used as a geoid
        /// name.
        /// </summary>
        private void m_GeoidsList_SelectionChangeCommitted(object sender, EventArgs e)
        {
            m_sCurGeoid = (string)m_GeoidsList.SelectedItem;

            if (m_sCurGeoid == m_sEllipsoidDatum)
            {
                m_GeoidsUse = false;
            }
            else
                m_GeoidsUse = true;
        }

        /// <summary>
        /// Starts a new system from a template under the USER filter with datum NEW, the WGS 84
        /// ellipsoid and a zero TOWGS84 shift, and applies it to coordSystem so the parameter
        /// dialog edits it.
        /// </summary>
        private void newButton_Click(object sender, EventArgs e)
        {
            m_currWKT = @"COMPD_CS[""USER"",GEOGCS[""""" +
","+
@"DATUM[""NEW"",SPHEROID[""NEW"",6378137,298.257223563] ,TOWGS84[" +
"0, 0, 0, 0, 0, 0, 0]],"+
"PRIMEM[\"Greenwich\",0],UNIT[\"Degrees\",0.0174532925199433],"+
"AXIS[\"Long\",East],"+
"AXIS[\"Lat\",North]],"+
"VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],UNIT[\"Meters\",1],AXIS[\"Height\",Up]]]";
            if (!CoordinateSystemCreateFromWKT())
                return;

            CoordinateSystemProperties(true);
        }


        /// <summary>
        /// Applies the current selection to coordSystem first, so the read-only parameter dialog
        /// shows it; nothing opens if that fails.
        /// </summary>
        private void propertiesButton_Click(object sender, EventArgs e)
        {
            if (!CoordinateSystemCreate())
                return;

            CoordinateSystemProperties(false);
        }

        /// <summary>
        /// Closing with OK applies the selection to coordSystem; if that fails the result becomes
        /// Cancel, and the dialog still closes.
        /// </summary>
        private void CoordinateSystemForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                if (!CoordinateSystemCreate())
                    this.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
