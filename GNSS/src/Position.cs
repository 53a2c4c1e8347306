/*
 * Plain x, y, z value with a straight-line distance in the coordinates' own units, without the
 * unit handling of Application.GetDistanceInMeters.
 */
using System;

namespace GNSS
{
	public struct Position
	{
		public double x;
		public double y;
		public double z;

		public static readonly Position UnknownPosition = new Position(0,0,0);

		public Position(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// A real point at the origin also reports unknown.
		/// </summary>
		public bool IsUnknownPosition {get {return x==UnknownPosition.x && y==UnknownPosition.y && z==UnknownPosition.z;}}

		public double GetDistance(Position other)
		{
			double dx = other.x - x;
			double dy = other.y - y;
			double dz = other.z - z;

			return Math.Sqrt(dx*dx + dy*dy + dz*dz);
		}

	}
}
