using System;
using System.Collections.Generic;

namespace GeoDataConverter
{
    /// <summary>
    /// One map object handed from a parser to a builder: its name, its geometry, the GNSS
    /// attributes the program knows, and the free attribute columns of its layer.
    /// </summary>
    public class Feature
    {
        private string name;
        private Geometry geometry;
        private KnownAttributeSet knownAttributes;
        private List<CustomAttribute> customAttributes;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Geometry Geometry
        {
            get { return geometry; }
            set { geometry = value; }
        }

        public KnownAttributeSet KnownAttributes
        {
            get { return knownAttributes; }
            set { knownAttributes = value; }
        }

        /// <summary>
        /// Null when the feature has no attribute columns; builders then write none.
        /// </summary>
        public List<CustomAttribute> CustomAttributes
        {
            get { return customAttributes; }
            set { customAttributes = value; }
        }
    }
}
