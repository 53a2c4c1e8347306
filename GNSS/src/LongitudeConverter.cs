/*
 * Formats longitudes for display through AngleConverter, adding a hemisphere letter unless
 * Application.AngularUnit is Degrees; parsing is left to AngleConverter unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	public class LongitudeConverter : AngleConverter
	{
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
                                         object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double)
            {
				// Degrees keeps the signed value and adds no letter.
				if (Application.AngularUnit == AngularUnit.Degrees)
					return base.ConvertTo(context, culture, value, destinationType);

                double longitude = (double)value;

                // Only the magnitude reaches the base: -73.5 gives the base text for 73.5 plus "
                // W", while zero and positive values get " E".
                if (longitude < 0)
                    return string.Format("{0} W", base.ConvertTo(context, culture, -longitude, destinationType));

                return string.Format("{0} E", base.ConvertTo(context, culture, longitude, destinationType));
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return base.CanConvertFrom(context, sourceType);

        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }
	}
}
