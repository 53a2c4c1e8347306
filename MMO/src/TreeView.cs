using System;
using System.Windows.Forms;

namespace MMO
{
    /// <summary>
    /// A TreeView that ignores the default behavior of a mouse double-click.
    /// </summary>
    public class TreeView : System.Windows.Forms.TreeView
    {
        // WM_LBUTTONDBLCLK = 515 or 0x203
        protected override void WndProc(ref Message m)
        {
            // 515 is WM_LBUTTONDBLCLK; the message is swallowed, so a double-click never reaches
            // the base control and does not expand or collapse nodes.
            if (m.Msg == 515)   // by-pass default behavior
            {
                m.Result = IntPtr.Zero;
            }
            else                // use default behavior
            {
                base.WndProc(ref m);
            }
        }
    }
}
