using System;
using System.Windows.Forms;

namespace MMO
{
    /// <summary>
    /// Drop-down list of the map scales for a layer's scale setting.
    /// </summary>
    public class ScaleEditorControl : ListBox
    {
        public ScaleEditorControl()
        {
            BorderStyle = BorderStyle.None;
            foreach (int scale in MapData.VectorLayer.scales)
            {
                Items.Add(string.Format("1:{0}", scale));
            }
            Height = ItemHeight * Math.Min(Items.Count, 12);
        }

        public int MapScale
        {
            get { return MapData.VectorLayer.scales[Math.Max(0, SelectedIndex)]; }
            set { SelectedIndex = Math.Max(0, Array.IndexOf(MapData.VectorLayer.scales, value)); }
        }

        // A scale picked with the mouse or the Enter key closes the drop-down as the property
        // grid does: its holder is hidden and emptied.
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            CloseDropDown();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter)
            {
                CloseDropDown();
            }
        }

        private void CloseDropDown()
        {
            Form holder = FindForm();
            holder.Hide();
            holder.Controls.Remove(this);
        }
    }
}
