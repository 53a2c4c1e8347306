/*
 * Keeps named station positions as a list that round-trips through XmlSerializer. NamedPosition
 * has public fields and a parameterless constructor, which XmlSerializer needs in order to write
 * it and rebuild it. Load and Save return false on failure instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GNSS;

namespace MMO
{
    /// <summary>
    /// A station name with its earth-centred WGS 84 position.
    /// </summary>
    public class NamedPosition
    {
        public string name;
        public Position position;

        public NamedPosition()
        {
        }

        public NamedPosition(string name, Position position)
        {
            this.name = name;
            this.position = position;
        }
    }

    /// <summary>
    /// The known station positions, kept in an XML file (KnownStations.xml).
    /// </summary>
    public class NamedPositionList : List<NamedPosition>
    {
        public NamedPosition Find(string name)
        {
            // Calls the inherited predicate overload. It returns the first entry with that exact
            // name, or null, so with duplicate names only the first is found.
            return Find(delegate(NamedPosition p) { return p.name == name; });
        }

        /// <summary>
        /// A missing or unreadable file leaves the list empty.
        /// </summary>
        public bool Load(string path)
        {
            Clear();
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    // Entries are added only after the whole file has deserialised, so the list is
                    // never left half-filled.
                    AddRange((List<NamedPosition>)new XmlSerializer(typeof(List<NamedPosition>)).Deserialize(reader));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Save(string path)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    // Copied into a plain List<NamedPosition> so that the written type matches the
                    // one Load reads back.
                    new XmlSerializer(typeof(List<NamedPosition>)).Serialize(writer, new List<NamedPosition>(this));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
