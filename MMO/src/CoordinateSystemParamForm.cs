/*
 * Shows and edits the coordinate system held in an MCoordSystemEx as a modal dialog with a
 * projection tab and a datum tab. On Load it copies the system's projection, unit, parameters,
 * datum, ellipsoid and seven TOWGS84 values into the controls. When readOnly is false it shows
 * combo boxes and editable boxes; otherwise it shows read-only text boxes. Picking a projection
 * loads a template WKT into coordSystem and relabels the parameter rows. Picking a datum loads the
 * first arrayWKT entry with that datum name and refreshes the datum tab. On an OK close of an
 * editable dialog, FormClosing parses every field, builds a COMPD_CS WKT string and passes it to
 * coordSystem.SetFromWKT, keeping the dialog open on a bad field or a rejected string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using TransfoProxy;

namespace MMO
{
    public partial class CoordinateSystemParamForm : Office2007Form
    {
        /// <summary>
        /// Placeholder system name that defaultWKT writes into systemNameTextBox each time it
        /// builds a template, so a freshly chosen projection starts with a non-empty name.
        /// </summary>
        private const string USER_ZONE = "USER Zone";

        /// <summary>
        /// While true (the default), Load shows plain read-only text boxes and FormClosing builds
        /// nothing. Set it to false before showing the form to allow editing.
        /// </summary>
        public bool readOnly = true;
        /// <summary>
        /// The system shown and edited. Load does nothing when it is null, and every handler calls
        /// SetFromWKT on it, so after an OK close it holds the last WKT it accepted.
        /// </summary>
        public MCoordSystemEx coordSystem = null;
        /// <summary>
        /// Controls only whether Load fills the projection, unit and datum combo boxes. Their
        /// visibility follows readOnly instead, so an editable dialog normally needs this set as
        /// well.
        /// </summary>
        public bool newSystem = false;
        /// <summary>
        /// Output of FormClosing: true when the projection combo is at index 0 and the result is
        /// geographic, false when a projected system was built.
        /// </summary>
        public bool isNewSystemLatLong = true;

        /// <summary>
        /// Outputs of FormClosing. The datum name is stored in upper case. The grid name is the
        /// system name text and is set only for projected results; otherwise it keeps its previous
        /// value.
        /// </summary>
        public string newDatumName = "";
        public string newGridName = "";

        /// <summary>
        /// WKT strings scanned for datum names. Load (when newSystem) and the datum combo handler
        /// loop over it without a null check, so it must be assigned before an editable new-system
        /// dialog loads.
        /// </summary>
        public List<string> arrayWKT = null;

        /// <summary>
        /// Eleven slots, the most parameters any template in defaultWKT carries, as with
        /// Lambert_Conformal_Conic_27 (L1 to L11). A system with more parameters shows only its
        /// first eleven.
        /// </summary>
        private LabelX[] paramLabel = new LabelX[11];
        private TextBoxX[] paramTextBox = new TextBoxX[11];


        /// <summary>
        /// Creates the controls, then fills the two arrays so that index i addresses the label and
        /// box of row i+1. The loops in Load, the projection handler and FormClosing all rely on
        /// that mapping.
        /// </summary>
        public CoordinateSystemParamForm()
        {
            // Must come first: the designer fields stay null until InitializeComponent creates
            // them, and the array fills below would store nulls.
            InitializeComponent();

            paramLabel[0] = param1Label;
            paramLabel[1] = param2Label;
            paramLabel[2] = param3Label;
            paramLabel[3] = param4Label;
            paramLabel[4] = param5Label;
            paramLabel[5] = param6Label;
            paramLabel[6] = param7Label;
            paramLabel[7] = param8Label;
            paramLabel[8] = param9Label;
            paramLabel[9] = param10Label;
            paramLabel[10] = param11Label;

            paramTextBox[0] = param1TextBox;
            paramTextBox[1] = param2TextBox;
            paramTextBox[2] = param3TextBox;
            paramTextBox[3] = param4TextBox;
            paramTextBox[4] = param5TextBox;
            paramTextBox[5] = param6TextBox;
            paramTextBox[6] = param7TextBox;
            paramTextBox[7] = param8TextBox;
            paramTextBox[8] = param9TextBox;
            paramTextBox[9] = param10TextBox;
            paramTextBox[10] = param11TextBox;
        }

        /// <summary>
        /// Copies coordSystem into the controls, then applies the readOnly visibility and editing
        /// rules. It runs once, when the form is first shown.
        /// </summary>
        private void CoordinateSystemParamForm_Load(object sender, EventArgs e)
        {
            // With no system, nothing is filled and the controls keep their designer state.
            if (coordSystem == null) return;

            //Projection combo box
            if (newSystem)
            {
                // Items come from the shared projection type list. FormClosing treats index 0 as a
                // geographic system, whatever its text says.
                for (int i = 0; i < CoordinateSystemForm.arrayProjectionTypes.Count; i++)
                {
                    projectionComboBox.Items.Add(
                        CoordinateSystemForm.arrayProjectionTypes[i]);
                }
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so
                // coordSystem is not replaced by a template here. An empty type list makes this
                // assignment throw.
                projectionComboBox.SelectedIndex = 0;
            }
            else
            {
                projectionTextBox.Text = coordSystem.GetProjectionName();
                // An empty projection name marks a geographic system, which is shown with the
                // localized latitude/longitude text instead.
                if (projectionTextBox.Text.Length == 0)
                {
                    projectionTextBox.Text = Properties.Resources.LatitudeLongitude;
                }
            }

            //System Name
            systemNameTextBox.Text = coordSystem.GetSystemName();

            //Unit combo box
            if (newSystem)
            {
                // The order Feet, Meters, Survey Feet must match the index switch in FormClosing
                // (0, 1, 2). Index 1 preselects Meters.
                unitComboBox.Items.Add(Properties.Resources.Feet);
                unitComboBox.Items.Add(Properties.Resources.Meters);
                unitComboBox.Items.Add(Properties.Resources.SurveyFeet);
                unitComboBox.SelectedIndex = 1;
            }
            else
            {
                unitTextBox.Text = coordSystem.GetUnitName();
            }

            //Projection parameters
            for (int i = 0; i < paramTextBox.Length; i++)
            {
                // Rows below the system's parameter count are shown with its names and values, and
                // the rest are hidden. Example: with 5 parameters, rows 0 to 4 show and rows 5 to
                // 10 hide. FormClosing relies on this when it stops at the first hidden box.
                if (i < coordSystem.GetProjectionParamCount())
                {
                    paramLabel[i].Visible = true;
                    paramLabel[i].Text = coordSystem.GetProjectionParamName(i);
                    paramTextBox[i].Visible = true;
                    // Values use ToString in the current culture, which matches the
                    // culture-dependent double.TryParse that reads them back in FormClosing.
                    paramTextBox[i].Text =
                        coordSystem.GetProjectionParamValue(i).ToString();
                }
                else
                {
                    paramLabel[i].Visible = false;
                    paramTextBox[i].Visible = false;
                }
            }

            if (newSystem)
            {
                // Collects each distinct datum name in arrayWKT, in first-seen order, to fill the
                // datum combo.
                List<string> allDatums = new List<string>();
                foreach (string wkt in arrayWKT)
                {
                    // Adding 7, the length of DATUM[", moves index1 to the first character of the
                    // name, which ends at the next quote-comma. Example: in ...DATUM["WGS
                    // 84",SPHEROID[..., the substring taken is WGS 84.
                    int index1 = wkt.IndexOf("DATUM[\"") + 7;
                    int index2 = wkt.IndexOf("\",", index1);
                    if (index2 >= 0 && index1 >= 0 && index2 > index1)
                    {
                        string datum = wkt.Substring(index1, index2 - index1);
                        // Many systems can share one datum, and only its first occurrence is
                        // added.
                        if (!allDatums.Contains(datum))
                            allDatums.Add(datum);
                    }
                }
                foreach (string datum in allDatums)
                {
                    datumComboBox.Items.Add(datum);
                }
                // Sets the combo's text instead of selecting an item, so the current datum shows
                // even if it is not among the collected names.
                datumComboBox.Text = coordSystem.GetDatumName();
            }
            else
            {
                datumTextBox.Text = coordSystem.GetDatumName();
            }

            //Ellipsoid
            String ellipsoidName = coordSystem.GetEllipsoidName();
            // The caption is the localized prefix followed by the ellipsoid name. FormClosing
            // recovers the name by removing that prefix, so the two places must stay in step.
            ellipsoidPanel.Text = Properties.Resources.Ellipsoid + ellipsoidName;
            // Semi-major axis and inverse flattening are shown here and parsed back in FormClosing
            // as the two numbers of SPHEROID.
            aTextBox.Text = coordSystem.GetEllipsoidSemiMajorAxis().ToString();
            ifTextBox.Text = coordSystem.GetEllipsoidInverseFlattening().ToString();
            // The seven TOWGS84 values are shown as the system reports them. FormClosing flips the
            // sign of the three rotations when it writes them back.
            dxTextBox.Text = coordSystem.GetDxToWgs84().ToString();
            dyTextBox.Text = coordSystem.GetDyToWgs84().ToString();
            dzTextBox.Text = coordSystem.GetDzToWgs84().ToString();
            rxTextBox.Text = coordSystem.GetRxToWgs84().ToString();
            ryTextBox.Text = coordSystem.GetRyToWgs84().ToString();
            rzTextBox.Text = coordSystem.GetRzToWgs84().ToString();
            sfTextBox.Text = coordSystem.GetSfToWgs84().ToString();

            // In edit mode the combo boxes replace the text boxes for projection, unit and datum.
            // In read-only mode only the text boxes show.
            projectionComboBox.Visible = !readOnly;
            projectionTextBox.Visible = readOnly;
            projectionTextBox.ReadOnly = readOnly;

            // The system name row exists only for projected systems, which have a non-empty
            // projection name.
            systemNameLabel.Visible = coordSystem.GetProjectionName() != "";
            systemNameTextBox.Visible = coordSystem.GetProjectionName() != "";
            systemNameTextBox.ReadOnly = readOnly;

            // The unit shows as a combo when editable and as text when read-only, and not at all
            // for a geographic system.
            unitComboBoxLabel.Visible = coordSystem.GetProjectionName() != "" && !readOnly;
            unitComboBox.Visible = coordSystem.GetProjectionName() != "" && !readOnly;
            unitTextBoxLabel.Visible = coordSystem.GetProjectionName() != "" && readOnly;
            unitTextBox.Visible = coordSystem.GetProjectionName() != "" && readOnly;
            unitTextBox.ReadOnly = readOnly;

            // paramTextBox holds all eleven boxes, hidden ones included, so every row takes the
            // same mode.
            foreach (TextBoxX control in paramTextBox)
            {
                control.ReadOnly = readOnly;
            }


            // The datum row follows the same swap as projection: the combo when editable, the text
            // box when read-only.
            datumComboBox.Visible = !readOnly;
            datumTextBox.Visible = readOnly;
            datumTextBox.ReadOnly = readOnly;

            aTextBox.ReadOnly = readOnly;
            ifTextBox.ReadOnly = readOnly;
            dxTextBox.ReadOnly = readOnly;
            dyTextBox.ReadOnly = readOnly;
            dzTextBox.ReadOnly = readOnly;
            rxTextBox.ReadOnly = readOnly;
            ryTextBox.ReadOnly = readOnly;
            rzTextBox.ReadOnly = readOnly;
            sfTextBox.ReadOnly = readOnly;
        }

        /// <summary>
        /// Replaces coordSystem with the template for the chosen projection, then relabels and
        /// refills the parameter rows from it. The datum tab boxes are not touched here.
        /// FormClosing rebuilds the datum from those boxes, so values typed there survive a
        /// projection change.
        /// </summary>
        private void projectionComboBox_SelectionChangeCommitted(object sender,
            EventArgs e)
        {
            // defaultWKT also resets the system name box to the placeholder, and for an unknown
            // type it puts the combo back at index 0.
            String wkt = defaultWKT(projectionComboBox.SelectedItem.ToString());
            // If the template is rejected, nothing changes and the rows keep the previous
            // projection's parameters.
            if (coordSystem.SetFromWKT(wkt))
            {
                // Same row logic as Load: the template's parameter count decides which rows show,
                // and its default values fill them.
                for (int i = 0; i < paramTextBox.Length; i++)
                {
                    if (i < coordSystem.GetProjectionParamCount())
                    {
                        paramLabel[i].Visible = true;
                        // Labels hold the raw parameter names because FormClosing writes each
                        // label back verbatim as a PARAMETER name.
                        paramLabel[i].Text = coordSystem.GetProjectionParamName(i);
                        paramTextBox[i].Visible = true;
                        paramTextBox[i].Text =
                            coordSystem.GetProjectionParamValue(i).ToString();
                    }
                    else
                    {
                        paramLabel[i].Visible = false;
                        paramTextBox[i].Visible = false;
                    }
                }

                // Choosing the geographic entry hides the name and unit combo rows. Choosing a
                // projection shows them.
                systemNameLabel.Visible = coordSystem.GetProjectionName() != "";
                systemNameTextBox.Visible = coordSystem.GetProjectionName() != "";
                unitComboBoxLabel.Visible = coordSystem.GetProjectionName() != "";
                unitComboBox.Visible = coordSystem.GetProjectionName() != "";
            }
        }

        /// <summary>
        /// Maps a projection type name to a full COMPD_CS template. Each has a WGS 84 geographic
        /// base with a zero TOWGS84 shift, the named projection with default parameter values,
        /// metre units and an ellipsoidal height axis. A name that matches no case gets the
        /// geographic default.
        /// </summary>
        private string defaultWKT(string projectionType)
        {
            // Side effect: every call resets the system name, so choosing another projection
            // discards a name the user typed.
            systemNameTextBox.Text = USER_ZONE;
            switch (projectionType)
            {
                // In each case, the PARAMETER list fixes which rows show after selection, in this
                // order, and each default value becomes the starting text of its box.
                case "Cassini_Soldner":
                    return "COMPD_CS[\"Cassini_Soldner\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Cassini_Soldner\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Hotine_Oblique_Mercator and Oblique_Mercator carry the same seven parameters,
                // including rectified_grid_angle.
                case "Hotine_Oblique_Mercator":
                    return "COMPD_CS[\"Hotine_Oblique_Mercator\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Hotine_Oblique_Mercator\"],"
                        + "PARAMETER[\"latitude_of_center\",0],"
                        + "PARAMETER[\"longitude_of_center\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"azimuth\",0],"
                        + "PARAMETER[\"rectified_grid_angle\",0],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Like the oblique Mercator set, but with pseudo_standard_parallel_1 in place of
                // rectified_grid_angle.
                case "Krovak_Oblique_Conic_Conformal":
                    return "COMPD_CS[\"Krovak_Oblique_Conic_Conformal\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Krovak_Oblique_Conic_Conformal\"],"
                        + "PARAMETER[\"latitude_of_center\",0],"
                        + "PARAMETER[\"longitude_of_center\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"azimuth\",0],"
                        + "PARAMETER[\"pseudo_standard_parallel_1\",0],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Lambert_Conformal_Conic_1SP":
                    return "COMPD_CS[\"Lambert_Conformal_Conic_1SP\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Lambert_Conformal_Conic_1SP\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Unlike the other templates, the two standard parallels start at non-zero values,
                // 50 and 40.
                case "Lambert_Conformal_Conic_2SP":
                    return "COMPD_CS[\"Lambert_Conformal_Conic_2SP\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Lambert_Conformal_Conic_2SP\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"standard_parallel_1\",50],"
                        + "PARAMETER[\"standard_parallel_2\",40],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Lambert_Conformal_Conic_2SP_Belgium":
                    return "COMPD_CS[\"Lambert_Conformal_Conic_2SP_Belgium\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Lambert_Conformal_Conic_2SP\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"standard_parallel_1\",50],"
                        + "PARAMETER[\"standard_parallel_2\",40],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Fills all eleven parameter rows (L1 to L11), the most the form can show.
                case "Lambert_Conformal_Conic_27":
                    return "COMPD_CS[\"Lambert_Conformal_Conic_27\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Lambert_Conformal_Conic_27\"],"
                        + "PARAMETER[\"L1\",0],PARAMETER[\"L2\",0],"
                        + "PARAMETER[\"L3\",0],PARAMETER[\"L4\",0],"
                        + "PARAMETER[\"L5\",0],PARAMETER[\"L6\",0],"
                        + "PARAMETER[\"L7\",0],PARAMETER[\"L8\",0],"
                        + "PARAMETER[\"L9\",0],PARAMETER[\"L10\",0],"
                        + "PARAMETER[\"L11\",0],UNIT[\"Meters\",1],"
                        + "AXIS[\"East\",East],AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Oblique_Mercator":
                    return "COMPD_CS[\"Oblique_Mercator\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Mercator\"],"
                        + "PARAMETER[\"latitude_of_center\",0],"
                        + "PARAMETER[\"longitude_of_center\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"azimuth\",0],"
                        + "PARAMETER[\"rectified_grid_angle\",0],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Also eleven parameters, A through lambda0, so every row is used.
                case "Oblique_Mercator_27":
                    return "COMPD_CS[\"Oblique_Mercator_27\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Mercator_27\"],"
                        + "PARAMETER[\"A\",0],PARAMETER[\"B\",0],"
                        + "PARAMETER[\"C\",0],PARAMETER[\"D\",0],"
                        + "PARAMETER[\"F\",0],PARAMETER[\"G\",0],"
                        + "PARAMETER[\"H\",0],PARAMETER[\"I\",0],"
                        + "PARAMETER[\"e\",0],PARAMETER[\"epsilon\",0],"
                        + "PARAMETER[\"lambda0\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Six parameters, without rectified_grid_angle.
                case "Oblique_Mercator_83":
                    return "COMPD_CS[\"Oblique_Mercator_83\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Mercator_83\"],"
                        + "PARAMETER[\"latitude_of_center\",0],"
                        + "PARAMETER[\"longitude_of_center\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"azimuth\",0],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Only false easting and northing, so nine rows are hidden for this type.
                case "Oblique_Mercator_HD72":
                    return "COMPD_CS[\"Oblique_Mercator_HD72\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Mercator_HD72\"],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Oblique_Stereographic":
                    return "COMPD_CS[\"Oblique_Stereographic\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Stereographic\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Oblique_Stereographic_RD2000":
                    return "COMPD_CS[\"Oblique_Stereographic_RD2000\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Stereographic_RD2000\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Oblique_Stereographic_RD2004":
                    return "COMPD_CS[\"Oblique_Stereographic_RD2004\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Oblique_Stereographic_RD2004\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Stereographic":
                    return "COMPD_CS[\"Stereographic\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Stereographic\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // The common five-parameter set: latitude_of_origin, central_meridian,
                // scale_factor (default 1), and false easting and northing.
                case "Transverse_Mercator":
                    return "COMPD_CS[\"Transverse_Mercator\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Transverse_Mercator\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Six parameters, T1 to T6.
                case "Transverse_Mercator_27":
                    return "COMPD_CS[\"Transverse_Mercator_27\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Transverse_Mercator_27\"],"
                        + "PARAMETER[\"T1\",0],PARAMETER[\"T2\",0],"
                        + "PARAMETER[\"T3\",0],PARAMETER[\"T4\",0],"
                        + "PARAMETER[\"T5\",0],PARAMETER[\"T6\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Seven parameters; denmark_area starts at 1 and negative_easting at 0.
                case "Transverse_Mercator_34":
                    return "COMPD_CS[\"Transverse_Mercator_34\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Transverse_Mercator_34\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "PARAMETER[\"denmark_area\",1],"
                        + "PARAMETER[\"negative_easting\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Two parameters, C and CM.
                case "Transverse_Mercator_Alaska_27":
                    return "COMPD_CS[\"Transverse_Mercator_Alaska_27\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Transverse_Mercator_Alaska_27\"],"
                        + "PARAMETER[\"C\",0],PARAMETER[\"CM\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Transverse_Mercator_GGRS87":
                    return "COMPD_CS[\"Transverse_Mercator_GGRS87\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Transverse_Mercator_GGRS87\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                case "Transverse_Mercator_OSTN02":
                    return "COMPD_CS[\"Transverse_Mercator_OSTN02\",PROJCS[\"\",GEOGCS[\"WGS 84\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],"
                        + "PROJECTION[\"Transverse_Mercator_OSTN02\"],"
                        + "PARAMETER[\"latitude_of_origin\",0],"
                        + "PARAMETER[\"central_meridian\",0],"
                        + "PARAMETER[\"scale_factor\",1],"
                        + "PARAMETER[\"false_easting\",0],"
                        + "PARAMETER[\"false_northing\",0],"
                        + "UNIT[\"Meters\",1],AXIS[\"East\",East],"
                        + "AXIS[\"North\",North]],VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                        + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]]";
                // Puts the combo back on the geographic entry and returns a latitude/longitude
                // system in degrees (0.0174532925199433 is pi/180) with no PROJCS section.
                default:
                    projectionComboBox.SelectedIndex = 0;
                    return "COMPD_CS[\"WGS 84\",GEOGCS[\"\","
                        + "DATUM[\"WGS 84\",SPHEROID[\"WGS 84\",6378137,"
                        + "298.257223563] ,TOWGS84[0, 0, 0, 0, 0, 0, 0]"
                        + "],PRIMEM[\"Greenwich\",0],UNIT[\"Degrees\",0.0174532925199433],"
                        + "AXIS[\"Long\",East],AXIS[\"Lat\",North]],VERT_CS[\"\","
                        + "VERT_DATUM[\"Ellipsoid\",2002],UNIT[\"Meters\",1],"
                        + "AXIS[\"Height\",Up]]]";
            }
        }

       
        /// <summary>
        /// Finds the first arrayWKT entry whose datum name equals the chosen item and loads that
        /// whole system into coordSystem. Only the datum tab is then refreshed from it.
        /// </summary>
        private void datumComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            String selDatum = datumComboBox.SelectedItem.ToString();
            foreach (String wkt in arrayWKT)
            {
                // Uses the same name extraction as Load, so a datum listed in the combo always
                // finds the entry it came from.
                int index1 = wkt.IndexOf("DATUM[\"") + 7;
                int index2 = wkt.IndexOf("\",", index1);
                if (index2 >= 0 && index1 >= 0 && index2 > index1)
                {
                    String datum = wkt.Substring(index1, index2 - index1);
                    if (datum == selDatum)
                    {
                        // A rejected WKT ends the search and leaves the boxes showing their
                        // previous values.
                        if (!coordSystem.SetFromWKT(wkt)) break;

                        //Ellipsoid
                        String ellipsoidName = coordSystem.GetEllipsoidName();
                        ellipsoidPanel.Text = Properties.Resources.Ellipsoid + ellipsoidName;
                        aTextBox.Text = coordSystem.GetEllipsoidSemiMajorAxis().ToString();
                        ifTextBox.Text = coordSystem.GetEllipsoidInverseFlattening().ToString();
                        dxTextBox.Text = coordSystem.GetDxToWgs84().ToString();
                        dyTextBox.Text = coordSystem.GetDyToWgs84().ToString();
                        dzTextBox.Text = coordSystem.GetDzToWgs84().ToString();
                        rxTextBox.Text = coordSystem.GetRxToWgs84().ToString();
                        ryTextBox.Text = coordSystem.GetRyToWgs84().ToString();
                        rzTextBox.Text = coordSystem.GetRzToWgs84().ToString();
                        sfTextBox.Text = coordSystem.GetSfToWgs84().ToString();
                        // Only the first match is used, so when several systems share a datum
                        // name, the earliest supplies the ellipsoid and shift values.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the new system only for an OK close of an editable dialog; other closes pass
        /// straight through. Fields are checked datum tab first, then projection tab. The first bad
        /// field switches to its tab, is focused, shows a message and cancels the close.
        /// </summary>
        private void CoordinateSystemParamForm_FormClosing(object sender,	FormClosingEventArgs e)
        {
            // DialogResult has been set from the OK or Cancel button (the form's AcceptButton and
            // CancelButton) by the time this runs.
            if (DialogResult == DialogResult.OK && !readOnly)
            {
                #region datum tab

                // Strips the localized prefix that Load put before the ellipsoid name. Replace
                // removes every occurrence of it, not only the leading one.
                String elipName = ellipsoidPanel.Text;
                elipName = elipName.Replace(Properties.Resources.Ellipsoid, "");

                double elipSemiMajorAxis;
                // Parsed with the current culture, matching how Load displayed the number.
                if (!double.TryParse(aTextBox.Text, out elipSemiMajorAxis))
                {
                    // Switches to the datum tab before focusing, since the box may sit on the
                    // hidden tab.
                    tabControl.SelectedPanel = datumTabControlPanel;
                    aTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                double elipInverseFlattening;
                if (!double.TryParse(ifTextBox.Text, out elipInverseFlattening))
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    ifTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                // Formatted with the invariant culture, so decimals always use a point. Example:
                // WGS 84, 6378137 and 298.257223563 give SPHEROID["WGS 84",6378137,298.257223563].
                String ellips = "SPHEROID[\"{0}\",{1},{2}]";
                ellips = string.Format(NumberFormatInfo.InvariantInfo, ellips, elipName,
                    elipSemiMajorAxis, elipInverseFlattening);

                // Translations are checked in the order dx, dy, dz, and the first bad box stops
                // the close.
                double dx;
                if (!double.TryParse(dxTextBox.Text, out dx))
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    dxTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                double dy;
                if (!double.TryParse(dyTextBox.Text, out dy))
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    dyTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                double dz;
                if (!double.TryParse(dzTextBox.Text, out dz))
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    dzTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                double rx;
                if (double.TryParse(rxTextBox.Text, out rx))
                {
                    // A rotation is written with the opposite sign to what its box shows: entering
                    // 1.5 writes -1.5 into TOWGS84. Translations and scale keep their sign.
                    rx = -rx;
                }
                else
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    rxTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                double ry;
                if (double.TryParse(ryTextBox.Text, out ry))
                {
                    ry = -ry;
                }
                else
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    ryTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }
                double rz;
                if (double.TryParse(rzTextBox.Text, out rz))
                {
                    rz = -rz;
                }
                else
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    rzTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                double sf;
                // The scale value is written back unchanged.
                if (!double.TryParse(sfTextBox.Text, out sf))
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    sfTextBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    e.Cancel = true;
                    return;
                }

                // Seven values in the order dx, dy, dz, rx, ry, rz, sf, all formatted with the
                // invariant culture.
                String toWgs84 = "TOWGS84[{0}, {1}, {2}, {3}, {4}, {5}, {6}]";
                toWgs84 = string.Format(NumberFormatInfo.InvariantInfo, toWgs84,
                    dx, dy, dz, rx, ry, rz, sf);

                // The name comes from the combo's Text, so a typed name is accepted as well as a
                // listed one. Only an empty name is rejected.
                String datumName = datumComboBox.Text;
                if (datumName == "")
                {
                    tabControl.SelectedPanel = datumTabControlPanel;
                    datumComboBox.Select();
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterName);
                    e.Cancel = true;
                    return;
                }
                // The ellipsoid and shift strings are already invariant, so this plain Format only
                // inserts text. The GEOGCS reuses the datum name and always has a Greenwich
                // meridian and a radian angular unit.
                String datum = string.Format("DATUM[\"{0}\", {1}, {2}]", datumName, ellips, toWgs84);
                String datumWkt = string.Format("GEOGCS[\"{0}\",{1},"
                    + "PRIMEM[\"Greenwich\",0],UNIT[\"Radians\",1],"
                    + "AXIS[\"Long\",East],AXIS[\"Lat\",North]]", datumName, datum);

                #endregion

                #region projection tab

                //Projection
                String projection = "";
                // Index 0 means a geographic system. The GEOGCS above is then the whole horizontal
                // part, and the parameter rows, unit and system name are not checked.
                if (projectionComboBox.SelectedIndex == 0)
                {
                    projection = datumWkt;
                }
                else
                {
                    // The combo text goes straight into the WKT as the projection name.
                    String proj = string.Format("PROJECTION[\"{0}\"]",
                        projectionComboBox.Text);

                    // Selected before the loop because Control.Visible reports false while a
                    // parent is hidden. With the datum tab showing, every box would look hidden
                    // and the loop would stop at once.
                    tabControl.SelectedPanel = projectionTabControlPanel;

                    for (int i = 0; i < paramTextBox.Length; i++)
                    {
                        // Visible rows run without gaps from row 0, as Load and the projection
                        // handler set them, so the first hidden box ends the list.
                        if (!paramTextBox[i].Visible) break;

                        double paramValue;
                        if (!double.TryParse(paramTextBox[i].Text, out paramValue))
                        {
                            tabControl.SelectedPanel = projectionTabControlPanel;
                            paramTextBox[i].Select();
                            MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                            e.Cancel = true;
                            return;
                        }

                        // Parameter names come from the row labels. Example: label scale_factor
                        // with value 0.9996 appends ,PARAMETER["scale_factor",0.9996].
                        string par = string.Format(NumberFormatInfo.InvariantInfo,
                            ",PARAMETER[\"{0}\",{1}]", paramLabel[i].Text, paramValue);
                        proj += par;
                    }

                    //Unit
                    String unit = "";
                    // The index order matches the items added in Load. 0.3048 and
                    // 0.304800609601219 are metres per international foot and per US survey foot.
                    // No selection (-1) falls through to Meters.
                    switch (unitComboBox.SelectedIndex)
                    {
                        case 0:
                            unit = "UNIT[\"Feet\",0.3048]";
                            break;
                        case 2:
                            unit = "UNIT[\"Survey Feet\",0.304800609601219]";
                            break;
                        case 1:
                        default:
                            unit = "UNIT[\"Meters\",1]";
                            break;
                    }

                    //System Name
                    String sysName = systemNameTextBox.Text;
                    // Checked only for projected systems, because the geographic branch never
                    // reaches here.
                    if (sysName == "")
                    {
                        tabControl.SelectedPanel = projectionTabControlPanel;
                        systemNameTextBox.Select();
                        MessageBoxEx.Show(Properties.Resources.PleaseEnterName);
                        e.Cancel = true;
                        return;
                    }

                    // Projected horizontal part: the GEOGCS, the projection with its parameters,
                    // the unit, and fixed east and north axes.
                    projection = string.Format("PROJCS[\"\",{0},{1},{2},"
                        + "AXIS[\"East\",East],AXIS[\"North\",North]]",
                        datumWkt, proj, unit);
                }

                //Vert
                String vert = "VERT_CS[\"\",VERT_DATUM[\"Ellipsoid\",2002],"
                    + "UNIT[\"Meters\",1],AXIS[\"Ellips height\",Up]]";

                //Compd
                newDatumName = datumName.ToUpper();
                // The compound name has the form USER/DATUM/grid. Example: datum My Datum with
                // grid USER Zone gives USER/MY DATUM/USER Zone. A geographic result ends in the
                // localized latitude/longitude text instead. newDatumName is already changed here,
                // even if the final SetFromWKT then fails.
                String filterDatumGridName = "USER/" + newDatumName;
                if (projectionComboBox.SelectedIndex == 0)
                {
                    isNewSystemLatLong = true;
                    filterDatumGridName += "/" + Properties.Resources.LatitudeLongitude;
                }
                else
                {
                    // These results are only set when validation gets this far. The caller should
                    // read newDatumName, newGridName and isNewSystemLatLong only after an OK
                    // close.
                    isNewSystemLatLong = false;
                    // The system name becomes both the grid name output and the last part of the
                    // compound name.
                    newGridName = systemNameTextBox.Text;
                    filterDatumGridName += "/" + newGridName;
                }
                // The vertical part is fixed to ellipsoidal height in metres, whatever unit the
                // horizontal part uses.
                String compd = string.Format("COMPD_CS[\"{0}\",{1},{2}]",
                    filterDatumGridName, projection, vert);

                // A rejected WKT keeps the dialog open so values can be corrected. On success,
                // coordSystem holds the new system and the close goes ahead.
                if (!coordSystem.SetFromWKT(compd))
                {
                    MessageBoxEx.Show(Properties.Resources.InvalidParameters);
                    e.Cancel = true;
                }
                #endregion
            }
        }
    }
}
