using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Tests.GppProxy
{
	/// <summary>
	/// Writes small RINEX 2.11 GPS files for tests: a navigation file with broadcast ephemerides of
	/// a 24-satellite constellation and an observation file (C1 L1 P2 L2) simulated from them for a
	/// receiver at a given ECEF position. No ionosphere, clocks or noise, and the same troposphere at
	/// any height, so two receivers written with the same start form an exact baseline; carrier
	/// phases carry integer ambiguities.
	/// Times are GPS time.
	/// </summary>
	public static class RinexSimulator
	{
		const double C = 299792458.0, Mu = 3.986005e14, OmegaE = 7.2921151467e-5;
		const double SqrtA = 5153.79589, Incl = 0.95993108859688125; // 55 degrees
		static readonly double[] Lambda = { C / 1575.42e6, C / 1227.60e6 };
		static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6);
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		/// <summary>Writes the observation and navigation files of one receiver; the marker name is
		/// the first four characters of the observation file name.</summary>
		public static void Write(string obsFile, string navFile, double x, double y, double z,
			DateTime start, TimeSpan duration, double interval = 10.0)
		{
			double t0 = (start - GpsEpoch).TotalSeconds;
			int week = (int)(t0 / 604800);
			double toe = t0 - week * 604800.0;
			WriteNav(navFile, start, week, toe);

			StringBuilder o = new StringBuilder();
			Header(o, "     2.11           OBSERVATION DATA    G (GPS)", "RINEX VERSION / TYPE");
			Header(o, Path.GetFileName(obsFile).Substring(0, 4).ToUpperInvariant(), "MARKER NAME");
			Header(o, string.Format(Inv, "{0,14:0.0000}{1,14:0.0000}{2,14:0.0000}", x, y, z), "APPROX POSITION XYZ");
			Header(o, "        0.0000        0.0000        0.0000", "ANTENNA: DELTA H/E/N");
			Header(o, "     1     1", "WAVELENGTH FACT L1/2");
			Header(o, "     4    C1    L1    P2    L2", "# / TYPES OF OBSERV");
			Header(o, string.Format(Inv, "{0,10:0.000}", interval), "INTERVAL");
			Header(o, start.ToString("  yyyy    MM    dd    HH    mm", Inv) + string.Format(Inv, "{0,13:0.0000000}     GPS", start.Second), "TIME OF FIRST OBS");
			Header(o, "", "END OF HEADER");
			// Ambiguities differ per receiver and satellite, and stay constant (no cycle slips).
			Random random = new Random((int)(x + y + z));
			int[] ambiguity = new int[48];
			for (int i = 0; i < ambiguity.Length; i++)
			{
				ambiguity[i] = random.Next(-5000000, 5000000);
			}
			for (double dt = 0; dt < duration.TotalSeconds + 1e-6; dt += interval)
			{
				StringBuilder sats = new StringBuilder(), data = new StringBuilder();
				int count = 0;
				for (int prn = 1; prn <= 24; prn++)
				{
					double range = Range(prn, toe, toe + dt, x, y, z);
					if (range > 0)
					{
						count++;
						sats.AppendFormat(Inv, "G{0:00}", prn);
						data.AppendFormat(Inv, "{0,14:0.000}  {1,14:0.000}  {0,14:0.000}  {2,14:0.000}  \n", range,
							range / Lambda[0] + ambiguity[prn], range / Lambda[1] + ambiguity[24 + prn]);
					}
				}
				string satList = sats.ToString();
				o.Append(start.AddSeconds(dt).ToString(" yy MM dd HH mm", Inv).Replace(" 0", "  "));
				o.AppendFormat(Inv, "{0,11:0.0000000}  0{1,3}{2}\n", start.AddSeconds(dt).Second, count, satList.Substring(0, Math.Min(36, satList.Length)));
				for (int i = 36; i < satList.Length; i += 36)
				{
					o.Append(' ', 32).Append(satList.Substring(i, Math.Min(36, satList.Length - i))).Append('\n');
				}
				o.Append(data);
			}
			File.WriteAllText(obsFile, o.ToString());
		}

		static void Header(StringBuilder sb, string content, string label)
		{
			sb.Append(content.PadRight(60)).Append(label).Append('\n');
		}

		/// <summary>Orbit elements of a satellite: six planes of four, circular, one toe for all.</summary>
		static void Elements(int prn, out double omega0, out double m0)
		{
			int plane = (prn - 1) / 4, slot = (prn - 1) % 4;
			omega0 = plane * Math.PI / 3;
			m0 = slot * Math.PI / 2 + plane * Math.PI / 12;
		}

		static void WriteNav(string navFile, DateTime toc, int week, double toe)
		{
			StringBuilder n = new StringBuilder();
			Header(n, "     2.11           N: GPS NAV DATA", "RINEX VERSION / TYPE");
			Header(n, "", "END OF HEADER");
			for (int prn = 1; prn <= 24; prn++)
			{
				double omega0, m0;
				Elements(prn, out omega0, out m0);
				n.AppendFormat(Inv, "{0,2}", prn).Append(toc.ToString(" yy MM dd HH mm", Inv).Replace(" 0", "  "));
				n.AppendFormat(Inv, "{0,5:0.0}", toc.Second).Append(D(0)).Append(D(0)).Append(D(0)).Append('\n');
				double[] orbit = { 1, 0, 0, m0, 0, 0, 0, SqrtA, toe, 0, omega0, 0, Incl, 0, 0, 0, 0, 1, week, 0, 2, 0, 0, 1, toe, 4 };
				for (int i = 0; i < orbit.Length; i += 4)
				{
					n.Append("   ");
					for (int j = i; j < Math.Min(i + 4, orbit.Length); j++)
					{
						n.Append(D(orbit[j]));
					}
					n.Append('\n');
				}
			}
			File.WriteAllText(navFile, n.ToString());
		}

		static string D(double v)
		{
			return v.ToString("0.000000000000E+00", Inv).Replace('E', 'D').PadLeft(19);
		}

		/// <summary>Satellite ECEF position at GPS time t (seconds of the toe's week), from the
		/// broadcast elements with zero eccentricity, perturbations and node rate.</summary>
		static void Position(int prn, double toe, double t, out double x, out double y, out double z)
		{
			double omega0, m0;
			Elements(prn, out omega0, out m0);
			double a = SqrtA * SqrtA, tk = t - toe;
			double u = m0 + Math.Sqrt(Mu / (a * a * a)) * tk;
			double node = omega0 - OmegaE * (tk + toe);
			double xp = a * Math.Cos(u), yp = a * Math.Sin(u);
			x = xp * Math.Cos(node) - yp * Math.Cos(Incl) * Math.Sin(node);
			y = xp * Math.Sin(node) + yp * Math.Cos(Incl) * Math.Cos(node);
			z = yp * Math.Sin(Incl);
		}

		/// <summary>Range at reception time t, with light time, earth rotation and a troposphere of
		/// 2.3 m at the zenith, or 0 when the satellite is below 10 degrees.</summary>
		static double Range(int prn, double toe, double t, double rx, double ry, double rz)
		{
			double tau = 0.075, dx = 0, dy = 0, dz = 0;
			for (int i = 0; i < 4; i++)
			{
				double sx, sy, sz;
				Position(prn, toe, t - tau, out sx, out sy, out sz);
				double w = OmegaE * tau;
				dx = sx * Math.Cos(w) + sy * Math.Sin(w) - rx;
				dy = -sx * Math.Sin(w) + sy * Math.Cos(w) - ry;
				dz = sz - rz;
				tau = Math.Sqrt(dx * dx + dy * dy + dz * dz) / C;
			}
			double sinElevation = (dx * rx + dy * ry + dz * rz) / Math.Sqrt(rx * rx + ry * ry + rz * rz) / (tau * C);
			return sinElevation > Math.Sin(10 * Math.PI / 180) ? tau * C + 2.3 / sinElevation : 0;
		}
	}
}
