/*
 * Collects a new map's name, root folder and subfolder in a modal dialog and derives the map file
 * path from them. Typing a name updates the subfolder while the two still match, and each edit
 * recomputes the read-only file-path box. When OK closes the dialog, the name and subfolder are
 * checked for invalid characters, and the user confirms before an existing map file is reused, so
 * callers can read MapFilePath after an OK result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace MMO
{
    public class NewMapForm : DevComponents.DotNetBar.Office2007Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevComponents.DotNetBar.ButtonX cancelButton;
        private DevComponents.DotNetBar.ButtonX okButton;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.TextBoxX mapNameTextBox;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.Controls.TextBoxX rootFolderTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX mapFilePathTextBox;
        private DevComponents.DotNetBar.ButtonX rootFolderBrowseButton;
        private DevComponents.DotNetBar.LabelX labelX3;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private DevComponents.DotNetBar.LabelX labelX4;
        private DevComponents.DotNetBar.Controls.TextBoxX subFolderTextBox;

        /// <summary>
        /// All three start empty, so mapName and subFolderName match at first and the subfolder
        /// follows the name until the user edits it.
        /// </summary>
        private string mapName = "";
        private string rootFolderPath = "";
        private string subFolderName = "";

        public NewMapForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MapName is the name of the new map.
        /// </summary>
        public string MapName
        {
            get { return this.mapName; }
            set
            {
                // The subfolder moves with the name only while both are equal: with both ""
                // setting "North" gives subfolder "North", but after the subfolder is edited to
                // "Data" a new name leaves it as "Data".
                if (string.Compare(this.mapName, this.subFolderName) == 0)
                {
                    this.mapName = this.subFolderName = value;
                }
                else
                    this.mapName = value;
            }
        }

        /// <summary>
        /// RootFolderPath is the root of the map folder.
        /// </summary>
        public string RootFolderPath
        {
            get { return this.rootFolderPath; }
            set { this.rootFolderPath = value; }
        }

        /// <summary>
        /// SubFolderName is the local sub folder of the map related to RootFolderPath.
        /// </summary>
        public string SubFolderName
        {
            get { return this.subFolderName; }
            set { this.subFolderName = value; }
        }

        /// <summary>
        /// MapFolderPath is the full path of the map folder.
        /// </summary>
        public string MapFolderPath
        {
            get
            {
                // An empty SubFolderName makes Path.Combine return the root folder itself.
                if (string.IsNullOrEmpty(this.RootFolderPath))
                    return "";
                else
                    return Path.Combine(this.RootFolderPath, this.SubFolderName);
            }
        }

        /// <summary>
        /// MapFilePath is the full path of the map file (folder path + map name).
        /// </summary>
        public string MapFilePath
        {
            get
            {
                // For root "C:\Maps", subfolder "North" and name "North" this gives
                // "C:\Maps\North\North.map".
                if (string.IsNullOrEmpty(this.RootFolderPath) || string.IsNullOrEmpty(this.MapName))
                    return "";
                else
                    return Path.Combine(this.MapFolderPath, MapName + ".map");
            }
        }

        private void NewMapForm_Load(object sender, EventArgs e)
        {
            // Values set on the properties before the form loads are copied into the boxes; the
            // name box goes first because its TextChanged handler rewrites the subfolder box.
            this.mapNameTextBox.Text = this.MapName;
            this.rootFolderTextBox.Text = this.RootFolderPath;
            this.subFolderTextBox.Text = this.SubFolderName;
            this.mapFilePathTextBox.Text = this.MapFilePath;
        }

        private void mapNameTextBox_TextChanged(object sender, EventArgs e)
        {
            this.MapName = mapNameTextBox.Text;
            // Writing the subfolder box raises its own TextChanged, which stores the same value
            // and refreshes the path; the next line then refreshes it again.
            this.subFolderTextBox.Text = this.SubFolderName;
            this.mapFilePathTextBox.Text = this.MapFilePath;
        }

        private void subFolderTextBox_TextChanged(object sender, EventArgs e)
        {
            this.SubFolderName = subFolderTextBox.Text;
            this.mapFilePathTextBox.Text = this.MapFilePath;
        }

        private void rootFolderBrowseButton_Click(object sender, EventArgs e)
        {
            // The dialog opens at the folder shown in the box.
            this.folderBrowserDialog.SelectedPath = this.rootFolderTextBox.Text;
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.RootFolderPath = rootFolderTextBox.Text = folderBrowserDialog.SelectedPath;
                // The root box has no TextChanged handler, so the name handler is run by hand to
                // refresh the subfolder and file-path boxes with the new root.
                this.mapNameTextBox_TextChanged(null, EventArgs.Empty);
            }
        }

        private void NewMapForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only an OK result is checked; Cancel or the close box closes the form with no
            // checks.
            if (this.DialogResult == DialogResult.OK)
            {
                this.MapName = this.mapNameTextBox.Text;
                if (string.IsNullOrEmpty(MapName))
                {
                    this.mapNameTextBox.Select();
                    DevComponents.DotNetBar.MessageBoxEx.Show(Properties.Resources.PleaseEnterName);
                    // Setting Cancel keeps the dialog open with focus on the faulty box.
                    e.Cancel = true;
                    return;
                }
                if (this.MapName.IndexOfAny(Path.GetInvalidPathChars()) != -1 ||
                    this.MapName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                {
                    this.mapNameTextBox.Select();
                    DevComponents.DotNetBar.MessageBoxEx.Show(Properties.Resources.PleaseEnterValidFileName);
                    e.Cancel = true;
                    return;
                }
                this.SubFolderName = this.subFolderTextBox.Text;
                // GetInvalidFileNameChars includes the directory separators, so the subfolder must
                // be a single folder name, not a nested path.
                if (this.SubFolderName.IndexOfAny(Path.GetInvalidPathChars()) != -1 ||
                    this.SubFolderName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                {
                    this.subFolderTextBox.Select();
                    DevComponents.DotNetBar.MessageBoxEx.Show(Properties.Resources.PleaseEnterValidFolderName);
                    e.Cancel = true;
                    return;
                }
                // With no root folder MapFilePath is "", File.Exists returns false for it, and no
                // prompt appears.
                if (File.Exists(this.MapFilePath))
                {
                    string msg = string.Format(Properties.Resources.ConfirmReplaceFormat, this.MapFilePath);
                    if (DevComponents.DotNetBar.MessageBoxEx.Show(msg, Properties.Resources.Warning,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    {
                        this.mapNameTextBox.Select();
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and text come from the form's resources; okButton's DialogResult of OK is what
        /// triggers the checks in the FormClosing handler, and Enter and Esc map to the OK and
        /// Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewMapForm));
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.cancelButton = new DevComponents.DotNetBar.ButtonX();
            this.okButton = new DevComponents.DotNetBar.ButtonX();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.mapNameTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.rootFolderTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.rootFolderBrowseButton = new DevComponents.DotNetBar.ButtonX();
            this.labelX3 = new DevComponents.DotNetBar.LabelX();
            this.mapFilePathTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.subFolderTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelX4 = new DevComponents.DotNetBar.LabelX();
            this.tableLayoutPanel3.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.cancelButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.okButton, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            this.okButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // 
            // labelX1
            // 
            resources.ApplyResources(this.labelX1, "labelX1");
            this.labelX1.Name = "labelX1";
            // 
            // mapNameTextBox
            // 
            resources.ApplyResources(this.mapNameTextBox, "mapNameTextBox");
            this.mapNameTextBox.Border.Class = "TextBoxBorder";
            this.mapNameTextBox.Name = "mapNameTextBox";
            this.mapNameTextBox.TextChanged += new System.EventHandler(this.mapNameTextBox_TextChanged);
            // 
            // labelX2
            // 
            resources.ApplyResources(this.labelX2, "labelX2");
            this.labelX2.Name = "labelX2";
            // 
            // rootFolderTextBox
            // 
            resources.ApplyResources(this.rootFolderTextBox, "rootFolderTextBox");
            this.rootFolderTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.rootFolderTextBox.Border.Class = "TextBoxBorder";
            this.rootFolderTextBox.Name = "rootFolderTextBox";
            // 
            // rootFolderBrowseButton
            // 
            this.rootFolderBrowseButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.rootFolderBrowseButton, "rootFolderBrowseButton");
            this.rootFolderBrowseButton.Name = "rootFolderBrowseButton";
            this.rootFolderBrowseButton.Click += new System.EventHandler(this.rootFolderBrowseButton_Click);
            // 
            // labelX3
            // 
            resources.ApplyResources(this.labelX3, "labelX3");
            this.labelX3.Name = "labelX3";
            // 
            // mapFilePathTextBox
            // 
            resources.ApplyResources(this.mapFilePathTextBox, "mapFilePathTextBox");
            this.mapFilePathTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.mapFilePathTextBox.Border.Class = "TextBoxBorder";
            this.mapFilePathTextBox.Name = "mapFilePathTextBox";
            // 
            // panelEx1
            // 
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelEx1.Controls.Add(this.labelX4);
            this.panelEx1.Controls.Add(this.labelX1);
            this.panelEx1.Controls.Add(this.rootFolderBrowseButton);
            this.panelEx1.Controls.Add(this.tableLayoutPanel3);
            this.panelEx1.Controls.Add(this.rootFolderTextBox);
            this.panelEx1.Controls.Add(this.labelX3);
            this.panelEx1.Controls.Add(this.mapFilePathTextBox);
            this.panelEx1.Controls.Add(this.labelX2);
            this.panelEx1.Controls.Add(this.subFolderTextBox);
            this.panelEx1.Controls.Add(this.mapNameTextBox);
            resources.ApplyResources(this.panelEx1, "panelEx1");
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx1.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx1.Style.GradientAngle = 90;
            // 
            // subFolderTextBox
            // 
            resources.ApplyResources(this.subFolderTextBox, "subFolderTextBox");
            this.subFolderTextBox.Border.Class = "TextBoxBorder";
            this.subFolderTextBox.Name = "subFolderTextBox";
            this.subFolderTextBox.TextChanged += new System.EventHandler(this.subFolderTextBox_TextChanged);
            // 
            // labelX4
            // 
            resources.ApplyResources(this.labelX4, "labelX4");
            this.labelX4.Name = "labelX4";
            // 
            // NewMapForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panelEx1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewMapForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.NewMapForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewMapForm_FormClosing);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
