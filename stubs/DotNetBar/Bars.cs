// Stand-in for the DotNetBar control suite: the ribbon with its tabs, panels and ribbon bars, and
// the bar used as status bar or docked toolbar. Each shows its items in a ToolStrip and lays them
// out itself.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar.Rendering;

namespace DevComponents.DotNetBar
{
    /// <summary>A status bar (BarType StatusBar) or a toolbar showing its items in one row.</summary>
    public class Bar : Control, ISupportInitialize, IItemHost
    {
        private ToolStrip strip;
        private eBarType barType;
        private eGrabHandleStyle grabHandleStyle;

        public Bar()
        {
            Items = new BaseItemCollection(this);
            ((IItemHost)this).ItemsChanged();
        }

        public BaseItemCollection Items { get; }

        public eBarType BarType
        {
            get { return barType; }
            set { barType = value; ((IItemHost)this).ItemsChanged(); }
        }

        /// <summary>ResizeHandle shows the sizing grip of a status bar.</summary>
        public eGrabHandleStyle GrabHandleStyle
        {
            get { return grabHandleStyle; }
            set { grabHandleStyle = value; ((IItemHost)this).ItemsChanged(); }
        }

        public eDockSide DockSide { get; set; }
        public int ItemSpacing { get; set; }
        public bool Stretch { get; set; }
        public eDotNetBarStyle Style { get; set; }

        protected override Size DefaultSize
        {
            get { return new Size(200, 25); }
        }

        /// <summary>Lays the items out again, e.g. after one was shown or hidden.</summary>
        public override void Refresh()
        {
            strip.PerformLayout();
            base.Refresh();
        }

