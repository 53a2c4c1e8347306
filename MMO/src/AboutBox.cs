/*
 * Builds a fixed-size dialog in code, with a label and one OK button that closes it and also
 * answers Enter and Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace MMO
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutBox : Office2007Form
    {
        public AboutBox()
        {
            Text = Properties.Resources.About;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 110);

            LabelX label = new LabelX();
            // The name comes from Windows Forms' ProductName and the version from the assembly
            // that holds AboutBox; the \n puts the version on a second line of the label.
            label.Text = string.Format("{0}\n{1} {2}", System.Windows.Forms.Application.ProductName, Properties.Resources.Version, typeof(AboutBox).Assembly.GetName().Version);
            label.SetBounds(12, 12, 276, 50);

            ButtonX okButton = new ButtonX();
            okButton.Text = Properties.Resources.OK;
            okButton.SetBounds(213, 76, 75, 25);
            okButton.DialogResult = DialogResult.OK;

            Controls.Add(label);
            Controls.Add(okButton);
            AcceptButton = CancelButton = okButton;
        }
    }
}
