/*
 * Static hub for unit settings and localization shared across the program. Each unit property
 * reads the assigned IUnitSettings and falls back to Geographic, meters, degrees-minutes-seconds
 * and 95 percent when none is set. Derived values such as ErrorPerSigma, MetersPerUnit and
 * LinearUnitSymbol are recomputed on every read, so replacing Units takes effect at once. Text and
 * images go through the assigned IManMachineInterface. GetDisplayName and GetDescription build
 * resource keys from a type name and a property name that depends on the coordinate system.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GNSS
{
	public class Application
	{
		#region Member Variables

		/// <summary>
		/// Both start null, and every reader checks for null, so the class works with neither
		/// assigned.
		/// </summary>
		static IManMachineInterface mmi = null;
		protected static IUnitSettings units = null;

		#endregion

		#region Static Control Variables

		public static IManMachineInterface MMI
		{
			get {return mmi;}
			set {mmi = value;}
		}

		public static IUnitSettings Units
		{
			get {return units;}
			set {units = value;}
		}

		public static SystemType SystemType
		{
			get	
			{
				if(units == null)
					return GNSS.SystemType.Geographic;

				return units.SystemType;
			}
		}

		public static LinearUnit LinearUnit
		{
			get	
			{
				if(units == null)
					return GNSS.LinearUnit.Meters;

				return units.LinearUnit;
			}
		}

		public static AngularUnit AngularUnit
		{
			get	
			{
				if(units == null)
					return GNSS.AngularUnit.DegreesMinutesSeconds;

				return units.AngularUnit;
			}
		}

		public static ConfidenceLevel ConfidenceLevel
		{
			get	
			{
				if(units == null) 
					return GNSS.ConfidenceLevel.NinetyFivePercent;
				
				return units.ConfidenceLevel;
			}
		}

		/// <summary>
		/// Multiplier from one standard deviation to the chosen normal confidence interval: 1.96
		/// for 95 percent, 2.58 for 99 percent and 1.0 otherwise. A 0.01 m sigma becomes 0.0196 m
		/// at 95 percent.
		/// </summary>
		public static double ErrorPerSigmaRatio(ConfidenceLevel level)
		{
			switch(level)
			{
				// Standard error has the range of 0.68 assuming the error is normal
				// distributed
				case ConfidenceLevel.NinetyFivePercent:
					return 1.96;
				case ConfidenceLevel.NinetyNinePercent:
					return 2.58;
				default:
					return 1.0;
			}

		}

		public static double ErrorPerSigma
		{
			get { return ErrorPerSigmaRatio(ConfidenceLevel); }
		}

		/// <summary>
		/// Gives the meters in one unit; Meters and unmatched values give 1.0.
		/// </summary>
		public static double MetersPerUnitRatio(LinearUnit unit)
		{
			switch(unit)
			{
				case LinearUnit.Feet:
					return 0.3048;
				case LinearUnit.SurveyFeet:
					return 0.304800609601219;
				default:
					return 1.0;
			}
		}

		public static double MetersPerUnit
		{
			get { return MetersPerUnitRatio(LinearUnit); } 
		}

		public static string DistanceFormat
		{
			get {return "{0:0.000}";}
		}
		
		public static string LinearUnitSymbol
		{
			get {
				switch(LinearUnit)
				{
					case LinearUnit.Feet:
						return GetLocalizedString("ft");
					case LinearUnit.Meters:
						return GetLocalizedString("m");
					case LinearUnit.SurveyFeet:
						return GetLocalizedString("USft");
                    default:
                        return "";
				}
			}
		}

		#endregion

		/// <summary>
		/// Geographic x and y are degrees of longitude and latitude at 1852*60 = 111120 m per
		/// degree, with longitude scaled by the cosine of the mean latitude, so 1 degree of
		/// longitude at latitude 60 is 55560 m. Other systems scale x and y by MetersPerUnit, and z
		/// is always scaled that way.
		/// </summary>
		public static double GetDistanceInMeters(double x1, double y1, double z1, double x2, double y2, double z2)
		{
			double deltaX;
			double deltaY;
			if(SystemType == SystemType.Geographic)
			{
				deltaX = (x2-x1) * 1852 * 60 * Math.Cos((y1+y2)/2 * Math.PI / 180);
				deltaY = (y2-y1) * 1852 * 60;
			}
			else
			{
				deltaX = (x2-x1) * MetersPerUnit;
				deltaY = (y2-y1) * MetersPerUnit;
			}

			double deltaZ = (z2-z1) * MetersPerUnit; 
			return Math.Sqrt(deltaX*deltaX + deltaY*deltaY + deltaZ*deltaZ);	
		}

		public static string GetLocalizedString(string value)
		{
			if(mmi == null)
				return value;

			return mmi.GetLocalizedString(value);
		}

		public static Image GetImage(string value)
		{
			if(mmi == null)
				return null;

			return mmi.GetImage(value);
		}

		/// <summary>
		/// X, Y and Z get the name for the current SystemType, such as Longitude, Easting or X. All
		/// error names collapse to the confidence level plus Error, e.g. NinetyFivePercentError.
		/// </summary>
		private static string GetContextualName(string propertyName)
		{
			switch(propertyName)
			{
				case "X":
					switch(SystemType)
					{
						case SystemType.Geocentric:
							return "X";
						case SystemType.Geographic:
							return "Longitude";
						default:
							return "Easting"; 
					}
					
				case "Y":
					switch(SystemType)
					{
						case SystemType.Geocentric:
							return "Y";
						case SystemType.Geographic:
							return "Latitude";
						default:
							return "Northing";
					}

				case "Z":
					switch(SystemType)
					{
						case SystemType.Geocentric:
							return "Z";
						default:
							return "Height"; 
					}

				case "Error":
				case "XError":
				case "YError":
				case "ZError":
				case "DXError":
				case "DYError":
				case "DZError":
				case "LengthError":
					
					return ConfidenceLevel.ToString() + "Error";

				default:
					return propertyName;
			}

		}

		/// <summary>
		/// For type Point and property Y in Geographic mode, the lookups are PointLatitude, then
		/// Latitude.
		/// </summary>
		public static string GetDisplayName(string typeName, string propertyName)
		{
			propertyName = GetContextualName(propertyName);

			// Use just the object name
			string localizedString = Application.GetLocalizedString(typeName + propertyName);
			
			if(localizedString != null)
				return localizedString;

			// Fall back to just the property name 
			localizedString = Application.GetLocalizedString(propertyName);

			if(localizedString != null)
				return localizedString;

			return "Missing Resource '" + propertyName + "'";

		}


		public static string GetDescription(string typeName, string propertyName)
		{
			propertyName = GetContextualName(propertyName);

			// Use just the object name
			string localizedString = Application.GetLocalizedString(typeName + propertyName + "Description");
			
			if(localizedString != null)
				return localizedString;

			// Fall back to just the property name 
			return Application.GetLocalizedString(propertyName + "Description"); 
		}

	}
}
