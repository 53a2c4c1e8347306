/*
 * Dialog that edits a layer's attribute collection in place. The property grid and the menu text
 * box write straight into the selected definition object. The list is rebuilt through PopulateList
 * whenever the collection is set or any definition raises the static Changed event, which the
 * constructor subscribes to and FormClosed drops. Definitions added here are remembered, so
 * closing without OK removes them again; edits to existing definitions are not undone.
 * AttributeCollection must be set before the form is used, because every handler reads it without
 * a null check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace MMO
{
    /// <summary>
    /// Edits the attribute definitions of a layer: the list of attributes, the name, type, width
    /// and precision of the selected one (read-only once stored), and the values of a menu
    /// attribute, one a line. Attributes not yet stored can be removed. The caller saves the
    /// collection on OK.
    /// </summary>
    public class LayerAttributesForm : Office2007Form
    {
        private VectorLayer.MapLayerAttributeCollection attributeCollection;
        private ListBox attributeListBox = new ListBox();
        private PropertyGrid propertyGrid = new PropertyGrid();
        private TextBoxX menuTextBox = new TextBoxX();
        private ButtonX removeButton = new ButtonX();
        /// <summary>
        /// Definitions created by the Add button, in order; they stay listed here even after
        /// Remove.
        /// </summary>
        private List<VectorLayer.MapLayerAttributeDefinition> added = new List<VectorLayer.MapLayerAttributeDefinition>();

        public LayerAttributesForm()
        {
            Text = Properties.Resources.LayerAttributes;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 330);

            attributeListBox.SetBounds(8, 8, 180, 250);
            attributeListBox.FormattingEnabled = true;
            attributeListBox.Format += new ListControlConvertEventHandler(attributeListBox_Format);
            attributeListBox.SelectedIndexChanged += new EventHandler(attributeListBox_SelectedIndexChanged);
            propertyGrid.SetBounds(196, 8, 316, 150);
            propertyGrid.ToolbarVisible = false;
            propertyGrid.HelpVisible = false;
            LabelX menuLabel = new LabelX();
            menuLabel.Text = Properties.Resources.MenuValues;
            menuLabel.SetBounds(196, 164, 316, 18);
            menuTextBox.Multiline = true;
            menuTextBox.AcceptsReturn = true;
            menuTextBox.ScrollBars = ScrollBars.Vertical;
            menuTextBox.SetBounds(196, 184, 316, 74);
            menuTextBox.TextChanged += new EventHandler(menuTextBox_TextChanged);

            ButtonX addButton = new ButtonX();
            addButton.Text = Properties.Resources.Add;
            addButton.SetBounds(8, 266, 87, 25);
            addButton.Click += new EventHandler(addButton_Click);
            removeButton.Text = Properties.Resources.Remove;
            removeButton.SetBounds(101, 266, 87, 25);
            removeButton.Click += new EventHandler(removeButton_Click);
            ButtonX okButton = new ButtonX();
            okButton.Text = Properties.Resources.OK;
            okButton.SetBounds(356, 298, 75, 25);
            okButton.Click += new EventHandler(okButton_Click);
            ButtonX cancelButton = new ButtonX();
            cancelButton.Text = Properties.Resources.Cancel;
            cancelButton.SetBounds(437, 298, 75, 25);
            cancelButton.DialogResult = DialogResult.Cancel;

            Controls.AddRange(new Control[] { attributeListBox, propertyGrid, menuLabel, menuTextBox, addButton, removeButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            // Changed is static, so it fires for edits to any definition while the form is open;
            // the FormClosed handler unsubscribes, otherwise the event would keep this form alive
            // and call it after closing.
            VectorLayer.MapLayerAttributeDefinition.Changed += new EventHandler(attributeDefinition_Changed);
            FormClosed += new FormClosedEventHandler(LayerAttributesForm_FormClosed);
        }

        public VectorLayer.MapLayerAttributeCollection AttributeCollection
        {
            get { return attributeCollection; }
            set
            {
                attributeCollection = value;
                // Setting the collection rebuilds the list and selects the first definition, or
                // nothing when it is empty.
                PopulateList(0);
            }
        }

        private VectorLayer.MapLayerAttributeDefinition SelectedAttribute
        {
            get { return attributeListBox.SelectedItem as VectorLayer.MapLayerAttributeDefinition; }
        }

        /// <summary>
        /// Refills the list and selects selectedIndex clamped to the last item. For example,
        /// removing the third of three items passes 2, and Min(2, 1) selects the new last item; an
        /// empty list gives -1. The handler is then called directly so the grid and menu box are
        /// refreshed even when no SelectedIndexChanged is raised, as for an empty list; it can
        /// therefore run twice.
        /// </summary>
        private void PopulateList(int selectedIndex)
        {
            attributeListBox.Items.Clear();
            foreach (VectorLayer.MapLayerAttributeDefinition att in attributeCollection)
            {
                attributeListBox.Items.Add(att);
            }
            attributeListBox.SelectedIndex = Math.Min(selectedIndex, attributeListBox.Items.Count - 1);
            attributeListBox_SelectedIndexChanged(null, EventArgs.Empty);
        }

        private void attributeListBox_Format(object sender, ListControlConvertEventArgs e)
        {
            VectorLayer.MapLayerAttributeDefinition att = (VectorLayer.MapLayerAttributeDefinition)e.ListItem;
            // Each item shows as "name (text)", where the text comes from
            // LayerAttributeDefinitionConverter; a new converter is made for every item formatted.
            e.Value = string.Format("{0} ({1})", att.name, new VectorLayer.LayerAttributeDefinitionConverter().ConvertToString(att));
        }

        private void attributeListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            VectorLayer.MapLayerAttributeDefinition att = SelectedAttribute;
            // (emptied first: Mono's grid ignores the same object set again)
            propertyGrid.SelectedObject = null;
            propertyGrid.SelectedObject = att;
            // Only definitions still marked isNew can be removed; stored ones keep the button
            // disabled.
            removeButton.Enabled = att != null && att.isNew;
            bool isMenu = att != null && att.LayerAttributeType == VectorLayer.MapLayerAttributeType.Menu;
            menuTextBox.Enabled = isMenu;
            // Enabled is set before Text, so for a menu attribute the TextChanged handler runs and
            // rewrites menuItems from these same lines, trimming them and dropping blank ones; for
            // other attributes the disabled box leaves the definition alone.
            menuTextBox.Text = isMenu ? string.Join(Environment.NewLine, att.menuItems.ToArray()) : "";
        }

        private void attributeDefinition_Changed(object sender, EventArgs e)
        {
            // A new type can show other properties and the name shows in the list.
            int index = attributeListBox.SelectedIndex;
            // This also runs for definitions edited elsewhere, since the event is static; the
            // rebuild then only refreshes this list and keeps the same row selected.
            PopulateList(index);
        }

        private void menuTextBox_TextChanged(object sender, EventArgs e)
        {
            VectorLayer.MapLayerAttributeDefinition att = SelectedAttribute;
            // The Enabled check stops the "" set for a non-menu definition from clearing its
            // items; a null menuItems list is left untouched.
            if (att != null && att.menuItems != null && menuTextBox.Enabled)
            {
                att.menuItems.Clear();
                // Each non-blank line becomes one item, trimmed; the lines " red ", "" and "blue"
                // give [red, blue].
                foreach (string item in menuTextBox.Lines)
                {
                    if (item.Trim().Length > 0)
                        att.menuItems.Add(item.Trim());
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            VectorLayer.MapLayerAttributeDefinition att = new VectorLayer.MapLayerAttributeDefinition();
            added.Add(att);
            attributeCollection.Add(att);
            // The new definition is last in the collection, so selecting Count - 1 shows it in the
            // grid; focus then moves to the grid for entering its name.
            PopulateList(attributeCollection.Count - 1);
            propertyGrid.Select();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            VectorLayer.MapLayerAttributeDefinition att = SelectedAttribute;
            if (att != null && att.isNew)
            {
                int index = attributeListBox.SelectedIndex;
                attributeCollection.Remove(att);
                // Reusing the old index selects the definition that followed, or the new last one
                // when the removed one was last.
                PopulateList(index);
            }
        }

        private void LayerAttributesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            VectorLayer.MapLayerAttributeDefinition.Changed -= new EventHandler(attributeDefinition_Changed);
            // Cancel takes back the attributes added in the dialog.
            if (DialogResult != DialogResult.OK)
            {
                // Closing by the window's close box also leaves DialogResult other than OK, so the
                // added definitions are removed then as well.
                foreach (VectorLayer.MapLayerAttributeDefinition att in added)
                {
                    attributeCollection.Remove(att);
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // OK is refused while any definition added in the dialog has a blank or whitespace
            // name; the first such definition is selected so it can be named. Stored definitions
            // are not checked.
            foreach (VectorLayer.MapLayerAttributeDefinition att in attributeCollection)
            {
                if (att.isNew && att.name.Trim().Length == 0)
                {
                    MessageBoxEx.Show(Properties.Resources.PleaseEnterName);
                    attributeListBox.SelectedItem = att;
                    return;
                }
            }
            // Setting DialogResult closes a form shown with ShowDialog; FormClosed then keeps the
            // added definitions.
            DialogResult = DialogResult.OK;
        }
    }
}
