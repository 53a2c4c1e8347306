// Stand-in for TransfoProxy, the wrapper of a native coordinate-system engine that is not in the
// repository. It keeps the program's WKT as set (COMPD_CS["name",GEOGCS[...]|PROJCS[...],VERT_CS[...]]
// or a plain GEOGCS/PROJCS such as an ESRI .prj), splits off the compound and vertical parts itself
// and hands the horizontal system, the datum shift and the projections on to ProjNET. The engine's
// own projection variants and geoid models are not available here: systems that need them are
// refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace TransfoProxy
{
	public class MCoordSystem
	{
		/// <summary>
		/// The vertical datum of ellipsoidal heights, the only one available.
		/// </summary>
		const string ELLIPSOID = "Ellipsoid";
		const string LOCAL = "Local";

		static readonly CoordinateSystemFactory factory = new CoordinateSystemFactory();
		static readonly CoordinateTransformationFactory transformFactory = new CoordinateTransformationFactory();
		static readonly MathTransform wgsLghToXyz = Transform(GeographicCoordinateSystem.WGS84,
			GeocentricCoordinateSystem.WGS84);

		readonly List<KeyValuePair<string, double>> linearUnits = new List<KeyValuePair<string, double>>();

		string wkt;
		string name;
		string verticalDatum;
		double metersPerHeightUnit;
		HorizontalCoordinateSystem horizontal;
		IProjection engineProjection;

		// WGS 84 earth-centred -> earth-centred on the system's datum (null: no shift) -> its
		// longitude/latitude in degrees from Greenwich and ellipsoidal height (XyzToGeographic with
		// the ellipsoid below; back by geographicToLocalXyz) -> grid (projected systems only).
		bool convertible;
		MathTransform wgsToLocalXyz;
		MathTransform geographicToLocalXyz;
		MathTransform geographicToGrid;
		double semiMajorAxis;
		double eccentricitySquared;
		double primeMeridian;

		public bool SetFromWKT(string wkt)
		{
			return SetFromWKT(wkt, false);
		}

		/// <summary>
		/// A text that does not parse, needs what is not available or has an ellipsoid whose
		/// semi-major axis is not positive answers false and leaves the current system as it is,
		/// whatever keepCurrent says.
		/// </summary>
		public bool SetFromWKT(string wkt, bool keepCurrent)
		{
			if (string.IsNullOrEmpty(wkt))
				return false;

			string text = wkt.Trim();
			string compoundName = null;
			string vertical = ELLIPSOID;
			double heightUnit = 1.0;

			if (Keyword(text) == "COMPD_CS")
			{
				List<string> elements = Elements(text);
				if (elements == null || elements.Count < 2)
					return false;
				compoundName = Unquote(elements[0]);
				text = elements[1];
				for (int i = 2; i < elements.Count; i++)
				{
					if (Keyword(elements[i]) == "VERT_CS" && !ParseVertical(elements[i], ref vertical, ref heightUnit))
						return false;
				}
			}

			HorizontalCoordinateSystem parsed;
			IProjection projection = null;
			MathTransform toXyz = null, fromGeographic = null, toGrid = null;
			GeographicCoordinateSystem geographic = null;
			bool canConvert = true;
			try
			{
				parsed = CoordinateSystemWktReader.Parse(text) as HorizontalCoordinateSystem;
				if (!(parsed is GeographicCoordinateSystem) && !(parsed is ProjectedCoordinateSystem))
					return false;

				geographic = parsed as GeographicCoordinateSystem;
				ProjectedCoordinateSystem projected = parsed as ProjectedCoordinateSystem;
				if (projected != null)
				{
					geographic = projected.GeographicCoordinateSystem;
					projection = EngineProjection(projected.Projection, geographic.HorizontalDatum.Ellipsoid);
				}
				if (!(geographic.HorizontalDatum.Ellipsoid.SemiMajorAxis > 0.0))
					return false;

				HorizontalDatum datum = factory.CreateHorizontalDatum(LOCAL, DatumType.HD_Geocentric,
					geographic.HorizontalDatum.Ellipsoid,
					geographic.HorizontalDatum.Wgs84Parameters ?? new Wgs84ConversionInfo());
				GeocentricCoordinateSystem localXyz = factory.CreateGeocentricCoordinateSystem(LOCAL, datum,
					LinearUnit.Metre, PrimeMeridian.Greenwich);
				GeographicCoordinateSystem localDegrees = factory.CreateGeographicCoordinateSystem(LOCAL,
					AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
					new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));

				toXyz = Transform(GeocentricCoordinateSystem.WGS84, localXyz);
				fromGeographic = Transform(localDegrees, localXyz);
				if (projected != null)
				{
					try
					{
						ProjectedCoordinateSystem grid = factory.CreateProjectedCoordinateSystem(LOCAL, localDegrees,
							projection, projected.LinearUnit,
							new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
						toGrid = Transform(localDegrees, grid);
					}
					catch (NotSupportedException)
					{
						// Projection that ProjNET does not know.
						return false;
					}
					catch (Exception)
					{
						// A known projection whose values do not make a projection yet (the dialog
						// templates hold zeros): the system is kept, conversions answer false.
						canConvert = false;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}

			this.wkt = wkt;
			name = compoundName ?? parsed.Name;
			verticalDatum = vertical;
			metersPerHeightUnit = heightUnit;
			horizontal = parsed;
			engineProjection = projection;
			convertible = canConvert;
			wgsToLocalXyz = toXyz;
			geographicToLocalXyz = fromGeographic;
			geographicToGrid = toGrid;
			Ellipsoid ellipsoid = geographic.HorizontalDatum.Ellipsoid;
			semiMajorAxis = ellipsoid.SemiMajorAxis;
			eccentricitySquared = 1.0 - ellipsoid.SemiMinorAxis * ellipsoid.SemiMinorAxis / (semiMajorAxis * semiMajorAxis);
			primeMeridian = geographic.PrimeMeridian.Longitude * geographic.PrimeMeridian.AngularUnit.RadiansPerUnit * 180.0 / Math.PI;
			return true;
		}

		public string GetWkt()
		{
			return wkt ?? "";
		}

		public bool IsNull()
		{
			return horizontal == null;
		}

		public bool IsLatLon()
		{
			return horizontal is GeographicCoordinateSystem;
		}

		/// <summary>
		/// Same datum, ellipsoid, projection with its parameters and units as the current system.
		/// </summary>
		public bool Compare(string wkt)
		{
			MCoordSystem other = new MCoordSystem();
			if (IsNull() || !other.SetFromWKT(wkt) || other.IsLatLon() != IsLatLon())
				return false;

			double[] mine = Shift(), others = other.Shift();
			for (int i = 0; i < mine.Length; i++)
			{
				if (!Same(mine[i], others[i]))
					return false;
			}
			if (!Same(GetEllipsoidSemiMajorAxis(), other.GetEllipsoidSemiMajorAxis())
				|| !Same(GetEllipsoidInverseFlattening(), other.GetEllipsoidInverseFlattening())
				|| !Same(primeMeridian, other.primeMeridian)
				|| !Same(GetDefaultUnitsPerUnit(), other.GetDefaultUnitsPerUnit()))
				return false;
			if (IsLatLon())
				return true;

			IProjection a = engineProjection, b = other.engineProjection;
			if (string.Compare(a.ClassName, b.ClassName, StringComparison.OrdinalIgnoreCase) != 0
				|| a.NumParameters != b.NumParameters)
				return false;
			for (int i = 0; i < a.NumParameters; i++)
			{
				ProjectionParameter match = b.GetParameter(a.GetParameter(i).Name);
				if (match == null || !Same(a.GetParameter(i).Value, match.Value))
					return false;
			}
			return true;
		}

		/// <summary>
		/// The grid name: what follows "filter/datum/" in the program's compound name, else the name.
		/// </summary>
		public string GetSystemName()
		{
			if (name == null)
				return "";
			int first = name.IndexOf('/');
			int second = first < 0 ? -1 : name.IndexOf('/', first + 1);
			return second < 0 ? name : name.Substring(second + 1);
		}

		public string GetDatumName()
		{
			return IsNull() ? "" : Geographic().HorizontalDatum.Name;
		}

		public string GetVerticalDatumName()
		{
			return IsNull() ? "" : verticalDatum;
		}

		/// <summary>
		/// Only ellipsoidal heights are available: asking for a geoid answers false.
		/// </summary>
		public bool SetVerticalDatum(string geoid, bool useGeoid)
		{
			if (IsNull() || useGeoid)
				return false;
			verticalDatum = ELLIPSOID;
			return true;
		}

		public string GetProjectionName()
		{
			ProjectedCoordinateSystem projected = horizontal as ProjectedCoordinateSystem;
			return projected == null ? "" : projected.Projection.ClassName;
		}

		/// <summary>
		/// The name the program gave the linear unit with CreateLinearUnit, else the name in the WKT.
		/// </summary>
		public string GetUnitName()
		{
			if (IsNull())
				return "";
			double metersPerUnit = MetersPerLinearUnit();
			foreach (KeyValuePair<string, double> unit in linearUnits)
			{
				if (Same(unit.Value, metersPerUnit))
					return unit.Key;
			}
			ProjectedCoordinateSystem projected = horizontal as ProjectedCoordinateSystem;
			return projected == null ? "" : projected.LinearUnit.Name;
		}

		public void CreateLinearUnit(string name, double metersPerUnit)
		{
			linearUnits.Add(new KeyValuePair<string, double>(name, metersPerUnit));
		}

		public double MetersToUnits(double meters)
		{
			return meters / MetersPerLinearUnit();
		}

		/// <summary>
		/// Factor from the system's axis unit to metres (projected) or radians (geographic), as the
		/// Areameter takes them.
		/// </summary>
		public double GetDefaultUnitsPerUnit()
		{
			if (IsNull())
				return 1.0;
			if (IsLatLon())
				return ((GeographicCoordinateSystem)horizontal).AngularUnit.RadiansPerUnit;
			return ((ProjectedCoordinateSystem)horizontal).LinearUnit.MetersPerUnit;
		}

		public int GetProjectionParamCount()
		{
			ProjectedCoordinateSystem projected = horizontal as ProjectedCoordinateSystem;
			return projected == null ? 0 : projected.Projection.NumParameters;
		}

		public string GetProjectionParamName(int index)
		{
			return ((ProjectedCoordinateSystem)horizontal).Projection.GetParameter(index).Name;
		}

		public double GetProjectionParamValue(int index)
		{
			return ((ProjectedCoordinateSystem)horizontal).Projection.GetParameter(index).Value;
		}

		public string GetEllipsoidName()
		{
			return IsNull() ? "" : Geographic().HorizontalDatum.Ellipsoid.Name;
		}

		public double GetEllipsoidSemiMajorAxis()
		{
			return IsNull() ? 0.0 : Geographic().HorizontalDatum.Ellipsoid.SemiMajorAxis;
		}

		public double GetEllipsoidInverseFlattening()
		{
			return IsNull() ? 0.0 : Geographic().HorizontalDatum.Ellipsoid.InverseFlattening;
		}

		// TOWGS84 holds rotations the other way round from the one the program shows and edits
		// (its dialog negates them on saving), so they are given back negated.
		public double GetDxToWgs84() { return Shift()[0]; }
		public double GetDyToWgs84() { return Shift()[1]; }
		public double GetDzToWgs84() { return Shift()[2]; }
		public double GetRxToWgs84() { return -Shift()[3]; }
		public double GetRyToWgs84() { return -Shift()[4]; }
		public double GetRzToWgs84() { return -Shift()[5]; }
		public double GetSfToWgs84() { return Shift()[6]; }

		/// <summary>
		/// WGS 84 earth-centred X/Y/Z (m) to easting/northing in the system's unit, or
		/// longitude/latitude in its angular unit, and height in the vertical unit.
		/// </summary>
		public bool WgsToLocal(double x, double y, double z, ref double X, ref double Y, ref double Z)
		{
			if (!convertible)
				return false;
			try
			{
				double e = x, n = y, h = z;
				if (wgsToLocalXyz != null)
					wgsToLocalXyz.Transform(ref e, ref n, ref h);
				XyzToGeographic(semiMajorAxis, eccentricitySquared, ref e, ref n, ref h);
				e -= primeMeridian;
				if (geographicToGrid != null)
				{
					geographicToGrid.Transform(ref e, ref n);
				}
				else
				{
					double unitsPerDegree = Math.PI / 180.0 / GetDefaultUnitsPerUnit();
					e *= unitsPerDegree;
					n *= unitsPerDegree;
				}
				h /= metersPerHeightUnit;
				if (!Finite(e, n, h))
					return false;
				X = e;
				Y = n;
				Z = h;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool LocalToWgs(double X, double Y, double Z, ref double x, ref double y, ref double z)
		{
			if (!convertible)
				return false;
			try
			{
				double e = X, n = Y, h = Z * metersPerHeightUnit;
				if (geographicToGrid != null)
				{
					geographicToGrid.Inverse().Transform(ref e, ref n);
				}
				else
				{
					e *= GetDefaultUnitsPerUnit() * 180.0 / Math.PI;
					n *= GetDefaultUnitsPerUnit() * 180.0 / Math.PI;
				}
				e += primeMeridian;
				geographicToLocalXyz.Transform(ref e, ref n, ref h);
				if (wgsToLocalXyz != null)
					wgsToLocalXyz.Inverse().Transform(ref e, ref n, ref h);
				if (!Finite(e, n, h))
					return false;
				x = e;
				y = n;
				z = h;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// WGS 84 earth-centred X/Y/Z (m) to WGS 84 latitude and longitude (radians) and
		/// ellipsoidal height (m).
		/// </summary>
		public void WgsToLgh(double x, double y, double z, ref double lat, ref double lon, ref double h)
		{
			double l = x, g = y, height = z;
			XyzToGeographic(Ellipsoid.WGS84.SemiMajorAxis, 1.0 - Math.Pow(Ellipsoid.WGS84.SemiMinorAxis / Ellipsoid.WGS84.SemiMajorAxis, 2),
				ref l, ref g, ref height);
			lat = g * Math.PI / 180.0;
			lon = l * Math.PI / 180.0;
			h = height;
		}

		public bool LghToWgs(double lat, double lon, double h, ref double x, ref double y, ref double z)
		{
			double l = lon * 180.0 / Math.PI, g = lat * 180.0 / Math.PI, height = h;
			wgsLghToXyz.Transform(ref l, ref g, ref height);
			if (!Finite(l, g, height))
				return false;
			x = l;
			y = g;
			z = height;
			return true;
		}

		internal void Clear()
		{
			wkt = null;
			name = null;
			horizontal = null;
			engineProjection = null;
			convertible = false;
			wgsToLocalXyz = geographicToLocalXyz = geographicToGrid = null;
		}

		/// <summary>
		/// Earth-centred X/Y/Z (m) to longitude, latitude (degrees) and ellipsoidal height (m),
		/// iterated: ProjNET's one-step formula for this direction is off by millimetres.
		/// </summary>
		static void XyzToGeographic(double a, double es, ref double x, ref double y, ref double z)
		{
			double p = Math.Sqrt(x * x + y * y);
			double lat = Math.Atan2(z, p * (1 - es));
			double h = 0;
			for (int i = 0; i < 10; i++)
			{
				double sin = Math.Sin(lat);
				double nu = a / Math.Sqrt(1 - es * sin * sin);
				h = p * Math.Cos(lat) + z * sin - a * a / nu;
				lat = Math.Atan2(z, p * (1 - es * nu / (nu + h)));
			}
			double s = Math.Sin(lat);
			z = p * Math.Cos(lat) + z * s - a * Math.Sqrt(1 - es * s * s);
			x = Math.Atan2(y, x) * 180.0 / Math.PI;
			y = lat * 180.0 / Math.PI;
		}

		static MathTransform Transform(CoordinateSystem from, CoordinateSystem to)
		{
			ICoordinateTransformation transform = transformFactory.CreateFromCoordinateSystems(from, to);
			return transform == null ? null : transform.MathTransform;
		}

		GeographicCoordinateSystem Geographic()
		{
			ProjectedCoordinateSystem projected = horizontal as ProjectedCoordinateSystem;
			return projected != null ? projected.GeographicCoordinateSystem : (GeographicCoordinateSystem)horizontal;
		}

		/// <summary>
		/// TOWGS84 as written: dX, dY, dZ (m), rX, rY, rZ (arc-seconds), scale (ppm); zeros if none.
		/// </summary>
		double[] Shift()
		{
			Wgs84ConversionInfo p = IsNull() ? null : Geographic().HorizontalDatum.Wgs84Parameters;
			if (p == null)
				return new double[7];
			return new double[] { p.Dx, p.Dy, p.Dz, p.Ex, p.Ey, p.Ez, p.Ppm };
		}

		/// <summary>
		/// Metres per unit of the grid, or of the heights for a geographic system.
		/// </summary>
		double MetersPerLinearUnit()
		{
			ProjectedCoordinateSystem projected = horizontal as ProjectedCoordinateSystem;
			if (projected != null)
				return projected.LinearUnit.MetersPerUnit;
			return IsNull() ? 1.0 : metersPerHeightUnit;
		}

		/// <summary>
		/// The projection as ProjNET knows it: the program's other names for Transverse Mercator
		/// and Krovak, and Lambert 1SP given as the equivalent 2SP.
		/// </summary>
		static IProjection EngineProjection(IProjection projection, Ellipsoid ellipsoid)
		{
			List<ProjectionParameter> parameters = new List<ProjectionParameter>();
			for (int i = 0; i < projection.NumParameters; i++)
				parameters.Add(projection.GetParameter(i));

			string className = projection.ClassName.ToLowerInvariant();
			if (className == "gauss_kruger" || className == "transverse_mercator_ggrs87")
				className = "transverse_mercator";
			else if (className == "krovak_oblique_conic_conformal")
				className = "krovak";
			else if (className == "lambert_conformal_conic_1sp"
				|| (className == "lambert_conformal_conic" && projection.GetParameter("standard_parallel_2") == null))
			{
				className = "lambert_conformal_conic_2sp";
				parameters = LambertTwoParallels(projection, ellipsoid);
			}
			return factory.CreateProjection(LOCAL, className, parameters);
		}

		/// <summary>
		/// Lambert 1SP (origin latitude, scale there) as 2SP: the same cone cuts the ellipsoid at
		/// the two parallels where the scale is 1, on either side of the origin (the origin
		/// parallel itself when its scale is 1). A scale above 1 has no such parallels: refused.
		/// </summary>
		static List<ProjectionParameter> LambertTwoParallels(IProjection projection, Ellipsoid ellipsoid)
		{
			double phi0 = Value(projection, "latitude_of_origin", 0.0) * Math.PI / 180.0;
			double k0 = Value(projection, "scale_factor", 1.0);
			double f = ellipsoid.InverseFlattening == 0 ? 0 : 1.0 / ellipsoid.InverseFlattening;
			double e = Math.Sqrt(2 * f - f * f);
			double n = Math.Sin(phi0);
			Func<double, double> scale = phi => k0 * ParallelRadius(phi0, e) / ParallelRadius(phi, e)
				* Math.Pow(ConformalT(phi, e) / ConformalT(phi0, e), n);

			double phi1 = phi0, phi2 = phi0;
			if (k0 > 1.0)
				throw new ArgumentException("scale_factor");
			if (k0 < 1.0)
			{
				double pole = Math.PI / 2 - 1e-9;
				phi1 = UnitScaleLatitude(scale, phi0, -pole);
				phi2 = UnitScaleLatitude(scale, phi0, pole);
			}

			return new List<ProjectionParameter>
			{
				new ProjectionParameter("latitude_of_origin", phi0 * 180.0 / Math.PI),
				new ProjectionParameter("central_meridian", Value(projection, "central_meridian", 0.0)),
				new ProjectionParameter("standard_parallel_1", phi1 * 180.0 / Math.PI),
				new ProjectionParameter("standard_parallel_2", phi2 * 180.0 / Math.PI),
				new ProjectionParameter("false_easting", Value(projection, "false_easting", 0.0)),
				new ProjectionParameter("false_northing", Value(projection, "false_northing", 0.0))
			};
		}

		static double ParallelRadius(double phi, double e)
		{
			double s = e * Math.Sin(phi);
			return Math.Cos(phi) / Math.Sqrt(1 - s * s);
		}

		static double ConformalT(double phi, double e)
		{
			double s = e * Math.Sin(phi);
			return Math.Tan(Math.PI / 4 - phi / 2) / Math.Pow((1 - s) / (1 + s), e / 2);
		}

		/// <summary>
		/// Bisection between the origin (scale below 1) and a pole (scale above 1).
		/// </summary>
		static double UnitScaleLatitude(Func<double, double> scale, double inside, double outside)
		{
			for (int i = 0; i < 100; i++)
			{
				double middle = (inside + outside) / 2;
				if (scale(middle) < 1.0)
					inside = middle;
				else
					outside = middle;
			}
			return (inside + outside) / 2;
		}

		static double Value(IProjection projection, string parameter, double defaultValue)
		{
			ProjectionParameter p = projection.GetParameter(parameter);
			return p == null ? defaultValue : p.Value;
		}

		/// <summary>
		/// VERT_CS["",VERT_DATUM["Ellipsoid",2002],UNIT["Meters",1],...]: false for any datum other
		/// than ellipsoidal heights (2002), which would need a geoid model.
		/// </summary>
		static bool ParseVertical(string node, ref string datum, ref double metersPerUnit)
		{
			List<string> elements = Elements(node);
			if (elements == null)
				return false;
			foreach (string element in elements)
			{
				List<string> values = Elements(element);
				if (Keyword(element) == "VERT_DATUM" && values != null)
				{
					datum = Unquote(values[0]);
					if (string.Compare(datum, ELLIPSOID, StringComparison.OrdinalIgnoreCase) != 0
						&& (values.Count < 2 || values[1] != "2002"))
						return false;
				}
				else if (Keyword(element) == "UNIT" && values != null && values.Count > 1)
				{
					if (!double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out metersPerUnit)
						|| metersPerUnit <= 0)
						return false;
				}
			}
			return true;
		}

		static string Keyword(string node)
		{
			int open = node.IndexOf('[');
			return open < 0 ? "" : node.Substring(0, open).Trim().ToUpperInvariant();
		}

		/// <summary>
		/// The comma-separated elements of KEYWORD[...] at its own level; null if the brackets or
		/// quotes do not close.
		/// </summary>
		static List<string> Elements(string node)
		{
			int open = node.IndexOf('[');
			if (open < 0)
				return null;
			List<string> elements = new List<string>();
			int depth = 0, start = open + 1;
			bool quoted = false;
			for (int i = start; i < node.Length; i++)
			{
				char c = node[i];
				if (c == '"')
					quoted = !quoted;
				else if (quoted)
					continue;
				else if (c == '[')
					depth++;
				else if (c == ']' && depth > 0)
					depth--;
				else if ((c == ',' || c == ']') && depth == 0)
				{
					elements.Add(node.Substring(start, i - start).Trim());
					start = i + 1;
					if (c == ']')
						return node.Substring(start).Trim().Length == 0 ? elements : null;
				}
			}
			return null;
		}

		static string Unquote(string value)
		{
			return value.Trim().Trim('"');
		}

		static bool Same(double a, double b)
		{
			return Math.Abs(a - b) <= 1e-9 * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
		}

		static bool Finite(double a, double b, double c)
		{
			return !double.IsNaN(a) && !double.IsInfinity(a) && !double.IsNaN(b) && !double.IsInfinity(b)
				&& !double.IsNaN(c) && !double.IsInfinity(c);
		}
	}

	public class MCoordSystemEx : MCoordSystem, IDisposable
	{
		public void Dispose()
		{
			Clear();
		}
	}
}
