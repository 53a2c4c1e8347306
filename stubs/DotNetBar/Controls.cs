// Stand-in for the DotNetBar control suite: single controls on their Windows Forms bases.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>A button; with AutoCheckOnClick a click toggles Checked before Click is raised.</summary>
    public class ButtonX : Button
    {
        private bool isChecked;

        /// <summary>
        /// ColorTable is only stored in this stub, and the button is drawn as a plain Windows Forms
        /// button whatever it holds; DotNetBar's ButtonX paints itself in the chosen colour table.
        /// </summary>
        public eButtonColor ColorTable { get; set; }
        public bool AutoCheckOnClick { get; set; }

        /// <summary>A checked button is drawn pressed.</summary>
        public bool Checked
        {
            get { return isChecked; }
            set { isChecked = value; Invalidate(); }
        }

        protected override void OnClick(EventArgs e)
        {
            if (AutoCheckOnClick)
            {
                Checked = !Checked;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (isChecked)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(70, SystemColors.Highlight)))
                {
                    pevent.Graphics.FillRectangle(brush, ClientRectangle);
                }
                ControlPaint.DrawBorder(pevent.Graphics, ClientRectangle, SystemColors.Highlight, ButtonBorderStyle.Solid);
            }
        }
    }

    public class LabelX : Label
    {
    }

    public class PanelEx : Panel
    {
        /// <summary>
        /// CanvasColor, ColorSchemeStyle and Style are kept but never used for drawing here,
        /// whereas DotNetBar's PanelEx paints its background and border from them.
        /// </summary>
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public PanelStyle Style { get; } = new PanelStyle();
    }

    /// <summary>A splitter whose click on the grip in its middle hides or shows its
    /// ExpandableControl; elsewhere it is dragged as a Splitter.</summary>
    public class ExpandableSplitter : Splitter
    {
        private const int GripLength = 40;
        private bool expanded = true;

        public Control ExpandableControl { get; set; }
        public eSplitterStyle Style { get; set; }
        /// <summary>
        /// These colour and scheme-part properties are stored and ignored; this stub draws only
        /// grey grip dots on the default splitter, while DotNetBar's ExpandableSplitter paints its
        /// background, grip and expand button with them.
        /// </summary>
        public Color BackColor2 { get; set; }
        public Color ExpandFillColor { get; set; }
        public Color ExpandLineColor { get; set; }
        public Color GripDarkColor { get; set; }
        public Color GripLightColor { get; set; }
        public Color HotBackColor { get; set; }
        public Color HotBackColor2 { get; set; }
        public Color HotExpandFillColor { get; set; }
        public Color HotExpandLineColor { get; set; }
        public Color HotGripDarkColor { get; set; }
        public Color HotGripLightColor { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eColorSchemePart ExpandFillColorSchemePart { get; set; }
        public eColorSchemePart ExpandLineColorSchemePart { get; set; }
        public eColorSchemePart GripDarkColorSchemePart { get; set; }
        public eColorSchemePart GripLightColorSchemePart { get; set; }
        public eColorSchemePart HotBackColorSchemePart { get; set; }
        public eColorSchemePart HotBackColor2SchemePart { get; set; }
        public eColorSchemePart HotExpandFillColorSchemePart { get; set; }
        public eColorSchemePart HotExpandLineColorSchemePart { get; set; }
        public eColorSchemePart HotGripDarkColorSchemePart { get; set; }
        public eColorSchemePart HotGripLightColorSchemePart { get; set; }

        private bool Horizontal
        {
            get { return Dock == DockStyle.Top || Dock == DockStyle.Bottom; }
        }

        private Rectangle Grip
        {
            get
            {
                return Horizontal
                    ? new Rectangle((Width - GripLength) / 2, 0, GripLength, Height)
                    : new Rectangle(0, (Height - GripLength) / 2, Width, GripLength);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A collapsed splitter has nothing to size; a click on the grip only toggles.
            if (expanded && !Grip.Contains(e.Location))
            {
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && Grip.Contains(e.Location))
            {
                expanded = !expanded;
                if (ExpandableControl != null)
                {
                    ExpandableControl.Visible = expanded;
                }
                Invalidate();
            }
            else
            {
                base.OnMouseUp(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Cursor = Grip.Contains(e.Location) ? Cursors.Hand : (Horizontal ? Cursors.HSplit : Cursors.VSplit);
            base.OnMouseMove(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle grip = Grip;
            for (int i = 4; i < GripLength - 2; i += 4)
            {
                Rectangle dot = Horizontal
                    ? new Rectangle(grip.Left + i, grip.Top + grip.Height / 2 - 1, 2, 2)
                    : new Rectangle(grip.Left + grip.Width / 2 - 1, grip.Top + i, 2, 2);
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, dot);
            }
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class TextBoxX : TextBox
    {
        /// <summary>
        /// Border is never applied in this stub, while DotNetBar's TextBoxX draws its border from
        /// it.
        /// </summary>
        public BoxStyle Border { get; } = new BoxStyle();
    }

    /// <summary>A combo box; set owner-draw it draws the text of its items itself, then raises
    /// DrawItem.</summary>
    public class ComboBoxEx : ComboBox
    {
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor;
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds, color,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    /// <summary>A list view. Once a DrawSubItem handler is added it draws the cells of the details
    /// view itself and then raises DrawSubItem, so the handler paints over a drawn cell.</summary>
    public class ListViewEx : ListView
    {
        public BoxStyle Border { get; } = new BoxStyle();

        public new event DrawListViewSubItemEventHandler DrawSubItem
        {
            add { base.DrawSubItem += value; OwnerDraw = true; }
            remove { base.DrawSubItem -= value; }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            bool selected = e.Item.Selected && (FullRowSelect || e.ColumnIndex == 0);
            Rectangle bounds = e.Bounds;
            using (Brush brush = new SolidBrush(selected ? SystemColors.Highlight : e.Item.BackColor))
            {
                e.Graphics.FillRectangle(brush, bounds);
            }
            if (e.ColumnIndex == 0)
            {
                ImageList images = SmallImageList;
                int index = images == null ? -1 : (e.Item.ImageIndex >= 0 ? e.Item.ImageIndex : images.Images.IndexOfKey(e.Item.ImageKey));
                if (index >= 0 && index < images.Images.Count)
                {
                    images.Draw(e.Graphics, bounds.Left + 2, bounds.Top + (bounds.Height - images.ImageSize.Height) / 2, index);
                    bounds = new Rectangle(bounds.Left + images.ImageSize.Width + 4, bounds.Top, Math.Max(0, bounds.Width - images.ImageSize.Width - 4), bounds.Height);
                }
            }
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, e.SubItem.Font, bounds, selected ? SystemColors.HighlightText : e.SubItem.ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            e.DrawDefault = false;
            base.OnDrawSubItem(e);
        }
    }

    /// <summary>A progress bar; Marquee runs without value, Standard (also named Normal) shows
    /// Value.</summary>
    public class ProgressBarX : ProgressBar
    {
        private eProgressItemType progressType;

        public eProgressItemType ProgressType
        {
            get { return progressType; }
            set
            {
                progressType = value;
                Style = value == eProgressItemType.Marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            }
        }
    }

    /// <summary>A group box showing its Text as caption.</summary>
    public class GroupPanel : GroupBox
    {
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        /// <summary>
        /// CanvasColor, ColorSchemeStyle and Style are ignored here and the group is drawn as a
        /// plain GroupBox, whereas DotNetBar's GroupPanel paints its background, border and caption
        /// from them.
        /// </summary>
        public BoxStyle Style { get; } = new BoxStyle();
    }

    /// <summary>A check box; in RadioButton style it is drawn as a radio button, a click checks
    /// it, and checking it unchecks the other radio-style boxes of its parent.</summary>
    public class CheckBoxX : CheckBox
    {
        private eCheckBoxStyle checkBoxStyle;

        public eCheckBoxStyle CheckBoxStyle
        {
            get { return checkBoxStyle; }
            set
            {
                checkBoxStyle = value;
                AutoCheck = value != eCheckBoxStyle.RadioButton;
                Invalidate();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (checkBoxStyle == eCheckBoxStyle.RadioButton)
            {
                Checked = true;
            }
            base.OnClick(e);
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (checkBoxStyle == eCheckBoxStyle.RadioButton && Checked && Parent != null)
            {
                foreach (Control control in Parent.Controls)
                {
                    CheckBoxX other = control as CheckBoxX;
                    if (other != null && other != this && other.checkBoxStyle == eCheckBoxStyle.RadioButton)
                    {
                        other.Checked = false;
                    }
                }
            }
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (checkBoxStyle != eCheckBoxStyle.RadioButton)
            {
                base.OnPaint(pevent);
                return;
            }
            int size = 13;
            Rectangle glyph = new Rectangle(1, (Height - size) / 2, size, size);
            ButtonState state = (Checked ? ButtonState.Checked : ButtonState.Normal) | (Enabled ? 0 : ButtonState.Inactive);
            ControlPaint.DrawRadioButton(pevent.Graphics, glyph, state);
            Rectangle text = new Rectangle(size + 4, 0, Math.Max(0, Width - size - 4), Height);
            TextRenderer.DrawText(pevent.Graphics, Text, Font, text, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            if (Focused && ShowFocusCues)
            {
                ControlPaint.DrawFocusRectangle(pevent.Graphics, text);
            }
        }
    }
}
