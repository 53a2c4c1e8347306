/*
 * Picks a converter on every call by reading Application.SystemType, so the same double shows and
 * parses as a longitude in geographic mode and as a distance otherwise. The choice is never
 * stored, so switching the mode changes how existing values appear.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	/// <summary>
	/// Property-grid converter for an X value: a longitude in geographic mode, otherwise a plain
	/// distance. The mirror of YConverter.
	/// </summary>
	public class XConverter : TypeConverter
	{
		/// <summary>
		/// Both converters are static, so they are created once and shared by every XConverter.
		/// </summary>
		protected static DistanceConverter distanceConverter = new DistanceConverter();
		protected static LongitudeConverter longitudeConverter = new LongitudeConverter();

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value is double)
			{
				if(Application.SystemType == SystemType.Geographic)
					return longitudeConverter.ConvertTo(context,culture,(double)value,destinationType);
				return distanceConverter.ConvertTo(context,culture,(double)value,destinationType);
			}
			return base.ConvertTo (context, culture, value, destinationType);		
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context,sourceType);
		}
		
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Unlike ConvertTo, any source value is passed on, not only strings; the result is
			// unboxed as double, which throws if the chosen converter returns another type.
			if(Application.SystemType == SystemType.Geographic)
				return (double)longitudeConverter.ConvertFrom(context,culture,value);
			return (double)distanceConverter.ConvertFrom(context,culture,value);
		}
	}
}
