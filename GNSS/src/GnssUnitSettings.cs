/*
 * Unit, coordinate system and confidence choices that IUnitSettings exposes and Application uses
 * for conversions, labels and error scaling.
 */
namespace GNSS
{
	public enum LinearUnit
	{
		Feet = 0,
		Meters = 1,
		SurveyFeet = 2
	}

	public enum AngularUnit
	{
		Degrees = 0,
		DegreesMinnutes = 1,
		DegreesMinutesSeconds = 2
	}

	public enum SystemType
	{
		Geocentric = 0,
		Geographic = 1,
		Projected = 2
	}	

	public enum ConfidenceLevel
	{
		Standard = 0,
		NinetyFivePercent = 1,
		NinetyNinePercent = 2
	}
}
