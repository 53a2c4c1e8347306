using System;
using System.ComponentModel;

namespace MMO
{
    /// <summary>
    /// A property shown in the property grid under a display name from the resources, and
    /// read-only when asked; everything else is the wrapped property's.
    /// </summary>
    public class PropertyDescriptorEx : PropertyDescriptor
    {
        private PropertyDescriptor property;
        private string displayName;
        private bool readOnly;

        public PropertyDescriptorEx(PropertyDescriptor property, string displayName)
            : this(property, displayName, false)
        {
        }

        public PropertyDescriptorEx(PropertyDescriptor property, string displayName, bool readOnly)
            : base(property)
        {
            this.property = property;
            // A name missing from the resources falls back to the property's own.
            this.displayName = string.IsNullOrEmpty(displayName) ? property.DisplayName : displayName;
            this.readOnly = readOnly;
        }

        public override string DisplayName { get { return displayName; } }
        public override bool IsReadOnly { get { return readOnly || property.IsReadOnly; } }
        public override Type ComponentType { get { return property.ComponentType; } }
        public override Type PropertyType { get { return property.PropertyType; } }
        public override TypeConverter Converter { get { return property.Converter; } }
        public override bool CanResetValue(object component) { return property.CanResetValue(component); }
        public override object GetValue(object component) { return property.GetValue(component); }
        public override void ResetValue(object component) { property.ResetValue(component); }
        public override void SetValue(object component, object value) { property.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return property.ShouldSerializeValue(component); }
    }
}
