// Stand-in for the differential processor of the native GNSS engine that GppProxy wraps (a native
// library that is not in the repository). It hands the base and rover RINEX files, with the RINEX
// navigation files beside them, to RTKLIB's rnx2rtkp (Debian package rtklib) and turns each epoch of
// its solution into a DGPSSolution: rover ECEF, delta to the base, sigmas and correlations,
// satellites and the PDOP of the satellites used (from rnx2rtkp's residual output).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GppProxy
{
	internal sealed unsafe class DifferentialProcess : IDisposable
	{
		const int Base = 0, Rover = 1;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6);
		const string NavLetters = "nghlpbcq";

		/// <summary>The engine's settings folder; rnx2rtkp is given its options on the command line.</summary>
		public string ProgramPath;
		public readonly string[] RawFiles = new string[2];
		public bool RoverMoving = true;
		public int BaseSite = -1;
		public double[] BaseCoord;
		public readonly Dictionary<int, double[]> KnownCoord = new Dictionary<int, double[]>();
		/// <summary>Start and stop of the processing window in GPS seconds; 0 when unset.</summary>
		public double Start, Stop;
		public volatile int Status;
		public readonly List<DGPSSolution> Solutions = new List<DGPSSolution>();
		public int NextSolution;
		public DGPSSolution* Current = (DGPSSolution*)Marshal.AllocHGlobal(sizeof(DGPSSolution));

		public void Dispose()
		{
			Marshal.FreeHGlobal((IntPtr)Current);
			Current = null;
		}

		public bool Run()
		{
			Solutions.Clear();
			NextSolution = 0;
			List<string> navFiles = new List<string>();
			foreach (string obsFile in RawFiles)
			{
				if (obsFile == null || !File.Exists(obsFile))
				{
					return false;
				}
				navFiles.AddRange(NavFiles(obsFile));
			}
			if (navFiles.Count == 0)
			{
				return false;
			}
			double[] basePos = BaseCoord;
			if (basePos == null)
			{
				KnownCoord.TryGetValue(BaseSite, out basePos);
			}
			string output = Path.GetTempFileName();
			try
			{
				StringBuilder args = new StringBuilder(RoverMoving ? "-p 2" : "-p 3");
				args.Append(" -e -y 2 -o ").Append(Quote(output));
				if (basePos != null)
				{
					args.AppendFormat(Inv, " -r {0:0.0000} {1:0.0000} {2:0.0000}", basePos[0], basePos[1], basePos[2]);
				}
				if (Start > 0 && Stop > 0)
				{
					args.Append(" -ts ").Append(GpsEpoch.AddSeconds(Start).ToString("yyyy/MM/dd HH:mm:ss.fff", Inv));
					args.Append(" -te ").Append(GpsEpoch.AddSeconds(Stop).ToString("yyyy/MM/dd HH:mm:ss.fff", Inv));
				}
				args.Append(' ').Append(Quote(RawFiles[Rover])).Append(' ').Append(Quote(RawFiles[Base]));
				foreach (string navFile in navFiles)
				{
					args.Append(' ').Append(Quote(navFile));
				}
				if (!Rnx2rtkp(args.ToString()))
				{
					return false;
				}
				ReadSolutions(output, ReadPdops(output + ".stat"));
				Status = 100;
				return true;
			}
			finally
			{
				File.Delete(output);
				File.Delete(output + ".stat");
			}
		}

		/// <summary>The RINEX navigation files of an observation file: its name without the engine's
		/// leading Q, with the last letter of the extension replaced (.24o: .24n, .24g ...).</summary>
		static List<string> NavFiles(string obsFile)
		{
			List<string> navFiles = new List<string>();
			string name = Path.GetFileNameWithoutExtension(obsFile), ext = Path.GetExtension(obsFile);
			if (name.StartsWith("Q") && name.Length > 1)
			{
				name = name.Substring(1);
			}
			foreach (char letter in NavLetters)
			{
				foreach (char c in new char[] { letter, char.ToUpperInvariant(letter) })
				{
					string navFile = Path.Combine(Path.GetDirectoryName(obsFile), name + ext.Substring(0, ext.Length - 1) + c);
					if (ext.Length > 1 && File.Exists(navFile) && !navFiles.Contains(navFile))
					{
						navFiles.Add(navFile);
					}
				}
			}
			return navFiles;
		}

		static string Quote(string path)
		{
			return "\"" + path + "\"";
		}

		/// <summary>Runs rnx2rtkp and follows its progress lines ("processing : 2024/03/05 10:00:10 Q=1").</summary>
		bool Rnx2rtkp(string args)
		{
			ProcessStartInfo start = new ProcessStartInfo("rnx2rtkp", args);
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			using (Process process = Process.Start(start))
			{
				StringBuilder line = new StringBuilder();
				int c;
				while ((c = process.StandardError.Read()) >= 0)
				{
					if (c != '\r' && c != '\n')
					{
						line.Append((char)c);
						continue;
					}
					DateTime time;
					string text = line.ToString().Trim();
					if (Stop > Start && text.StartsWith("processing : ") && text.Length >= 32
						&& DateTime.TryParseExact(text.Substring(13, 19), "yyyy/MM/dd HH:mm:ss", Inv, DateTimeStyles.None, out time))
					{
						Status = (int)Math.Max(0, Math.Min(99, 100 * ((time - GpsEpoch).TotalSeconds - Start) / (Stop - Start)));
					}
					line.Length = 0;
				}
				process.WaitForExit();
				return process.ExitCode == 0;
			}
		}

		/// <summary>Solutions of the .pos file, fixed or float only. Columns: week, seconds, x, y, z,
		/// Q, ns, sdx, sdy, sdz, sdxy, sdyz, sdzx (signed roots of the covariances), age, ratio.</summary>
		void ReadSolutions(string posFile, Dictionary<double, double> pdops)
		{
			double[] refPos = new double[3];
			foreach (string line in File.ReadAllLines(posFile))
			{
				string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (line.StartsWith("% ref pos") && f.Length >= 7)
				{
					refPos = new double[] { Num(f[4]), Num(f[5]), Num(f[6]) };
				}
				if (line.StartsWith("%") || f.Length < 13 || (f[5] != "1" && f[5] != "2"))
				{
					continue;
				}
				DGPSSolution s = new DGPSSolution();
				s.Week = int.Parse(f[0], Inv);
				s.SecOfWeek = Num(f[1]);
				s.X = Num(f[2]);
				s.Y = Num(f[3]);
				s.Z = Num(f[4]);
				s.DeltaX = s.X - refPos[0];
				s.DeltaY = s.Y - refPos[1];
				s.DeltaZ = s.Z - refPos[2];
				s.Status = int.Parse(f[5], Inv);
				s.Fixed = s.Status == 1 ? 1 : 0;
				s.Sats = int.Parse(f[6], Inv);
				s.ErrorX = Num(f[7]);
				s.ErrorY = Num(f[8]);
				s.ErrorZ = Num(f[9]);
				s.CorrelXY = Correlation(Num(f[10]), s.ErrorX, s.ErrorY);
				s.CorrelYZ = Correlation(Num(f[11]), s.ErrorY, s.ErrorZ);
				s.CorrelXZ = Correlation(Num(f[12]), s.ErrorZ, s.ErrorX);
				pdops.TryGetValue(Math.Round(s.Week * 604800.0 + s.SecOfWeek, 3), out s.PDOP);
				// One epoch: it spans no time.
				s.Epoch = 1;
				Solutions.Add(s);
			}
		}

		static double Num(string text)
		{
			return double.Parse(text, Inv);
		}

		static double Correlation(double signedRoot, double sd1, double sd2)
		{
			return sd1 > 0 && sd2 > 0 ? Math.Sign(signedRoot) * signedRoot * signedRoot / (sd1 * sd2) : 0.0;
		}

		/// <summary>PDOP per epoch from the azimuth and elevation of the satellites used, in the
		/// $SAT lines of the residual file: $SAT,week,tow,sat,frq,az,el,resp,resc,vsat,...</summary>
		static Dictionary<double, double> ReadPdops(string statFile)
		{
			Dictionary<double, List<double[]>> directions = new Dictionary<double, List<double[]>>();
			foreach (string line in File.Exists(statFile) ? File.ReadAllLines(statFile) : new string[0])
			{
				string[] f = line.Split(',');
				if (f[0] != "$SAT" || f.Length < 10 || f[4] != "1" || f[9] != "1")
				{
					continue;
				}
				double time = Math.Round(int.Parse(f[1], Inv) * 604800.0 + Num(f[2]), 3);
				double az = Num(f[5]) * Math.PI / 180, el = Num(f[6]) * Math.PI / 180;
				if (!directions.ContainsKey(time))
				{
					directions[time] = new List<double[]>();
				}
				directions[time].Add(new double[] { Math.Cos(el) * Math.Sin(az), Math.Cos(el) * Math.Cos(az), Math.Sin(el), 1 });
			}
			Dictionary<double, double> pdops = new Dictionary<double, double>();
			foreach (KeyValuePair<double, List<double[]>> epoch in directions)
			{
				double pdop = Pdop(epoch.Value);
				if (pdop > 0)
				{
					pdops[epoch.Key] = pdop;
				}
			}
			return pdops;
		}

		/// <summary>Square root of the position terms of inv(GᵀG), by Gauss-Jordan; 0 when singular.</summary>
		static double Pdop(List<double[]> g)
		{
			double[,] a = new double[4, 8];
			for (int i = 0; i < 4; i++)
			{
				a[i, 4 + i] = 1;
				for (int j = 0; j < 4; j++)
				{
					foreach (double[] row in g)
					{
						a[i, j] += row[i] * row[j];
					}
				}
			}
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int r = col + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
					{
						pivot = r;
					}
				}
				if (Math.Abs(a[pivot, col]) < 1e-12)
				{
					return 0.0;
				}
				for (int j = 0; j < 8; j++)
				{
					double t = a[col, j];
					a[col, j] = a[pivot, j];
					a[pivot, j] = t;
				}
				double p = a[col, col];
				for (int j = 0; j < 8; j++)
				{
					a[col, j] /= p;
				}
				for (int r = 0; r < 4; r++)
				{
					double factor = a[r, col];
					for (int j = 0; j < 8 && r != col; j++)
					{
						a[r, j] -= factor * a[col, j];
					}
				}
			}
			return Math.Sqrt(a[0, 4] + a[1, 5] + a[2, 6]);
		}
	}

	internal static unsafe partial class NativeMethods
	{
		public static void DGPSProcessSetProgramPath(DGPSProcess* process, sbyte* path)
		{
			GppEngine.Get<DifferentialProcess>(process).ProgramPath = GppEngine.Text(path);
		}

		public static void DGPSProcessSetRawFilePath(DGPSProcess* process, int receiver, sbyte* path)
		{
			GppEngine.Get<DifferentialProcess>(process).RawFiles[receiver] = GppEngine.Text(path);
		}

		/// <summary>A static rover is processed in static mode, a moving one epoch by epoch; the
		/// base's first site is the one whose known coordinates serve when no base coordinates are set.
		/// Antenna heights are not applied (the program gives 0).</summary>
		public static void DGPSProcessSetObsInfo(DGPSProcess* process, int receiver, int week, double secOfWeek, bool isMoving, int siteId, double antHeight)
		{
			DifferentialProcess proc = GppEngine.Get<DifferentialProcess>(process);
			if (receiver == 1)
			{
				proc.RoverMoving = isMoving;
			}
			else if (proc.BaseSite < 0)
			{
				proc.BaseSite = siteId;
			}
		}

		public static void DGPSProcessSetBaseSiteCoord(DGPSProcess* process, double x, double y, double z)
		{
			GppEngine.Get<DifferentialProcess>(process).BaseCoord = new double[] { x, y, z };
		}

		public static void DGPSProcessSetKnownSiteCoord(DGPSProcess* process, int site, double x, double y, double z)
		{
			GppEngine.Get<DifferentialProcess>(process).KnownCoord[site] = new double[] { x, y, z };
		}

		public static void DGPSProcessSetStartTime(DGPSProcess* process, int week, double secOfWeek)
		{
			GppEngine.Get<DifferentialProcess>(process).Start = week * 604800.0 + secOfWeek;
		}

		public static void DGPSProcessSetStopTime(DGPSProcess* process, int week, double secOfWeek)
		{
			GppEngine.Get<DifferentialProcess>(process).Stop = week * 604800.0 + secOfWeek;
		}

		public static int DGPSProcessGetStatus(DGPSProcess* process)
		{
			return GppEngine.Get<DifferentialProcess>(process).Status;
		}

		/// <summary>The next solution, in memory that stays valid until the next call, or null.</summary>
		public static DGPSSolution* DGPSProcessGetSolution(DGPSProcess* process)
		{
			DifferentialProcess proc = GppEngine.Get<DifferentialProcess>(process);
			if (proc.NextSolution >= proc.Solutions.Count)
			{
				return null;
			}
			*proc.Current = proc.Solutions[proc.NextSolution++];
			return proc.Current;
		}
	}
}
