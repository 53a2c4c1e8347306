/*
 * Appends a space and Application.LinearUnitSymbol to the YConverter text in Projected mode only;
 * latitudes and Geocentric values keep the plain text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	public class YWithUnitConverter : YConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
										 object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value is double && Application.SystemType == SystemType.Projected)
			{
				return base.ConvertTo(context,culture, value, destinationType) + " " + Application.LinearUnitSymbol;
			}

			return base.ConvertTo (context, culture, value, destinationType);		
		}
	}
}
