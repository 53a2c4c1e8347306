using System;
using System.ComponentModel;
using System.Globalization;

namespace MMO
{
    /// <summary>
    /// Shows the values of an enumeration in the property grid by their resource text, whose key
    /// is the value's name; a value with no text shows its name.
    /// </summary>
    public class GlobalizedEnumConverter<T> : EnumConverter
    {
        public GlobalizedEnumConverter()
            : base(typeof(T))
        {
        }

        private static string GetText(object value)
        {
            string text = Properties.Resources.ResourceManager.GetString(value.ToString());
            return string.IsNullOrEmpty(text) ? value.ToString() : text;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is T)
            {
                return GetText(value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                foreach (object item in Enum.GetValues(typeof(T)))
                {
                    if (GetText(item) == (string)value)
                    {
                        return item;
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
