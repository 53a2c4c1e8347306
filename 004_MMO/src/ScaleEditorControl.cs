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
    }
}
