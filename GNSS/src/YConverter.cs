/*
 * Formats and parses a Y coordinate as a latitude when Application.SystemType is Geographic and as
 * a distance otherwise. The system is read on every call, so a change of Units takes effect at
 * once.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	public class YConverter : TypeConverter
	{
		/// <summary>
		/// These are static, so one pair serves every YConverter and subclass instance.
		/// </summary>
		protected static DistanceConverter distanceConverter = new DistanceConverter();
		protected static LatitudeConverter latitudeConverter = new LatitudeConverter();

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value is double)
			{
				if(Application.SystemType == SystemType.Geographic)
					return latitudeConverter.ConvertTo(context,culture,(double)value,destinationType);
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
		
		/// <summary>
		/// Strings are accepted by CanConvertFrom above; the chosen converter's result is cast to
		/// double.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(Application.SystemType == SystemType.Geographic)
				return (double)latitudeConverter.ConvertFrom(context,culture,value);
			return (double)distanceConverter.ConvertFrom(context,culture,value);
		}
	}
}
