// Stand-in for the DotNetBar control suite: a tab control whose tabs are items with attached
// panels.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A row of tabs at the top or bottom; the panel of the selected tab fills the rest.</summary>
    public class TabControl : Control, ISupportInitialize
    {
        private readonly ToolStrip strip = new ToolStrip();
        private int selectedTabIndex;
        private Font selectedTabFont;
        private eTabStripAlignment tabAlignment;

        public TabControl()
        {
            Tabs = new TabItemCollection(this);
            strip.Dock = DockStyle.None;
            strip.AutoSize = false;
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.CanOverflow = false;
            Controls.Add(strip);
        }

        public TabItemCollection Tabs { get; }
        /// <summary>
        /// CanReorderTabs, Style and TabLayoutType are only stored here and the strip never reads
        /// them, unlike DotNetBar, where they let the user drag tabs and change the tabs' look and
        /// layout.
        /// </summary>
        public bool CanReorderTabs { get; set; }
        public eTabStripStyle Style { get; set; }
        public eTabLayoutType TabLayoutType { get; set; }

        public Font SelectedTabFont
        {
            get { return selectedTabFont; }
            set { selectedTabFont = value; UpdateTabs(); }
        }

        public eTabStripAlignment TabAlignment
        {
            get { return tabAlignment; }
            set { tabAlignment = value; PerformLayout(); }
        }

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set { selectedTabIndex = value; UpdateTabs(); }
        }

        /// <summary>The panel of the selected tab; setting it selects the tab that holds it.</summary>
        public TabControlPanel SelectedPanel
        {
            get { return selectedTabIndex >= 0 && selectedTabIndex < Tabs.Count ? Tabs[selectedTabIndex].AttachedControl as TabControlPanel : null; }
            set
            {
                for (int i = 0; i < Tabs.Count; i++)
                {
                    if (Tabs[i].AttachedControl == value)
                    {
                        SelectedTabIndex = i;
                    }
                }
            }
        }

        protected override Size DefaultSize
        {
            get { return new Size(200, 100); }
        }

        /// <summary>One button per tab, the selected one checked; only the selected tab's panel shows.</summary>
        internal void UpdateTabs()
        {
            if (strip.Items.Count != Tabs.Count)
            {
                strip.Items.Clear();
                for (int i = 0; i < Tabs.Count; i++)
                {
                    int index = i;
                    strip.Items.Add(new ToolStripButton(null, null, (sender, e) => SelectedTabIndex = index));
                }
            }
            for (int i = 0; i < Tabs.Count; i++)
            {
                ToolStripButton button = (ToolStripButton)strip.Items[i];
                button.Text = Tabs[i].Text;
                button.Checked = i == selectedTabIndex;
                button.Font = i == selectedTabIndex && selectedTabFont != null ? selectedTabFont : Font;
                if (Tabs[i].AttachedControl != null)
                {
                    Tabs[i].AttachedControl.Visible = i == selectedTabIndex;
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int height = Math.Max(25, strip.GetPreferredSize(Size.Empty).Height);
            int top = tabAlignment == eTabStripAlignment.Bottom ? 0 : height;
            strip.SetBounds(0, tabAlignment == eTabStripAlignment.Bottom ? ClientSize.Height - height : 0, ClientSize.Width, height);
            foreach (Control control in Controls)
            {
                if (control != strip)
                {
                    control.SetBounds(0, top, ClientSize.Width, Math.Max(0, ClientSize.Height - height));
                }
            }
        }

        /// <summary>A layout asked for while the form was being built is done when the control is shown.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            PerformLayout();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            UpdateTabs();
        }
    }

    public class TabItemCollection : Collection<TabItem>
    {
        private readonly TabControl owner;

        internal TabItemCollection(TabControl owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only insertion reaches the control. Removing or replacing a tab leaves the strip's
        /// buttons as they were, and a replacing tab gets no Owner. This is unlike DotNetBar, where
        /// a removed tab's button goes away.
        /// </summary>
        protected override void InsertItem(int index, TabItem item)
        {
            base.InsertItem(index, item);
            item.Owner = owner;
            owner.UpdateTabs();
        }
    }

    /// <summary>A tab; its Text is the caption of its button.</summary>
    public class TabItem : Component
    {
        private string text = "";
        private Control attachedControl;

        public TabItem(IContainer container)
        {
            container.Add(this);
        }

        internal TabControl Owner { get; set; }
        public string Name { get; set; }

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; Update(); }
        }

        public Control AttachedControl
        {
            get { return attachedControl; }
            set { attachedControl = value; Update(); }
        }

        private void Update()
        {
            if (Owner != null)
            {
                Owner.UpdateTabs();
            }
        }
    }

    public class TabControlPanel : Panel
    {
        public PanelStyle Style { get; } = new PanelStyle();
        public TabItem TabItem { get; set; }
    }
}
