using System;

namespace GeoDataConverter
{
    /// <summary>
    /// One attribute column of a feature; a null value leaves the column empty.
    /// </summary>
    public class CustomAttribute
    {
        private string name;
        private object value;

        public CustomAttribute(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public object Value
        {
            get { return value; }
        }

        public bool HasValue
        {
            get { return value != null; }
        }
    }
}
