/*
 * Checks the GNSS unit converters and the GPS time and WGS 84 position types against fixed values.
 * Angles are formatted and parsed back in each angular unit, X and Y switch between plain numbers
 * and longitude/latitude with the system type, and bad text throws. GPS week and seconds
 * round-trip through DateTime, and geodetic coordinates round-trip through geocentric XYZ. The
 * converters read their settings from the static Application.Units, which the constructor points
 * at the mutable Units instance and Dispose clears, so each test sets its unit fields before
 * building converters.
 */
using System;
using System.Globalization;
using GNSS;
using Xunit;

namespace Tests.GNSS
{
	public class GnssTests : IDisposable
	{
		/// <summary>
		/// Settings object fed to Application.Units: the linear unit and confidence level are
		/// fixed, while the tests change SystemType and AngularUnit between calls.
		/// </summary>
		class Units : IUnitSettings
		{
			public SystemType SystemType { get; set; }
			public LinearUnit LinearUnit { get { return LinearUnit.Meters; } }
			public AngularUnit AngularUnit { get; set; }
			public ConfidenceLevel ConfidenceLevel { get { return ConfidenceLevel.Standard; } }
		}

		readonly Units units = new Units { SystemType = SystemType.Geographic };

		public GnssTests()
		{
			global::GNSS.Application.Units = units;
		}

		public void Dispose()
		{
			global::GNSS.Application.Units = null;
		}

		[Theory]
		[InlineData(AngularUnit.DegreesMinutesSeconds, "47°30'36.00000\" N", "8°15'00.00000\" W")]
		[InlineData(AngularUnit.DegreesMinnutes, "47°30.6000000' N", "8°15.0000000' W")]
		[InlineData(AngularUnit.Degrees, "47.510000000°", "-8.250000000°")]
		public void LatitudeAndLongitudeAreShownAndParsedBackInEachAngularUnit(AngularUnit unit, string latitudeText, string longitudeText)
		{
			units.AngularUnit = unit;
			var latitude = new LatitudeConverter();
			var longitude = new LongitudeConverter();

			// 47.51° gives 0.51 × 60 = 30.6 minutes and 0.6 × 60 = 36 seconds, so 47°30'36"; the
			// negative longitude becomes W in the sexagesimal units but keeps its minus sign in
			// decimal degrees.
			Assert.Equal(latitudeText, latitude.ConvertToString(null, CultureInfo.InvariantCulture, 47.51));
			Assert.Equal(longitudeText, longitude.ConvertToString(null, CultureInfo.InvariantCulture, -8.25));
			// Parsing must invert formatting to nine decimals, the precision argument of
			// Assert.Equal.
			Assert.Equal(47.51, (double)latitude.ConvertFromString(null, CultureInfo.InvariantCulture, latitudeText), 9);
			Assert.Equal(-8.25, (double)longitude.ConvertFromString(null, CultureInfo.InvariantCulture, longitudeText), 9);
		}

		[Fact]
		public void SecondsThatRoundToSixtyCarryIntoTheMinutes()
		{
			units.AngularUnit = AngularUnit.DegreesMinutesSeconds;
			// 10°59'59.999999" rounds to 60.00000 seconds at five decimals, which must carry to 60
			// minutes and then to 11°; the minus sign is shown as S.
			string text = new LatitudeConverter().ConvertToString(null, CultureInfo.InvariantCulture, -(10 + 59.0 / 60 + 59.999999 / 3600));
			Assert.Equal("11°00'00.00000\" S", text);
		}

		[Fact]
		public void XAndYFollowTheSystemType()
		{
			units.AngularUnit = AngularUnit.DegreesMinutesSeconds;
			units.SystemType = SystemType.Projected;
			// Projected values are plain numbers with three decimals, so .1254 rounds to .125.
			Assert.Equal("5262148.125", new YConverter().ConvertToString(null, CultureInfo.InvariantCulture, 5262148.1254));
			Assert.Equal(431000.5, (double)new XConverter().ConvertFromString(null, CultureInfo.InvariantCulture, "431000.500"));

			units.SystemType = SystemType.Geographic;
			Assert.EndsWith(" E", new XConverter().ConvertToString(null, CultureInfo.InvariantCulture, 7.0));
			// Geographic X is read as a longitude, so space-separated degrees and minutes with W
			// give -(7 + 30/60) = -7.5.
			Assert.Equal(-7.5, (double)new XConverter().ConvertFromString(null, CultureInfo.InvariantCulture, "7 30 W"));
		}

		[Theory]
		[InlineData("abc")]
		[InlineData("12°75'")]
		[InlineData("1 2 3 4")]
		public void WrongAngleTextIsRefused(string text)
		{
			// Text with no angle, 75 minutes, and four numbers must each throw FormatException.
			Assert.Throws<FormatException>(() => new LatitudeConverter().ConvertFromString(null, CultureInfo.InvariantCulture, text));
		}

		[Fact]
		public void WrongDistanceTextIsRefused()
		{
			// A comma decimal separator under the invariant culture must fail; any exception type
			// passes.
			Assert.ThrowsAny<Exception>(() => new DistanceConverter().ConvertFromString(null, CultureInfo.InvariantCulture, "12,5 m"));
		}

		[Fact]
		public void GpsTimeConvertsWeekAndSecondsToDateTimeAndBack()
		{
			// 2006-01-01 00:00:00 starts GPS week 1356.
			DateTime time = new GpsTime(1356, 3600.5);
			Assert.Equal(new DateTime(2006, 1, 1, 1, 0, 0, 500), time);

			// Both directions use GpsTime's implicit conversions; Time counts seconds from the
			// start of the week, here four whole days plus 12 hours = 388800.
			GpsTime back = new DateTime(2024, 2, 29, 12, 0, 0);
			Assert.Equal(2303, back.Week);
			Assert.Equal(4 * 86400 + 12 * 3600, back.Time);
		}

		[Fact]
		public void Wgs84PositionConvertsBetweenXyzAndLatitudeLongitudeHeight()
		{
			var position = new WGS84Position();
			// SetLGH and dL/dG take radians, hence the degree conversions around them.
			position.SetLGH(45.0 * Math.PI / 180, 10.0 * Math.PI / 180, 100.0);
			double x = position.dX, y = position.dY, z = position.dZ;

			// 45°N 10°E 100 m on WGS 84 (a = 6378137 m, 1/f = 298.257223563).
			Assert.Equal(4449028.159, x, 3);
			Assert.Equal(784483.702, y, 3);
			Assert.Equal(4487419.120, z, 3);

			var back = new WGS84Position();
			back.SetXYZ(x, y, z);
			// The angles must come back to nine decimals of a degree, the height to four decimals
			// of a metre.
			Assert.Equal(45.0, back.dL * 180 / Math.PI, 9);
			Assert.Equal(10.0, back.dG * 180 / Math.PI, 9);
			Assert.Equal(100.0, back.dH, 4);
		}
	}
}
