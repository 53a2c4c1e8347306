using System;
using System.ComponentModel;
using System.Globalization;

namespace GNSS
{
	/// <summary>
	/// Writes an angle in degrees in the current Application.AngularUnit: plain degrees,
	/// degrees-minutes or degrees-minutes-seconds. Reading accepts the same forms, a sign or a
	/// hemisphere letter (N, S, E, W; S and W are negative) before or after the value.
	/// </summary>
	public class AngleConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, 
			object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value is double)
			{
				if(culture == null)
					culture = CultureInfo.CurrentCulture;

				double angle = (double)value;
				string sign = angle < 0 ? "-" : "";
				angle = Math.Abs(angle);

				switch(Application.AngularUnit)
				{
					case AngularUnit.Degrees:
						return sign + angle.ToString("0.000000000", culture) + "°";

					case AngularUnit.DegreesMinnutes:
					{
						// Rounded first so that 59.99999999 minutes carries into the degrees.
						double minutes = Math.Round(angle * 60.0, 7);
						double degrees = Math.Floor(minutes / 60.0);
						minutes -= degrees * 60.0;
						return string.Format(culture, "{0}{1}°{2:00.0000000}'", sign, degrees, minutes);
					}

					default:
					{
						double seconds = Math.Round(angle * 3600.0, 5);
						double degrees = Math.Floor(seconds / 3600.0);
						seconds -= degrees * 3600.0;
						double minutes = Math.Floor(seconds / 60.0);
						seconds -= minutes * 60.0;
						return string.Format(culture, "{0}{1}°{2:00}'{3:00.00000}\"", sign, degrees, minutes, seconds);
					}
				}
			}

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
			string text = value as string;
			if(text == null)
				return base.ConvertFrom(context, culture, value);

			if(culture == null)
				culture = CultureInfo.CurrentCulture;

			text = text.Trim().ToUpperInvariant();
			bool negative = false;

			if(text.Length > 0 && "NSEW".IndexOf(text[text.Length - 1]) >= 0)
			{
				negative = text[text.Length - 1] == 'S' || text[text.Length - 1] == 'W';
				text = text.Substring(0, text.Length - 1).Trim();
			}
			else if(text.Length > 0 && "NSEW".IndexOf(text[0]) >= 0)
			{
				negative = text[0] == 'S' || text[0] == 'W';
				text = text.Substring(1).Trim();
			}

			if(text.StartsWith("-"))
			{
				negative = !negative;
				text = text.Substring(1);
			}

			// Degrees, minutes and seconds, each optional after the first, split at their symbols
			// or at blanks.
			string[] parts = text.Split(new char[] {'°', '\'', '"', ' '}, StringSplitOptions.RemoveEmptyEntries);
			if(parts.Length < 1 || parts.Length > 3)
				throw new FormatException(string.Format("'{0}' is not an angle.", value));

			double angle = 0.0;
			double divisor = 1.0;
			foreach(string part in parts)
			{
				double number;
				if(!double.TryParse(part, NumberStyles.AllowDecimalPoint, culture, out number) || (divisor > 1.0 && number >= 60.0))
					throw new FormatException(string.Format("'{0}' is not an angle.", value));

				angle += number / divisor;
				divisor *= 60.0;
			}

			return negative ? -angle : angle;
		}
	}
}
