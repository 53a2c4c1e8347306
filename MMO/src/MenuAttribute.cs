/*
 * Holds the value list of a menu attribute and moves it between memory and its .mnu file. The
 * constructor only derives the path, and Items stays empty until Load succeeds. Save writes
 * whatever Items holds. Both Load and Save return false on failure instead of throwing.
 */
using System.Collections.Generic;
using System.IO;

namespace MMO
{
    /// <summary>
    /// The values offered by a menu attribute of a layer, kept beside the layer file in
    /// "&lt;layer name&gt;&lt;attribute name&gt;.mnu", one value a line.
    /// </summary>
    public class MenuAttribute
    {
        private string filePath;
        private List<string> items = new List<string>();

        public MenuAttribute(string layerFilePath, string attributeName)
        {
            // Layer and attribute names are joined with no separator: layer "maps/roads.shp" with
            // attribute "TYPE" gives "maps/roadsTYPE.mnu".
            filePath = Path.Combine(Path.GetDirectoryName(layerFilePath), Path.GetFileNameWithoutExtension(layerFilePath) + attributeName + ".mnu");
        }

        public List<string> Items
        {
            get { return items; }
            set { items = value; }
        }

        public bool Exists()
        {
            return File.Exists(filePath);
        }

        public bool Load()
        {
            try
            {
                // Items is replaced only after the whole file has been read, so a failed read
                // keeps the old values.
                items = new List<string>(File.ReadAllLines(filePath));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Save()
        {
            try
            {
                // A null Items set through the property writes an empty file.
                File.WriteAllLines(filePath, items != null ? items.ToArray() : new string[0]);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
