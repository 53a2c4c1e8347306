// Stand-in for the DotNetBar control suite: the items shown by the ribbon, ribbon bars, bars and
// drop-down menus. An item is a component; each place that shows it gets a ToolStripItem view of
// its own, and a change of the item's state is copied to all of its views.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A control that shows items and builds their views again when they change.</summary>
    internal interface IItemHost
    {
        void ItemsChanged();
    }

    /// <summary>The items of a control or the sub-items of an item.</summary>
    public class BaseItemCollection : Collection<BaseItem>
    {
        internal BaseItemCollection(object owner)
        {
            Owner = owner;
        }

        internal object Owner { get; }

        public void AddRange(BaseItem[] items)
        {
            foreach (BaseItem item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, BaseItem item)
        {
            base.InsertItem(index, item);
            item.Collection = this;
            OnChanged();
        }

        protected override void SetItem(int index, BaseItem item)
        {
            base.SetItem(index, item);
            item.Collection = this;
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Collection = null;
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            foreach (BaseItem item in this)
            {
                item.Collection = null;
            }
            base.ClearItems();
            OnChanged();
        }

        /// <summary>Tells the control at the top that it has to build its views again.</summary>
        internal void OnChanged()
        {
            BaseItem item = Owner as BaseItem;
            if (item != null)
            {
                if (item.Collection != null)
                {
                    item.Collection.OnChanged();
                }
            }
            else if (Owner is IItemHost)
            {
                ((IItemHost)Owner).ItemsChanged();
            }
        }
    }

    public abstract class BaseItem : Component
    {
        private readonly List<ToolStripItem> views = new List<ToolStripItem>();
        private string text = "";
        private string tooltip = "";
        private bool visible = true;
        private bool enabled = true;

        protected BaseItem()
        {
            SubItems = new BaseItemCollection(this);
        }

        public string Name { get; set; }

        public BaseItemCollection SubItems { get; }

        /// <summary>The collection that holds the item.</summary>
        internal BaseItemCollection Collection { get; set; }

        public string Text
        {
            get { return text; }
            set { Set(ref text, value ?? ""); }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { Set(ref tooltip, value ?? ""); }
        }

        public bool Visible
        {
            get { return visible; }
            set { Set(ref visible, value); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { Set(ref enabled, value); }
        }

        /// <summary>Adds the item's view to a strip (menu false) or a drop-down menu.</summary>
        internal virtual void AddViews(ToolStripItemCollection target, bool menu)
        {
            ToolStripItem view = CreateView(menu);
            view.Tag = this;
            views.Add(view);
            target.Add(view);
            UpdateView(view);
        }

        protected abstract ToolStripItem CreateView(bool menu);

        protected virtual void UpdateView(ToolStripItem view)
        {
            view.Text = text;
            view.ToolTipText = tooltip;
            view.Available = visible;
            view.Enabled = enabled;
            // Mono leaves a hidden host's control on show.
            if (view is ToolStripControlHost)
            {
                ((ToolStripControlHost)view).Control.Visible = visible;
            }
        }

        protected void Set<T>(ref T field, T value)
        {
            field = value;
            UpdateViews();
        }

        protected void UpdateViews()
        {
            foreach (ToolStripItem view in views)
            {
                UpdateView(view);
            }
        }

        /// <summary>Removes views from a strip or menu and forgets them.</summary>
        internal static void ReleaseViews(ToolStripItemCollection items)
        {
            foreach (ToolStripItem view in items)
            {
                BaseItem item = view.Tag as BaseItem;
                if (item != null)
                {
                    item.views.Remove(view);
                }
                ToolStripDropDownItem dropDown = view as ToolStripDropDownItem;
                if (dropDown != null)
                {
                    ReleaseViews(dropDown.DropDownItems);
                }
            }
            items.Clear();
        }
    }

    public class ButtonItem : BaseItem
    {
        private Image image;
        private bool isChecked;
        private eButtonStyle buttonStyle;
        private eImagePosition imagePosition;
        private eItemAlignment itemAlignment;
        private bool showSubItems = true;
        private bool autoExpandOnClick;

        public event EventHandler Click;
        /// <summary>Raised when the item's drop-down opens and when it closes.</summary>
        public event EventHandler ExpandChange;

        public Image Image
        {
            get { return image; }
            set { Set(ref image, value); }
        }

        /// <summary>Checking an item of an option group unchecks the others of its group.</summary>
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                if (value && Collection != null)
                {
                    foreach (BaseItem item in Collection)
                    {
                        ButtonItem other = item as ButtonItem;
                        if (other != null && other != this && InGroupWith(other))
                        {
                            other.Checked = false;
                        }
                    }
                }
                UpdateViews();
                OnCheckedChanged();
            }
        }

        /// <summary>Items of one collection with the same option group form a radio group.</summary>
        public string OptionGroup { get; set; } = "";

        public eButtonStyle ButtonStyle
        {
            get { return buttonStyle; }
            set { Set(ref buttonStyle, value); }
        }

        public eImagePosition ImagePosition
        {
            get { return imagePosition; }
            set { Set(ref imagePosition, value); }
        }

        /// <summary>Far puts the item at the right end of a strip.</summary>
        public eItemAlignment ItemAlignment
        {
            get { return itemAlignment; }
            set { Set(ref itemAlignment, value); }
        }

        /// <summary>False hides the drop-down arrow.</summary>
        public bool ShowSubItems
        {
            get { return showSubItems; }
            set { Set(ref showSubItems, value); }
        }

        /// <summary>A click opens the drop-down instead of clicking the button.</summary>
        public bool AutoExpandOnClick
        {
            get { return autoExpandOnClick; }
            set
            {
                autoExpandOnClick = value;
                if (Collection != null)
                {
                    Collection.OnChanged();
                }
            }
        }

        /// <summary>
        /// ColorTable, HotTrackingStyle, CanCustomize, Stretch, the image paddings and
        /// SubItemsExpandWidth are only stored here. No view reads them in this stub, unlike
        /// DotNetBar, where they change how the button is drawn and laid out.
        /// </summary>
        public eButtonColor ColorTable { get; set; }
        public eHotTrackingStyle HotTrackingStyle { get; set; }
        public bool CanCustomize { get; set; } = true;
        public bool Stretch { get; set; }
        public int ImagePaddingHorizontal { get; set; }
        public int ImagePaddingVertical { get; set; }
        public int SubItemsExpandWidth { get; set; }

        internal bool Expanded { get; private set; }

        protected virtual bool InGroupWith(ButtonItem other)
        {
            return OptionGroup != "" && other.OptionGroup == OptionGroup;
        }

        protected virtual void OnCheckedChanged()
        {
        }

        protected virtual void OnViewClick()
        {
            if (InGroupWith(this))
            {
                Checked = true;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        protected override ToolStripItem CreateView(bool menu)
        {
            ToolStripItem view;
            if (menu)
            {
                view = new ToolStripMenuItem();
            }
            else if (SubItems.Count == 0)
            {
                view = new ToolStripButton();
            }
            else if (AutoExpandOnClick)
            {
                view = new ToolStripDropDownButton();
            }
            else
            {
                view = new ToolStripSplitButton();
            }

            ToolStripDropDownItem dropDown = view as ToolStripDropDownItem;
            if (dropDown != null)
            {
                foreach (BaseItem item in SubItems)
                {
                    item.AddViews(dropDown.DropDownItems, true);
                }
                dropDown.DropDownOpening += (sender, e) => SetExpanded(true);
                dropDown.DropDownClosed += (sender, e) => SetExpanded(false);
            }
            if (view is ToolStripSplitButton)
            {
                ((ToolStripSplitButton)view).ButtonClick += (sender, e) => OnViewClick();
            }
            else if (!(view is ToolStripDropDownButton))
            {
                view.Click += (sender, e) => OnViewClick();
            }
            return view;
        }

        private void SetExpanded(bool expanded)
        {
            Expanded = expanded;
            if (ExpandChange != null)
            {
                ExpandChange(this, EventArgs.Empty);
            }
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            view.Image = image;
            // Large images only for the large buttons of ribbon bars.
            view.ImageScaling = imagePosition == eImagePosition.Top ? ToolStripItemImageScaling.None : ToolStripItemImageScaling.SizeToFit;
            view.Alignment = itemAlignment == eItemAlignment.Far ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
            // Menus show image and text; elsewhere an image alone unless text is asked for.
            if (image == null)
            {
                view.DisplayStyle = ToolStripItemDisplayStyle.Text;
            }
            else if (view is ToolStripMenuItem || ButtonStyle == eButtonStyle.ImageAndText || ImagePosition == eImagePosition.Top)
            {
                view.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            }
            else
            {
                view.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
            view.TextImageRelation = ImagePosition == eImagePosition.Top ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            if (view is ToolStripButton)
            {
                ((ToolStripButton)view).Checked = isChecked;
            }
            else if (view is ToolStripMenuItem)
            {
                ((ToolStripMenuItem)view).Checked = isChecked;
            }
            else if (view is ToolStripDropDownButton)
            {
                ((ToolStripDropDownButton)view).ShowDropDownArrow = showSubItems;
            }
        }
    }

    /// <summary>The button that opens the application menu.</summary>
    public class Office2007StartButton : ButtonItem
    {
        public Office2007StartButton()
        {
            AutoExpandOnClick = true;
        }
    }

    /// <summary>A ribbon tab; checking it shows its panel.</summary>
    public class RibbonTabItem : ButtonItem
    {
        private RibbonPanel panel;

        public RibbonPanel Panel
        {
            get { return panel; }
            set { panel = value; OnCheckedChanged(); }
        }

        protected override bool InGroupWith(ButtonItem other)
        {
            return other is RibbonTabItem;
        }

        protected override void OnCheckedChanged()
        {
            RibbonControl ribbon = Collection == null ? null : Collection.Owner as RibbonControl;
            if (ribbon != null)
            {
                ribbon.ShowCheckedPanel();
            }
        }
    }

    public class LabelItem : BaseItem
    {
        private Font font;
        private eBorderSide borderSide;
        private eBorderType borderType;
        private int paddingTop;
        private int paddingBottom;
        private bool stretch;

        public Font Font
        {
            get { return font; }
            set { Set(ref font, value); }
        }

        public eBorderSide BorderSide
        {
            get { return borderSide; }
            set { Set(ref borderSide, value); }
        }

        public eBorderType BorderType
        {
            get { return borderType; }
            set { Set(ref borderType, value); }
        }

        public int PaddingTop
        {
            get { return paddingTop; }
            set { Set(ref paddingTop, value); }
        }

        public int PaddingBottom
        {
            get { return paddingBottom; }
            set { Set(ref paddingBottom, value); }
        }

        /// <summary>In a status bar the label takes the width left by the other items.</summary>
        public bool Stretch
        {
            get { return stretch; }
            set { Set(ref stretch, value); }
        }

        /// <summary>
        /// CanCustomize is only stored here and nothing reads it, unlike DotNetBar, where it
        /// decides whether the user may customize the item.
        /// </summary>
        public bool CanCustomize { get; set; } = true;

        protected override ToolStripItem CreateView(bool menu)
        {
            return new ToolStripStatusLabel { TextAlign = ContentAlignment.MiddleLeft };
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            ToolStripStatusLabel label = (ToolStripStatusLabel)view;
            label.Spring = stretch;
            // eBorderSide has the values of ToolStripStatusLabelBorderSides.
            label.BorderSides = (ToolStripStatusLabelBorderSides)borderSide;
            label.BorderStyle = borderType == eBorderType.Etched ? Border3DStyle.Etched : Border3DStyle.Flat;
            label.Padding = new Padding(0, paddingTop, 0, paddingBottom);
            if (font != null)
            {
                label.Font = font;
            }
        }
    }

    /// <summary>Groups items; a menu shows the groups one below the other, parted by lines.</summary>
    public class ItemContainer : BaseItem
    {
        /// <summary>
        /// These layout values are only stored. AddViews puts the sub-items' views straight into
        /// the target and never reads them, unlike DotNetBar, which arranges the container's items
        /// by its orientation, alignment, spacing and minimum size.
        /// </summary>
        public BoxStyle BackgroundStyle { get; } = new BoxStyle();
        public eOrientation LayoutOrientation { get; set; }
        public eHorizontalItemsAlignment HorizontalItemAlignment { get; set; }
        public Size MinimumSize { get; set; }
        public int ItemSpacing { get; set; }

        internal override void AddViews(ToolStripItemCollection target, bool menu)
        {
            if (menu && target.Count > 0 && !(target[target.Count - 1] is ToolStripSeparator))
            {
                target.Add(new ToolStripSeparator());
            }
            foreach (BaseItem item in SubItems)
            {
                item.AddViews(target, menu);
            }
        }

        protected override ToolStripItem CreateView(bool menu)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A track bar in a bar.</summary>
    public class SliderItem : BaseItem
    {
        private readonly TrackBar trackBar = new TrackBar { AutoSize = false, Height = 22, TickStyle = TickStyle.None };
        private ToolStripControlHost host;
        private int width = 100;

        public event EventHandler ValueChanged;

        public SliderItem()
        {
            trackBar.ValueChanged += (sender, e) => { if (ValueChanged != null) ValueChanged(this, e); };
        }

        /// <summary>A value outside Minimum..Maximum is set to the nearer end.</summary>
        public int Value
        {
            get { return trackBar.Value; }
            set { trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, value)); }
        }

        public int Minimum
        {
            get { return trackBar.Minimum; }
            set { trackBar.Minimum = value; }
        }

        public int Maximum
        {
            get { return trackBar.Maximum; }
            set { trackBar.Maximum = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; UpdateViews(); }
        }

        /// <summary>
        /// LabelWidth and TrackMarker are only stored and the track bar never reads them, unlike
        /// DotNetBar's slider, where they change how the slider is drawn.
        /// </summary>
        public int LabelWidth { get; set; }
        public bool TrackMarker { get; set; }

        /// <summary>The one track bar can stand in one place only; a new view moves it.</summary>
        protected override ToolStripItem CreateView(bool menu)
        {
            if (host == null)
            {
                host = new ToolStripControlHost(trackBar) { AutoSize = false };
            }
            else if (host.Owner != null)
            {
                host.Owner.Items.Remove(host);
            }
            return host;
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            view.Size = new Size(width, trackBar.Height);
        }
    }

    public class ProgressBarItem : BaseItem
    {
        /// <summary>
        /// These three values are only stored, and the view is a plain ToolStripProgressBar that
        /// never reads them, unlike DotNetBar, where they change how the bar is drawn and when it
        /// shows in menus.
        /// </summary>
        public float ChunkGradientAngle { get; set; }
        public eMenuVisibility MenuVisibility { get; set; }
        public bool RecentlyUsed { get; set; }

        protected override ToolStripItem CreateView(bool menu)
        {
            return new ToolStripProgressBar();
        }
    }

    /// <summary>The drop-down at the end of the quick access toolbar: it lists the ribbon's
    /// frequent commands, and choosing one adds it to the toolbar or takes it away.</summary>
    public class QatCustomizeItem : BaseItem
    {
        protected override ToolStripItem CreateView(bool menu)
        {
            ToolStripDropDownButton view = new ToolStripDropDownButton();
            view.DropDownItems.Add(new ToolStripSeparator());
            view.DropDownOpening += (sender, e) => FillMenu(view);
            return view;
        }

        private void FillMenu(ToolStripDropDownButton view)
        {
            RibbonControl ribbon = Collection == null ? null : Collection.Owner as RibbonControl;
            view.DropDownItems.Clear();
            if (ribbon == null)
            {
                return;
            }
            view.DropDownItems.Add(new ToolStripLabel(ribbon.SystemText.QatCustomizeMenuLabel));
            foreach (BaseItem command in ribbon.QatFrequentCommands)
            {
                BaseItem item = command;
                ToolStripMenuItem entry = new ToolStripMenuItem(item.Text);
                entry.Checked = ribbon.QatItems.Contains(item);
                entry.Click += (sender, e) => ribbon.ToggleQatItem(item);
                view.DropDownItems.Add(entry);
            }
        }
    }
}
