using System;
using MapData;
using Xunit;

namespace Tests.MapData
{
	/// <summary>
	/// Lengths, perimeters and areas as the measuring tool and the length and area fields take
	/// them: plane coordinates in metres, lat/lon in radians on the WGS 84 ellipsoid.
	/// </summary>
	public class AreameterTests
	{
		[Theory]
		[InlineData(false, 10000.0)]
		[InlineData(true, -10000.0)]
		public void PlaneSquareOfHundredMetres(bool clockwise, double expectedArea)
		{
			double[] xs = clockwise ? new[] { 0.0, 0.0, 100.0, 100.0 } : new[] { 0.0, 100.0, 100.0, 0.0 };
			double[] ys = clockwise ? new[] { 0.0, 100.0, 100.0, 0.0 } : new[] { 0.0, 0.0, 100.0, 100.0 };
			Areameter areameter = new Areameter();
			areameter.Step(5000.0, 5000.0, false);
			areameter.Reset();

			for (int i = 0; i < 4; i++)
				areameter.Step(ys[i], xs[i], false);

			Assert.Equal(300.0, areameter.GetLength(), 9);
			Assert.Equal(400.0, areameter.GetPerimeter(), 9);
			Assert.Equal(expectedArea, areameter.GetArea(), 9);
		}

		[Fact]
		public void SmallLatLonSquareMatchesTheEllipsoid()
		{
			const double a = 6378137.0;
			const double e2 = 0.00669437999014;
			double degree = Math.PI / 180;
			double lat1 = 45 * degree, lat2 = 45.001 * degree, lon1 = 7 * degree, lon2 = 7.001 * degree;
			Areameter areameter = new Areameter();

			areameter.Step(lat1, lon1, true);
			areameter.Step(lat1, lon2, true);
			areameter.Step(lat2, lon2, true);
			areameter.Step(lat2, lon1, true);

			// Meridian and prime vertical radii of curvature: for so small a square the area is
			// M N cos(lat) dlat dlon at the mid latitude, and the sides are meridian and parallel
			// arcs.
			Func<double, double> m = lat => a * (1 - e2) / Math.Pow(1 - e2 * Math.Sin(lat) * Math.Sin(lat), 1.5);
			Func<double, double> n = lat => a / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
			double mid = (lat1 + lat2) / 2;
			double area = m(mid) * n(mid) * Math.Cos(mid) * (lat2 - lat1) * (lon2 - lon1);
			double perimeter = 2 * m(mid) * (lat2 - lat1) + (n(lat1) * Math.Cos(lat1) + n(lat2) * Math.Cos(lat2)) * (lon2 - lon1);

			Assert.Equal(area, areameter.GetArea(), 3);
			Assert.Equal(perimeter, areameter.GetPerimeter(), 3);
			Assert.Equal(perimeter - m(mid) * (lat2 - lat1), areameter.GetLength(), 3);
		}
	}
}
