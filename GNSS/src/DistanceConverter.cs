/*
 * Converts a distance between a double and its text for property grids. ConvertTo formats with the
 * Application.DistanceFormat composite format, and ConvertFrom parses any string back as a float.
 * Both use the given culture, or the current culture when none is passed, and every other case
 * goes to TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	/// <summary>
	/// Writes a distance, already in the caller's unit, with Application.DistanceFormat and no
	/// unit symbol; reads it back.
	/// </summary>
	public class DistanceConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value is double)
				return string.Format(culture ?? CultureInfo.CurrentCulture, Application.DistanceFormat, (double)value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
				return double.Parse(((string)value).Trim(), NumberStyles.Float, culture ?? CultureInfo.CurrentCulture);

			return base.ConvertFrom(context, culture, value);
		}
	}
}
