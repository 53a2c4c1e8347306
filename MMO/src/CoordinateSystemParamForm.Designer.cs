namespace MMO
{
    partial class CoordinateSystemParamForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoordinateSystemParamForm));
            this.tabControl = new DevComponents.DotNetBar.TabControl();
            this.projectionTabControlPanel = new DevComponents.DotNetBar.TabControlPanel();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.projectionTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.param1Label = new DevComponents.DotNetBar.LabelX();
            this.param2Label = new DevComponents.DotNetBar.LabelX();
            this.param3Label = new DevComponents.DotNetBar.LabelX();
            this.param4Label = new DevComponents.DotNetBar.LabelX();
            this.param5Label = new DevComponents.DotNetBar.LabelX();
            this.param6Label = new DevComponents.DotNetBar.LabelX();
            this.param7Label = new DevComponents.DotNetBar.LabelX();
            this.param8Label = new DevComponents.DotNetBar.LabelX();
            this.param9Label = new DevComponents.DotNetBar.LabelX();
            this.param10Label = new DevComponents.DotNetBar.LabelX();
            this.param11Label = new DevComponents.DotNetBar.LabelX();
            this.param2TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param3TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param4TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param5TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param6TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param7TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param8TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param9TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param10TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param11TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.param1TextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.systemNameLabel = new DevComponents.DotNetBar.LabelX();
            this.unitComboBoxLabel = new DevComponents.DotNetBar.LabelX();
            this.unitComboBox = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.systemNameTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.unitTextBoxLabel = new DevComponents.DotNetBar.LabelX();
            this.unitTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.projectionComboBox = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.projectionTabItem = new DevComponents.DotNetBar.TabItem(this.components);
            this.datumTabControlPanel = new DevComponents.DotNetBar.TabControlPanel();
            this.panelEx2 = new DevComponents.DotNetBar.PanelEx();
            this.datumTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.ellipsoidPanel = new DevComponents.DotNetBar.Controls.GroupPanel();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.labelX19 = new DevComponents.DotNetBar.LabelX();
            this.labelX20 = new DevComponents.DotNetBar.LabelX();
            this.aTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.ifTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelX22 = new DevComponents.DotNetBar.LabelX();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.labelX8 = new DevComponents.DotNetBar.LabelX();
            this.labelX9 = new DevComponents.DotNetBar.LabelX();
            this.labelX10 = new DevComponents.DotNetBar.LabelX();
            this.labelX11 = new DevComponents.DotNetBar.LabelX();
            this.labelX15 = new DevComponents.DotNetBar.LabelX();
            this.labelX12 = new DevComponents.DotNetBar.LabelX();
            this.labelX13 = new DevComponents.DotNetBar.LabelX();
            this.labelX14 = new DevComponents.DotNetBar.LabelX();
            this.dyTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.dzTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.rxTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.ryTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.rzTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.sfTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.dxTextBox = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.labelX16 = new DevComponents.DotNetBar.LabelX();
            this.labelX17 = new DevComponents.DotNetBar.LabelX();
            this.labelX18 = new DevComponents.DotNetBar.LabelX();
            this.labelX23 = new DevComponents.DotNetBar.LabelX();
            this.labelX24 = new DevComponents.DotNetBar.LabelX();
            this.labelX25 = new DevComponents.DotNetBar.LabelX();
            this.datumComboBox = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.labelX21 = new DevComponents.DotNetBar.LabelX();
            this.datumTabItem = new DevComponents.DotNetBar.TabItem(this.components);
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.cancelButton = new DevComponents.DotNetBar.ButtonX();
            this.okButton = new DevComponents.DotNetBar.ButtonX();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.labelX4 = new DevComponents.DotNetBar.LabelX();
            this.labelX5 = new DevComponents.DotNetBar.LabelX();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.labelX6 = new DevComponents.DotNetBar.LabelX();
            this.labelX7 = new DevComponents.DotNetBar.LabelX();
            this.panelEx3 = new DevComponents.DotNetBar.PanelEx();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.projectionTabControlPanel.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.datumTabControlPanel.SuspendLayout();
            this.panelEx2.SuspendLayout();
            this.ellipsoidPanel.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.panelEx3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(217)))), ((int)(((byte)(247)))));
            this.tabControl.CanReorderTabs = true;
            this.tabControl.Controls.Add(this.datumTabControlPanel);
            this.tabControl.Controls.Add(this.projectionTabControlPanel);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.tabControl.SelectedTabIndex = 0;
            this.tabControl.Style = DevComponents.DotNetBar.eTabStripStyle.Office2007Document;
            this.tabControl.TabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Bottom;
            this.tabControl.TabLayoutType = DevComponents.DotNetBar.eTabLayoutType.FixedWithNavigationBox;
            this.tabControl.Tabs.Add(this.projectionTabItem);
            this.tabControl.Tabs.Add(this.datumTabItem);
            // 
            // projectionTabControlPanel
            // 
            this.projectionTabControlPanel.Controls.Add(this.panelEx1);
            resources.ApplyResources(this.projectionTabControlPanel, "projectionTabControlPanel");
            this.projectionTabControlPanel.Name = "projectionTabControlPanel";
            this.projectionTabControlPanel.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(253)))), ((int)(((byte)(254)))));
            this.projectionTabControlPanel.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(188)))), ((int)(((byte)(227)))));
            this.projectionTabControlPanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.projectionTabControlPanel.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(165)))), ((int)(((byte)(199)))));
            this.projectionTabControlPanel.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right)
                        | DevComponents.DotNetBar.eBorderSide.Top)));
            this.projectionTabControlPanel.Style.GradientAngle = -90;
            this.projectionTabControlPanel.TabItem = this.projectionTabItem;
            // 
            // panelEx1
            // 
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelEx1.Controls.Add(this.projectionTextBox);
            this.panelEx1.Controls.Add(this.tableLayoutPanel2);
            this.panelEx1.Controls.Add(this.tableLayoutPanel1);
            this.panelEx1.Controls.Add(this.projectionComboBox);
            this.panelEx1.Controls.Add(this.labelX1);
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
            // projectionTextBox
            // 
            this.projectionTextBox.Border.Class = "TextBoxBorder";
            resources.ApplyResources(this.projectionTextBox, "projectionTextBox");
            this.projectionTextBox.Name = "projectionTextBox";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.param1Label, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.param2Label, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.param3Label, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.param4Label, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.param5Label, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.param6Label, 0, 5);
            this.tableLayoutPanel2.Controls.Add(this.param7Label, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.param8Label, 0, 7);
            this.tableLayoutPanel2.Controls.Add(this.param9Label, 0, 8);
            this.tableLayoutPanel2.Controls.Add(this.param10Label, 0, 9);
            this.tableLayoutPanel2.Controls.Add(this.param11Label, 0, 10);
            this.tableLayoutPanel2.Controls.Add(this.param2TextBox, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.param3TextBox, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.param4TextBox, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.param5TextBox, 1, 4);
            this.tableLayoutPanel2.Controls.Add(this.param6TextBox, 1, 5);
            this.tableLayoutPanel2.Controls.Add(this.param7TextBox, 1, 6);
            this.tableLayoutPanel2.Controls.Add(this.param8TextBox, 1, 7);
            this.tableLayoutPanel2.Controls.Add(this.param9TextBox, 1, 8);
            this.tableLayoutPanel2.Controls.Add(this.param10TextBox, 1, 9);
            this.tableLayoutPanel2.Controls.Add(this.param11TextBox, 1, 10);
            this.tableLayoutPanel2.Controls.Add(this.param1TextBox, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // param1Label
            // 
            resources.ApplyResources(this.param1Label, "param1Label");
            this.param1Label.Name = "param1Label";
            // 
            // param2Label
            // 
            resources.ApplyResources(this.param2Label, "param2Label");
            this.param2Label.Name = "param2Label";
            // 
            // param3Label
            // 
            resources.ApplyResources(this.param3Label, "param3Label");
            this.param3Label.Name = "param3Label";
            // 
            // param4Label
            // 
            resources.ApplyResources(this.param4Label, "param4Label");
            this.param4Label.Name = "param4Label";
            // 
            // param5Label
            // 
            resources.ApplyResources(this.param5Label, "param5Label");
            this.param5Label.Name = "param5Label";
            // 
            // param6Label
            // 
            resources.ApplyResources(this.param6Label, "param6Label");
            this.param6Label.Name = "param6Label";
            // 
            // param7Label
            // 
            resources.ApplyResources(this.param7Label, "param7Label");
            this.param7Label.Name = "param7Label";
            // 
            // param8Label
            // 
            resources.ApplyResources(this.param8Label, "param8Label");
            this.param8Label.Name = "param8Label";
            // 
            // param9Label
            // 
            resources.ApplyResources(this.param9Label, "param9Label");
            this.param9Label.Name = "param9Label";
            // 
            // param10Label
            // 
            resources.ApplyResources(this.param10Label, "param10Label");
            this.param10Label.Name = "param10Label";
            // 
            // param11Label
            // 
            resources.ApplyResources(this.param11Label, "param11Label");
            this.param11Label.Name = "param11Label";
            // 
            // param2TextBox
            // 
            resources.ApplyResources(this.param2TextBox, "param2TextBox");
            this.param2TextBox.Border.Class = "TextBoxBorder";
            this.param2TextBox.Name = "param2TextBox";
            // 
            // param3TextBox
            // 
            resources.ApplyResources(this.param3TextBox, "param3TextBox");
            this.param3TextBox.Border.Class = "TextBoxBorder";
            this.param3TextBox.Name = "param3TextBox";
            // 
            // param4TextBox
            // 
            resources.ApplyResources(this.param4TextBox, "param4TextBox");
            this.param4TextBox.Border.Class = "TextBoxBorder";
            this.param4TextBox.Name = "param4TextBox";
            // 
            // param5TextBox
            // 
            resources.ApplyResources(this.param5TextBox, "param5TextBox");
            this.param5TextBox.Border.Class = "TextBoxBorder";
            this.param5TextBox.Name = "param5TextBox";
            // 
            // param6TextBox
            // 
            resources.ApplyResources(this.param6TextBox, "param6TextBox");
            this.param6TextBox.Border.Class = "TextBoxBorder";
            this.param6TextBox.Name = "param6TextBox";
            // 
            // param7TextBox
            // 
            resources.ApplyResources(this.param7TextBox, "param7TextBox");
            this.param7TextBox.Border.Class = "TextBoxBorder";
            this.param7TextBox.Name = "param7TextBox";
            // 
            // param8TextBox
            // 
            resources.ApplyResources(this.param8TextBox, "param8TextBox");
            this.param8TextBox.Border.Class = "TextBoxBorder";
            this.param8TextBox.Name = "param8TextBox";
            // 
            // param9TextBox
            // 
            resources.ApplyResources(this.param9TextBox, "param9TextBox");
            this.param9TextBox.Border.Class = "TextBoxBorder";
            this.param9TextBox.Name = "param9TextBox";
            // 
            // param10TextBox
            // 
            resources.ApplyResources(this.param10TextBox, "param10TextBox");
            this.param10TextBox.Border.Class = "TextBoxBorder";
            this.param10TextBox.Name = "param10TextBox";
            // 
            // param11TextBox
            // 
            resources.ApplyResources(this.param11TextBox, "param11TextBox");
            this.param11TextBox.Border.Class = "TextBoxBorder";
            this.param11TextBox.Name = "param11TextBox";
            // 
            // param1TextBox
            // 
            resources.ApplyResources(this.param1TextBox, "param1TextBox");
            this.param1TextBox.Border.Class = "TextBoxBorder";
            this.param1TextBox.Name = "param1TextBox";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.systemNameLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.unitComboBoxLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.unitComboBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.systemNameTextBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.unitTextBoxLabel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.unitTextBox, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // systemNameLabel
            // 
            resources.ApplyResources(this.systemNameLabel, "systemNameLabel");
            this.systemNameLabel.Name = "systemNameLabel";
            // 
            // unitComboBoxLabel
            // 
            resources.ApplyResources(this.unitComboBoxLabel, "unitComboBoxLabel");
            this.unitComboBoxLabel.Name = "unitComboBoxLabel";
            // 
            // unitComboBox
            // 
            resources.ApplyResources(this.unitComboBox, "unitComboBox");
            this.unitComboBox.DisplayMember = "Text";
            this.unitComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.unitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.unitComboBox.FormattingEnabled = true;
            this.unitComboBox.Name = "unitComboBox";
            // 
            // systemNameTextBox
            // 
            resources.ApplyResources(this.systemNameTextBox, "systemNameTextBox");
            this.systemNameTextBox.Border.Class = "TextBoxBorder";
            this.systemNameTextBox.Name = "systemNameTextBox";
            // 
            // unitTextBoxLabel
            // 
            resources.ApplyResources(this.unitTextBoxLabel, "unitTextBoxLabel");
            this.unitTextBoxLabel.Name = "unitTextBoxLabel";
            // 
            // unitTextBox
            // 
            resources.ApplyResources(this.unitTextBox, "unitTextBox");
            this.unitTextBox.Border.Class = "TextBoxBorder";
            this.unitTextBox.Name = "unitTextBox";
            // 
            // projectionComboBox
            // 
            this.projectionComboBox.DisplayMember = "Text";
            this.projectionComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.projectionComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.projectionComboBox, "projectionComboBox");
            this.projectionComboBox.Name = "projectionComboBox";
            this.projectionComboBox.SelectionChangeCommitted += new System.EventHandler(this.projectionComboBox_SelectionChangeCommitted);
            // 
            // labelX1
            // 
            resources.ApplyResources(this.labelX1, "labelX1");
            this.labelX1.Name = "labelX1";
            // 
            // projectionTabItem
            // 
            this.projectionTabItem.AttachedControl = this.projectionTabControlPanel;
            this.projectionTabItem.Name = "projectionTabItem";
            resources.ApplyResources(this.projectionTabItem, "projectionTabItem");
            // 
            // datumTabControlPanel
            // 
            this.datumTabControlPanel.Controls.Add(this.panelEx2);
            resources.ApplyResources(this.datumTabControlPanel, "datumTabControlPanel");
            this.datumTabControlPanel.Name = "datumTabControlPanel";
            this.datumTabControlPanel.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(253)))), ((int)(((byte)(253)))), ((int)(((byte)(254)))));
            this.datumTabControlPanel.Style.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(188)))), ((int)(((byte)(227)))));
            this.datumTabControlPanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.datumTabControlPanel.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(165)))), ((int)(((byte)(199)))));
            this.datumTabControlPanel.Style.BorderSide = ((DevComponents.DotNetBar.eBorderSide)(((DevComponents.DotNetBar.eBorderSide.Left | DevComponents.DotNetBar.eBorderSide.Right)
                        | DevComponents.DotNetBar.eBorderSide.Top)));
            this.datumTabControlPanel.Style.GradientAngle = -90;
            this.datumTabControlPanel.TabItem = this.datumTabItem;
            // 
            // panelEx2
            // 
            this.panelEx2.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx2.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelEx2.Controls.Add(this.datumTextBox);
            this.panelEx2.Controls.Add(this.ellipsoidPanel);
            this.panelEx2.Controls.Add(this.tableLayoutPanel6);
            this.panelEx2.Controls.Add(this.datumComboBox);
            this.panelEx2.Controls.Add(this.labelX21);
            resources.ApplyResources(this.panelEx2, "panelEx2");
            this.panelEx2.Name = "panelEx2";
            this.panelEx2.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx2.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx2.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelEx2.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx2.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx2.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx2.Style.GradientAngle = 90;
            // 
            // datumTextBox
            // 
            this.datumTextBox.Border.Class = "TextBoxBorder";
            resources.ApplyResources(this.datumTextBox, "datumTextBox");
            this.datumTextBox.Name = "datumTextBox";
            // 
            // ellipsoidPanel
            // 
            this.ellipsoidPanel.CanvasColor = System.Drawing.SystemColors.Control;
            this.ellipsoidPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ellipsoidPanel.Controls.Add(this.tableLayoutPanel7);
            resources.ApplyResources(this.ellipsoidPanel, "ellipsoidPanel");
            this.ellipsoidPanel.Name = "ellipsoidPanel";
            this.ellipsoidPanel.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.ellipsoidPanel.Style.BackColorGradientAngle = 90;
            this.ellipsoidPanel.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.ellipsoidPanel.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ellipsoidPanel.Style.BorderBottomWidth = 1;
            this.ellipsoidPanel.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.ellipsoidPanel.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ellipsoidPanel.Style.BorderLeftWidth = 1;
            this.ellipsoidPanel.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ellipsoidPanel.Style.BorderRightWidth = 1;
            this.ellipsoidPanel.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.ellipsoidPanel.Style.BorderTopWidth = 1;
            this.ellipsoidPanel.Style.CornerDiameter = 4;
            this.ellipsoidPanel.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.ellipsoidPanel.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.ellipsoidPanel.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.ellipsoidPanel.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel7.Controls.Add(this.labelX19, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.labelX20, 0, 1);
            this.tableLayoutPanel7.Controls.Add(this.aTextBox, 1, 0);
            this.tableLayoutPanel7.Controls.Add(this.ifTextBox, 1, 1);
            this.tableLayoutPanel7.Controls.Add(this.labelX22, 2, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // labelX19
            // 
            resources.ApplyResources(this.labelX19, "labelX19");
            this.labelX19.Name = "labelX19";
            // 
            // labelX20
            // 
            resources.ApplyResources(this.labelX20, "labelX20");
            this.labelX20.Name = "labelX20";
            // 
            // aTextBox
            // 
            resources.ApplyResources(this.aTextBox, "aTextBox");
            this.aTextBox.Border.Class = "TextBoxBorder";
            this.aTextBox.Name = "aTextBox";
            // 
            // ifTextBox
            // 
            resources.ApplyResources(this.ifTextBox, "ifTextBox");
            this.ifTextBox.Border.Class = "TextBoxBorder";
            this.ifTextBox.Name = "ifTextBox";
            // 
            // labelX22
            // 
            resources.ApplyResources(this.labelX22, "labelX22");
            this.labelX22.Name = "labelX22";
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.labelX8, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.labelX9, 0, 1);
            this.tableLayoutPanel6.Controls.Add(this.labelX10, 0, 2);
            this.tableLayoutPanel6.Controls.Add(this.labelX11, 0, 3);
            this.tableLayoutPanel6.Controls.Add(this.labelX15, 2, 0);
            this.tableLayoutPanel6.Controls.Add(this.labelX12, 0, 4);
            this.tableLayoutPanel6.Controls.Add(this.labelX13, 0, 5);
            this.tableLayoutPanel6.Controls.Add(this.labelX14, 0, 6);
            this.tableLayoutPanel6.Controls.Add(this.dyTextBox, 1, 1);
            this.tableLayoutPanel6.Controls.Add(this.dzTextBox, 1, 2);
            this.tableLayoutPanel6.Controls.Add(this.rxTextBox, 1, 3);
            this.tableLayoutPanel6.Controls.Add(this.ryTextBox, 1, 4);
            this.tableLayoutPanel6.Controls.Add(this.rzTextBox, 1, 5);
            this.tableLayoutPanel6.Controls.Add(this.sfTextBox, 1, 6);
            this.tableLayoutPanel6.Controls.Add(this.dxTextBox, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.labelX16, 2, 2);
            this.tableLayoutPanel6.Controls.Add(this.labelX17, 2, 1);
            this.tableLayoutPanel6.Controls.Add(this.labelX18, 2, 3);
            this.tableLayoutPanel6.Controls.Add(this.labelX23, 2, 4);
            this.tableLayoutPanel6.Controls.Add(this.labelX24, 2, 5);
            this.tableLayoutPanel6.Controls.Add(this.labelX25, 2, 6);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // labelX8
            // 
            resources.ApplyResources(this.labelX8, "labelX8");
            this.labelX8.Name = "labelX8";
            // 
            // labelX9
            // 
            resources.ApplyResources(this.labelX9, "labelX9");
            this.labelX9.Name = "labelX9";
            // 
            // labelX10
            // 
            resources.ApplyResources(this.labelX10, "labelX10");
            this.labelX10.Name = "labelX10";
            // 
            // labelX11
            // 
            resources.ApplyResources(this.labelX11, "labelX11");
            this.labelX11.Name = "labelX11";
            // 
            // labelX15
            // 
            resources.ApplyResources(this.labelX15, "labelX15");
            this.labelX15.Name = "labelX15";
            // 
            // labelX12
            // 
            resources.ApplyResources(this.labelX12, "labelX12");
            this.labelX12.Name = "labelX12";
            // 
            // labelX13
            // 
            resources.ApplyResources(this.labelX13, "labelX13");
            this.labelX13.Name = "labelX13";
            // 
            // labelX14
            // 
            resources.ApplyResources(this.labelX14, "labelX14");
            this.labelX14.Name = "labelX14";
            // 
            // dyTextBox
            // 
            resources.ApplyResources(this.dyTextBox, "dyTextBox");
            this.dyTextBox.Border.Class = "TextBoxBorder";
            this.dyTextBox.Name = "dyTextBox";
            // 
            // dzTextBox
            // 
            resources.ApplyResources(this.dzTextBox, "dzTextBox");
            this.dzTextBox.Border.Class = "TextBoxBorder";
            this.dzTextBox.Name = "dzTextBox";
            // 
            // rxTextBox
            // 
            resources.ApplyResources(this.rxTextBox, "rxTextBox");
            this.rxTextBox.Border.Class = "TextBoxBorder";
            this.rxTextBox.Name = "rxTextBox";
            // 
            // ryTextBox
            // 
            resources.ApplyResources(this.ryTextBox, "ryTextBox");
            this.ryTextBox.Border.Class = "TextBoxBorder";
            this.ryTextBox.Name = "ryTextBox";
            // 
            // rzTextBox
            // 
            resources.ApplyResources(this.rzTextBox, "rzTextBox");
            this.rzTextBox.Border.Class = "TextBoxBorder";
            this.rzTextBox.Name = "rzTextBox";
            // 
            // sfTextBox
            // 
            resources.ApplyResources(this.sfTextBox, "sfTextBox");
            this.sfTextBox.Border.Class = "TextBoxBorder";
            this.sfTextBox.Name = "sfTextBox";
            // 
            // dxTextBox
            // 
            resources.ApplyResources(this.dxTextBox, "dxTextBox");
            this.dxTextBox.Border.Class = "TextBoxBorder";
            this.dxTextBox.Name = "dxTextBox";
            // 
            // labelX16
            // 
            resources.ApplyResources(this.labelX16, "labelX16");
            this.labelX16.Name = "labelX16";
            // 
            // labelX17
            // 
            resources.ApplyResources(this.labelX17, "labelX17");
            this.labelX17.Name = "labelX17";
            // 
            // labelX18
            // 
            resources.ApplyResources(this.labelX18, "labelX18");
            this.labelX18.Name = "labelX18";
            // 
            // labelX23
            // 
            resources.ApplyResources(this.labelX23, "labelX23");
            this.labelX23.Name = "labelX23";
            // 
            // labelX24
            // 
            resources.ApplyResources(this.labelX24, "labelX24");
            this.labelX24.Name = "labelX24";
            // 
            // labelX25
            // 
            resources.ApplyResources(this.labelX25, "labelX25");
            this.labelX25.Name = "labelX25";
            // 
            // datumComboBox
            // 
            this.datumComboBox.DisplayMember = "Text";
            this.datumComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.datumComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.datumComboBox, "datumComboBox");
            this.datumComboBox.Name = "datumComboBox";
            this.datumComboBox.SelectionChangeCommitted += new System.EventHandler(this.datumComboBox_SelectionChangeCommitted);
            // 
            // labelX21
            // 
            resources.ApplyResources(this.labelX21, "labelX21");
            this.labelX21.Name = "labelX21";
            // 
            // datumTabItem
            // 
            this.datumTabItem.AttachedControl = this.datumTabControlPanel;
            this.datumTabItem.Name = "datumTabItem";
            resources.ApplyResources(this.datumTabItem, "datumTabItem");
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
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.labelX4, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // labelX4
            // 
            resources.ApplyResources(this.labelX4, "labelX4");
            this.labelX4.Name = "labelX4";
            // 
            // labelX5
            // 
            resources.ApplyResources(this.labelX5, "labelX5");
            this.labelX5.Name = "labelX5";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.labelX6, 0, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // labelX6
            // 
            resources.ApplyResources(this.labelX6, "labelX6");
            this.labelX6.Name = "labelX6";
            // 
            // labelX7
            // 
            resources.ApplyResources(this.labelX7, "labelX7");
            this.labelX7.Name = "labelX7";
            // 
            // panelEx3
            // 
            this.panelEx3.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx3.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelEx3.Controls.Add(this.tabControl);
            this.panelEx3.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.panelEx3, "panelEx3");
            this.panelEx3.Name = "panelEx3";
            this.panelEx3.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx3.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx3.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelEx3.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx3.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx3.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx3.Style.GradientAngle = 90;
            // 
            // CoordinateSystemParamForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panelEx3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CoordinateSystemParamForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CoordinateSystemParamForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CoordinateSystemParamForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.projectionTabControlPanel.ResumeLayout(false);
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.datumTabControlPanel.ResumeLayout(false);
            this.panelEx2.ResumeLayout(false);
            this.panelEx2.PerformLayout();
            this.ellipsoidPanel.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel7.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.panelEx3.ResumeLayout(false);
            this.panelEx3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.TabControl tabControl;
        private DevComponents.DotNetBar.TabControlPanel datumTabControlPanel;
        private DevComponents.DotNetBar.TabItem datumTabItem;
        private DevComponents.DotNetBar.TabControlPanel projectionTabControlPanel;
        private DevComponents.DotNetBar.TabItem projectionTabItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevComponents.DotNetBar.ButtonX cancelButton;
        private DevComponents.DotNetBar.ButtonX okButton;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.ComboBoxEx projectionComboBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevComponents.DotNetBar.LabelX systemNameLabel;
        private DevComponents.DotNetBar.LabelX unitComboBoxLabel;
        private DevComponents.DotNetBar.Controls.ComboBoxEx unitComboBox;
        private DevComponents.DotNetBar.Controls.TextBoxX systemNameTextBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevComponents.DotNetBar.LabelX param1Label;
        private DevComponents.DotNetBar.LabelX param2Label;
        private DevComponents.DotNetBar.LabelX param3Label;
        private DevComponents.DotNetBar.LabelX labelX4;
        private DevComponents.DotNetBar.LabelX param4Label;
        private DevComponents.DotNetBar.LabelX param5Label;
        private DevComponents.DotNetBar.LabelX param6Label;
        private DevComponents.DotNetBar.LabelX param7Label;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private DevComponents.DotNetBar.LabelX labelX5;
        private DevComponents.DotNetBar.LabelX param8Label;
        private DevComponents.DotNetBar.LabelX param9Label;
        private DevComponents.DotNetBar.LabelX param10Label;
        private DevComponents.DotNetBar.LabelX param11Label;
        private DevComponents.DotNetBar.Controls.TextBoxX param2TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param3TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param4TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param5TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param6TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param7TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param8TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param9TextBox;
        private DevComponents.DotNetBar.LabelX labelX6;
        private DevComponents.DotNetBar.LabelX labelX7;
        private DevComponents.DotNetBar.Controls.TextBoxX param10TextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX param11TextBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private DevComponents.DotNetBar.Controls.TextBoxX param1TextBox;
        private DevComponents.DotNetBar.PanelEx panelEx2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private DevComponents.DotNetBar.LabelX labelX8;
        private DevComponents.DotNetBar.LabelX labelX9;
        private DevComponents.DotNetBar.LabelX labelX10;
        private DevComponents.DotNetBar.LabelX labelX11;
        private DevComponents.DotNetBar.LabelX labelX15;
        private DevComponents.DotNetBar.LabelX labelX12;
        private DevComponents.DotNetBar.LabelX labelX13;
        private DevComponents.DotNetBar.LabelX labelX14;
        private DevComponents.DotNetBar.Controls.TextBoxX dyTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX dzTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX rxTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX ryTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX rzTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX sfTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX dxTextBox;
        private DevComponents.DotNetBar.LabelX labelX16;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private DevComponents.DotNetBar.LabelX labelX19;
        private DevComponents.DotNetBar.LabelX labelX20;
        private DevComponents.DotNetBar.Controls.TextBoxX aTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX ifTextBox;
        private DevComponents.DotNetBar.LabelX labelX22;
        private DevComponents.DotNetBar.Controls.ComboBoxEx datumComboBox;
        private DevComponents.DotNetBar.LabelX labelX21;
        private DevComponents.DotNetBar.LabelX labelX17;
        private DevComponents.DotNetBar.LabelX labelX18;
        private DevComponents.DotNetBar.LabelX labelX23;
        private DevComponents.DotNetBar.LabelX labelX24;
        private DevComponents.DotNetBar.LabelX labelX25;
        private DevComponents.DotNetBar.Controls.GroupPanel ellipsoidPanel;
        private DevComponents.DotNetBar.Controls.TextBoxX datumTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX projectionTextBox;
        private DevComponents.DotNetBar.Controls.TextBoxX unitTextBox;
        private DevComponents.DotNetBar.LabelX unitTextBoxLabel;
        private DevComponents.DotNetBar.PanelEx panelEx3;
    }
}
