/*
 * Shows a status text and a progress bar, which is either a percentage bar or a marquee when
 * progress is unknown. While the window is loaded its owner is disabled, and on close the owner's
 * earlier enabled state is restored.
 */
using System;
using System.Windows.Forms;
using DevComponents.DotNetBar.Metro;
using DevComponents.DotNetBar;

namespace MMO
{
	public class RunningForm : Office2007Form
	{
		/// <summary>
		/// Remembered at load, so closing does not enable an owner that was already disabled
		/// beforehand.
		/// </summary>
		bool ownerWasEnabled = false;

		private System.ComponentModel.IContainer components = null;
		private LabelX statusLabel;
		private DevComponents.DotNetBar.Controls.ProgressBarX progressBar;
		protected PanelEx panelEx1;

		public RunningForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void SetProgress(int progressPecentage)
		{
			ProgressPercentage = progressPecentage;
		}

		#region StatusText property

		public string StatusText
		{
			set { statusLabel.Text = value; }
		}
		#endregion

		#region ProgressPercentage property

		/// <summary>
		/// Negative values switch the bar to marquee mode, in which the getter reports -1. Zero or
		/// more show a standard bar at that value.
		/// </summary>
		public int ProgressPercentage
		{
			get
			{
				if (progressBar.ProgressType == eProgressItemType.Standard)
					return progressBar.Value;
				else
					return -1;
			}

			set
			{
				if (value >= 0)
				{
					progressBar.ProgressType = eProgressItemType.Standard;
					progressBar.Value = value;
				}
				else
					progressBar.ProgressType = eProgressItemType.Marquee;
			}
		}
		#endregion

		/// <summary>
		/// DoEvents processes pending messages so the owner's change of state takes effect at once.
		/// </summary>
		private void RunningForm_Load(object sender, EventArgs e)
		{
			if (Owner != null)
			{
				ownerWasEnabled = Owner.Enabled;
				Owner.Enabled = false;
				Application.DoEvents();
			}
		}

		private void RunningForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (Owner != null)
			{
				Owner.Enabled = ownerWasEnabled;
				Application.DoEvents();
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunningForm));
			this.statusLabel = new DevComponents.DotNetBar.LabelX();
			this.progressBar = new DevComponents.DotNetBar.Controls.ProgressBarX();
			this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
			this.panelEx1.SuspendLayout();
			this.SuspendLayout();
			//
			// statusLabel
			//
			resources.ApplyResources(this.statusLabel, "statusLabel");
			this.statusLabel.Name = "statusLabel";
			//
			// progressBar
			//
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.TabStop = false;
			//
			// panelEx1
			//
			this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
			this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			this.panelEx1.Controls.Add(this.progressBar);
			this.panelEx1.Controls.Add(this.statusLabel);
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
			// RunningForm
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.panelEx1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RunningForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.RunningForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RunningForm_FormClosed);
			this.panelEx1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