        void IItemHost.ItemsChanged()
        {
            bool statusBar = barType == eBarType.StatusBar;
            if (strip != null && strip is StatusStrip != statusBar)
            {
                BaseItem.ReleaseViews(strip.Items);
                Controls.Remove(strip);
                strip.Dispose();
                strip = null;
            }
            if (strip == null)
            {
                strip = statusBar ? new StatusStrip() : new ToolStrip();
                strip.Dock = DockStyle.Fill;
                strip.GripStyle = ToolStripGripStyle.Hidden;
                Controls.Add(strip);
            }
            if (statusBar)
            {
                ((StatusStrip)strip).SizingGrip = grabHandleStyle == eGrabHandleStyle.ResizeHandle;
            }
            BaseItem.ReleaseViews(strip.Items);
            foreach (BaseItem item in Items)
            {
                item.AddViews(strip.Items, false);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A group of large buttons on a ribbon panel, with its Text as caption below.</summary>
    public class RibbonBar : Control, IItemHost
    {
        private const int CaptionHeight = 16;
        private readonly ToolStrip strip = new ToolStrip();

        public RibbonBar()
        {
            Items = new BaseItemCollection(this);
            SetStyle(ControlStyles.ResizeRedraw, true);
            strip.AutoSize = false;
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.CanOverflow = false;
            Controls.Add(strip);
        }

        public BaseItemCollection Items { get; }

        /// <summary>True lets items that find no room go to an overflow menu.</summary>
        public bool AutoOverflowEnabled
        {
            get { return strip.CanOverflow; }
            set { strip.CanOverflow = value; }
        }

        public string LicenseKey { get; set; }
        public eDotNetBarStyle Style { get; set; }

        /// <summary>Wide enough for the items and the caption.</summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = 0;
            foreach (ToolStripItem view in strip.Items)
            {
                if (view.Available)
                {
                    width += view.GetPreferredSize(Size.Empty).Width + view.Margin.Horizontal;
                }
            }
            width = Math.Max(width + strip.Padding.Horizontal, TextRenderer.MeasureText(Text, Font).Width + 8);
            return new Size(width + 4, Height);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            strip.SetBounds(2, 2, Math.Max(0, Width - 4), Math.Max(0, Height - CaptionHeight - 4));
        }

        void IItemHost.ItemsChanged()
        {
            BaseItem.ReleaseViews(strip.Items);
            foreach (BaseItem item in Items)
            {
                item.AddViews(strip.Items, false);
            }
            if (Parent != null)
            {
                Parent.PerformLayout();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
            if (Parent != null)
            {
                Parent.PerformLayout();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle caption = new Rectangle(0, Height - CaptionHeight - 1, Width, CaptionHeight);
            TextRenderer.DrawText(e.Graphics, Text, Font, caption, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    /// <summary>The panel of a ribbon tab; it sets its ribbon bars side by side.</summary>
    public class RibbonPanel : Panel
    {
        public eDotNetBarStyle ColorSchemeStyle { get; set; }

        /// <summary>The bars go from left to right in the order a left docking would give them:
        /// the last one added comes first.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int x = 3;
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                RibbonBar bar = Controls[i] as RibbonBar;
                if (bar != null)
                {
                    int width = bar.GetPreferredSize(Size.Empty).Width;
                    bar.SetBounds(x, 3, width, Math.Max(0, ClientSize.Height - 6));
                    x += width + 3;
                }
            }
        }
    }

    /// <summary>The ribbon: a top row with the start button, the quick access toolbar, the tabs
    /// and the other items, and below it the panel of the checked tab.</summary>
    public class RibbonControl : Control, IItemHost
    {
        private readonly ToolStrip tabStrip = new ToolStrip();
        private readonly List<BaseItem> qatItems = new List<BaseItem>();
        private eOffice2007ColorScheme colorTable;

        public RibbonControl()
        {
            Items = new BaseItemCollection(this);
            QuickToolbarItems = new BaseItemCollection(this);
            tabStrip.Dock = DockStyle.None;
            tabStrip.AutoSize = false;
            tabStrip.GripStyle = ToolStripGripStyle.Hidden;
            Controls.Add(tabStrip);
            Office2007ColorTable = eOffice2007ColorScheme.Blue;
        }

        public BaseItemCollection Items { get; }
        public BaseItemCollection QuickToolbarItems { get; }
        /// <summary>Commands the quick access toolbar's customize menu offers.</summary>
        public List<BaseItem> QatFrequentCommands { get; } = new List<BaseItem>();
        public RibbonSystemText SystemText { get; } = new RibbonSystemText();
        public bool CaptionVisible { get; set; }
        public bool EnableQatPlacement { get; set; }
        public Font KeyTipsFont { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public int TabGroupHeight { get; set; }

        internal List<BaseItem> QatItems
        {
            get { return qatItems; }
        }

        /// <summary>The colour scheme; it tints the ribbon.</summary>
        public eOffice2007ColorScheme Office2007ColorTable
        {
            get { return colorTable; }
            set
            {
                colorTable = value;
                switch (value)
                {
                    case eOffice2007ColorScheme.Black:
                        BackColor = Color.FromArgb(150, 150, 150);
                        break;
                    case eOffice2007ColorScheme.Silver:
                        BackColor = Color.FromArgb(208, 212, 221);
                        break;
                    default:
                        BackColor = Color.FromArgb(191, 219, 255);
                        break;
                }
                tabStrip.BackColor = BackColor;
            }
        }

        /// <summary>The names of the commands the user put on the quick access toolbar, parted by
        /// commas; never null. Names that are no frequent command are passed over.</summary>
        public string QatLayout
        {
            get { return string.Join(",", qatItems.ConvertAll(item => item.Name).ToArray()); }
            set
            {
                qatItems.Clear();
                foreach (string name in (value ?? "").Split(','))
                {
                    BaseItem item = QatFrequentCommands.Find(command => command.Name == name);
                    if (item != null && !qatItems.Contains(item))
                    {
                        qatItems.Add(item);
                    }
                }
                ((IItemHost)this).ItemsChanged();
            }
        }

        protected override Size DefaultSize
        {
            get { return new Size(400, 130); }
        }

        internal void ToggleQatItem(BaseItem item)
        {
            if (!qatItems.Remove(item))
            {
                qatItems.Add(item);
            }
            ((IItemHost)this).ItemsChanged();
        }

        void IItemHost.ItemsChanged()
        {
            BaseItem.ReleaseViews(tabStrip.Items);
            bool qatShown = false;
            foreach (BaseItem item in QuickToolbarItems)
            {
                // The user's commands go before the customize item.
                if (item is QatCustomizeItem && !qatShown)
                {
                    AddQatViews();
                    qatShown = true;
                }
                item.AddViews(tabStrip.Items, false);
            }
            if (!qatShown)
            {
                AddQatViews();
            }
            if (tabStrip.Items.Count > 0)
            {
                tabStrip.Items.Add(new ToolStripSeparator());
            }
            foreach (BaseItem item in Items)
            {
                item.AddViews(tabStrip.Items, false);
            }
            ShowCheckedPanel();
        }

        private void AddQatViews()
        {
            foreach (BaseItem item in qatItems)
            {
                item.AddViews(tabStrip.Items, false);
            }
        }

        /// <summary>Shows the panel of the checked tab and hides the others; with no tab checked
        /// the first is checked.</summary>
        internal void ShowCheckedPanel()
        {
            RibbonTabItem first = null;
            RibbonTabItem selected = null;
            foreach (BaseItem item in Items)
            {
                RibbonTabItem tab = item as RibbonTabItem;
                if (tab != null)
                {
                    first = first ?? tab;
                    if (tab.Checked)
                    {
                        selected = tab;
                    }
                }
            }
            if (selected == null && first != null)
            {
                first.Checked = true;
                return;
            }
            foreach (BaseItem item in Items)
            {
                RibbonTabItem tab = item as RibbonTabItem;
                if (tab != null && tab.Panel != null)
                {
                    tab.Panel.Visible = tab == selected;
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int height = Math.Max(26, tabStrip.GetPreferredSize(Size.Empty).Height);
            tabStrip.SetBounds(0, 0, ClientSize.Width, height);
            foreach (Control control in Controls)
            {
                if (control != tabStrip)
                {
                    control.SetBounds(0, height, ClientSize.Width, Math.Max(0, ClientSize.Height - height));
                }
            }
        }
    }
}
