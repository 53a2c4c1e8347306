/*
 * Dialog for three quality-control limits. The caller may set qc before showing the form; Load
 * copies its values into the text boxes, and OK parses them back into a new QualityControl. The
 * boxes, labels and the fields MaxHRMS, MaxVRMS and MaxPDOP share one order, which both Load and
 * OK rely on. Cancel leaves qc untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace MMO
{
    /// <summary>
    /// Edits the quality control thresholds of the processed vectors; on OK, qc holds the new
    /// values.
    /// </summary>
    public class OptionsForm : Office2007Form
    {
        /// <summary>
        /// Public so the caller can pass the current limits in before ShowDialog and read the
        /// result after OK; OK replaces the object rather than editing it, so the object passed in
        /// is never changed.
        /// </summary>
        public QualityControl qc = new QualityControl();

        private TextBoxX[] textBoxes = new TextBoxX[3];

        public OptionsForm()
        {
            // The distance unit is appended to the two RMS labels only; PDOP has no unit.
            string unit = " (" + Map.GetShortDistUnitName() + ")";
            string[] labels = { Properties.Resources.MaxHRMS + unit, Properties.Resources.MaxVRMS + unit, Properties.Resources.MaxPDOP };

            Text = Properties.Resources.Options;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 150);

            GroupPanel group = new GroupPanel();
            group.Text = Properties.Resources.QualityControl;
            group.SetBounds(8, 8, 284, 100);
            for (int i = 0; i < textBoxes.Length; i++)
            {
                LabelX label = new LabelX();
                label.Text = labels[i];
                // Rows sit 25 pixels apart inside the group, at 20, 45 and 70.
                label.SetBounds(8, 20 + 25 * i, 160, 20);
                textBoxes[i] = new TextBoxX();
                textBoxes[i].SetBounds(176, 20 + 25 * i, 96, 20);
                group.Controls.Add(label);
                group.Controls.Add(textBoxes[i]);
            }

            ButtonX okButton = new ButtonX();
            okButton.Text = Properties.Resources.OK;
            okButton.SetBounds(136, 116, 75, 25);
            okButton.Click += new EventHandler(okButton_Click);
            ButtonX cancelButton = new ButtonX();
            cancelButton.Text = Properties.Resources.Cancel;
            cancelButton.SetBounds(217, 116, 75, 25);
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.Add(group);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Load += new EventHandler(OptionsForm_Load);
        }

        private void OptionsForm_Load(object sender, EventArgs e)
        {
            // ToString here and TryParse in OK both use the current culture, so the values read
            // back in the form the user sees.
            textBoxes[0].Text = qc.MaxHRMS.ToString();
            textBoxes[1].Text = qc.MaxVRMS.ToString();
            textBoxes[2].Text = qc.MaxPDOP.ToString();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            double[] values = new double[textBoxes.Length];
            for (int i = 0; i < textBoxes.Length; i++)
            {
                // Stops at the first box that is not a number or is negative and focuses it; zero
                // is accepted. No value reaches qc until all three pass, so a refused OK changes
                // nothing.
                if (!double.TryParse(textBoxes[i].Text, out values[i]) || values[i] < 0)
                {
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterNumber);
                    textBoxes[i].Select();
                    return;
                }
            }

            qc = new QualityControl();
            qc.MaxHRMS = values[0];
            qc.MaxVRMS = values[1];
            qc.MaxPDOP = values[2];
            DialogResult = DialogResult.OK;
        }
    }
}
