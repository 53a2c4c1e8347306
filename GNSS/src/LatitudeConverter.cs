using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	/// <summary>
	/// Writes latitude with an N or S suffix and no sign, except in plain degrees, where the
	/// signed value is kept.
	/// </summary>
	public class LatitudeConverter : AngleConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is double)
			{
				if (Application.AngularUnit == AngularUnit.Degrees)
					return base.ConvertTo(context, culture, value, destinationType);

				double latitude = (double)value;

				if (latitude < 0)
					return string.Format("{0} S", base.ConvertTo(context, culture, -latitude, destinationType));

				return string.Format("{0} N", base.ConvertTo(context, culture, latitude, destinationType));
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
