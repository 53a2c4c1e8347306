// Stand-in for the DotNetBar control suite: the form bases and the message box.
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>Base of the program's dialogs; behaves as Form.</summary>
    public class Office2007Form : Form
    {
    }

    /// <summary>Base of the main window that holds the ribbon; behaves as Form.</summary>
    public class Office2007RibbonForm : Form
    {
    }

    /// <summary>Forwards to MessageBox with the same arguments.</summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }
}
