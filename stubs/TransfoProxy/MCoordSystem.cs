// Stand-in for the native coordinate-system engine TransfoProxy (not in the repository).
// Skeleton: the members the program calls; the working replacement is written in its own issue.
using System;

namespace TransfoProxy
{
	public class MCoordSystem
	{
		public bool SetFromWKT(string wkt) { throw new NotImplementedException(); }
		public bool SetFromWKT(string wkt, bool keepCurrent) { throw new NotImplementedException(); }
		public string GetWkt() { throw new NotImplementedException(); }
		public bool IsNull() { throw new NotImplementedException(); }
		public bool IsLatLon() { throw new NotImplementedException(); }
		public bool Compare(string wkt) { throw new NotImplementedException(); }
		public string GetSystemName() { throw new NotImplementedException(); }
		public string GetDatumName() { throw new NotImplementedException(); }
		public string GetVerticalDatumName() { throw new NotImplementedException(); }
		public bool SetVerticalDatum(string geoid, bool useGeoid) { throw new NotImplementedException(); }
		public string GetProjectionName() { throw new NotImplementedException(); }
		public string GetUnitName() { throw new NotImplementedException(); }
		public void CreateLinearUnit(string name, double metersPerUnit) { throw new NotImplementedException(); }
		public double MetersToUnits(double meters) { throw new NotImplementedException(); }
		public double GetDefaultUnitsPerUnit() { throw new NotImplementedException(); }
		public int GetProjectionParamCount() { throw new NotImplementedException(); }
		public string GetProjectionParamName(int index) { throw new NotImplementedException(); }
		public double GetProjectionParamValue(int index) { throw new NotImplementedException(); }
		public string GetEllipsoidName() { throw new NotImplementedException(); }
		public double GetEllipsoidSemiMajorAxis() { throw new NotImplementedException(); }
		public double GetEllipsoidInverseFlattening() { throw new NotImplementedException(); }
		public double GetDxToWgs84() { throw new NotImplementedException(); }
		public double GetDyToWgs84() { throw new NotImplementedException(); }
		public double GetDzToWgs84() { throw new NotImplementedException(); }
		public double GetRxToWgs84() { throw new NotImplementedException(); }
		public double GetRyToWgs84() { throw new NotImplementedException(); }
		public double GetRzToWgs84() { throw new NotImplementedException(); }
		public double GetSfToWgs84() { throw new NotImplementedException(); }
		public bool WgsToLocal(double x, double y, double z, ref double X, ref double Y, ref double Z) { throw new NotImplementedException(); }
		public bool LocalToWgs(double X, double Y, double Z, ref double x, ref double y, ref double z) { throw new NotImplementedException(); }
		public void WgsToLgh(double x, double y, double z, ref double lat, ref double lon, ref double h) { throw new NotImplementedException(); }
		public bool LghToWgs(double lat, double lon, double h, ref double x, ref double y, ref double z) { throw new NotImplementedException(); }
	}

	public class MCoordSystemEx : MCoordSystem, IDisposable
	{
		public void Dispose() { }
	}
}
