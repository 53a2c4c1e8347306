// Stand-in for the raw-file reader of the native GNSS engine that GppProxy wraps (a native library
// that is not in the repository). The engine's raw format is a RINEX observation file (2.x or 3.x):
// the header gives the approximate position and the observation types, the epochs give the begin and
// end time and the systems present.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace GppProxy
{
	internal sealed unsafe class RawFile : IDisposable
	{
		// MRawFileType values of observation files, and the header record of MGpsDescriptorFields.
		const int ObsFile = 6, ExtObsFile = 14, QuarkFile = 16, ApproxPositionRecord = 0x800;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly DateTime GpsEpoch = new DateTime(1980, 1, 6);

		public int FileType;
		public string FileName;
		public bool DualFreq;
		public GpsTime* Times = (GpsTime*)Marshal.AllocHGlobal(2 * sizeof(GpsTime));
		public GpsDescriptorRecords* Header = (GpsDescriptorRecords*)Marshal.AllocHGlobal(sizeof(GpsDescriptorRecords));

		public RawFile()
		{
			Clear();
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal((IntPtr)Times);
			Marshal.FreeHGlobal((IntPtr)Header);
		}

		void Clear()
		{
			int* words = (int*)Header;
			for (int i = 0; i < sizeof(GpsDescriptorRecords) / 4; i++)
			{
				words[i] = 0;
			}
			Times[0] = Times[1] = default(GpsTime);
			DualFreq = false;
		}

		/// <summary>True for a file whose first line is the header record of RINEX observation data.</summary>
		public static bool IsObservation(string file)
		{
			try
			{
				using (StreamReader reader = new StreamReader(file))
				{
					return IsObservationHeader(reader.ReadLine());
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		static bool IsObservationHeader(string line)
		{
			return line != null && line.Length > 60 && line.Substring(60).StartsWith("RINEX VERSION / TYPE") && line[20] == 'O';
		}

		/// <summary>Reads the header and scans the epochs; false when the file is not a RINEX
		/// observation file or holds no epoch.</summary>
		public bool Open()
		{
			Clear();
			if (FileType != ObsFile && FileType != ExtObsFile && FileType != QuarkFile)
			{
				return false;
			}
			try
			{
				using (StreamReader reader = new StreamReader(FileName))
				{
					return Read(reader);
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		bool Read(StreamReader reader)
		{
			string line = reader.ReadLine();
			if (!IsObservationHeader(line))
			{
				return false;
			}
			bool version3 = double.Parse(line.Substring(0, 9), Inv) >= 3.0;
			int types = 0;
			while ((line = reader.ReadLine()) != null && !line.Substring(Math.Min(60, line.Length)).StartsWith("END OF HEADER"))
			{
				string label = line.Length > 60 ? line.Substring(60) : "";
				if (label.StartsWith("APPROX POSITION XYZ"))
				{
					Header->X = double.Parse(line.Substring(0, 14), Inv);
					Header->Y = double.Parse(line.Substring(14, 14), Inv);
					Header->Z = double.Parse(line.Substring(28, 14), Inv);
					// Receivers that know no position write zeros.
					if (Header->X != 0.0 || Header->Y != 0.0 || Header->Z != 0.0)
					{
						Header->Fields |= ApproxPositionRecord;
					}
				}
				else if (label.StartsWith("# / TYPES OF OBSERV") || label.StartsWith("SYS / # / OBS TYPES"))
				{
					if (!version3 && line.Substring(0, 6).Trim().Length > 0)
					{
						types = int.Parse(line.Substring(0, 6), Inv);
					}
					DualFreq |= line.Substring(0, 60).Contains(" L2");
				}
			}
			List<double> epochs = new List<double>();
			HashSet<char> systems = new HashSet<char>();
			while ((line = reader.ReadLine()) != null)
			{
				if (version3 ? !line.StartsWith(">") : line.Trim().Length == 0)
				{
					continue;
				}
				int offset = version3 ? 1 : 0;
				char flag = line[28 + 3 * offset];
				int count = int.Parse(line.Substring(29 + 3 * offset, 3), Inv);
				// Flags 2 to 5 carry header records in place of observations.
				if (flag >= '2' && flag <= '5')
				{
					Skip(reader, count);
					continue;
				}
				string[] date = line.Substring(offset, 26 + 2 * offset).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				int year = int.Parse(date[0], Inv);
				year = year < 80 ? 2000 + year : year < 100 ? 1900 + year : year;
				epochs.Add((new DateTime(year, int.Parse(date[1], Inv), int.Parse(date[2], Inv)) - GpsEpoch).TotalSeconds
					+ int.Parse(date[3], Inv) * 3600 + int.Parse(date[4], Inv) * 60 + double.Parse(date[5], Inv));
				for (int i = 0; i < count; i++)
				{
					if (version3)
					{
						line = reader.ReadLine();
						systems.Add(line[0]);
						continue;
					}
					if (i > 0 && i % 12 == 0)
					{
						line = reader.ReadLine();
					}
					systems.Add(line[32 + 3 * (i % 12)] == ' ' ? 'G' : line[32 + 3 * (i % 12)]);
				}
				if (!version3)
				{
					Skip(reader, count * ((types + 4) / 5));
				}
			}
			foreach (char system in systems)
			{
				if (Header->NumSystems < GpsDescriptorRecords.MaxSystems)
				{
					Header->Systems[Header->NumSystems++] = (sbyte)system;
				}
			}
			if (epochs.Count == 0)
			{
				return false;
			}
			SetTime(Times, epochs[0]);
			SetTime(Times + 1, epochs[epochs.Count - 1]);
			return true;
		}

		static void Skip(StreamReader reader, int lines)
		{
			for (int i = 0; i < lines; i++)
			{
				reader.ReadLine();
			}
		}

		static void SetTime(GpsTime* time, double seconds)
		{
			time->Week = (int)(seconds / 604800.0);
			time->Sec = seconds - time->Week * 604800.0;
		}
	}

	internal static unsafe partial class NativeMethods
	{
		public static void RawFileSetFileName(GpsRawFile* rawFile, int type, sbyte* fileName)
		{
			RawFile file = GppEngine.Get<RawFile>(rawFile);
			file.FileType = type;
			file.FileName = GppEngine.Text(fileName);
		}

		public static bool RawFileOpen(GpsRawFile* rawFile)
		{
			return GppEngine.Get<RawFile>(rawFile).Open();
		}

		public static GpsTime* RawFileBegTime(GpsRawFile* rawFile)
		{
			return GppEngine.Get<RawFile>(rawFile).Times;
		}

		public static GpsTime* RawFileEndTime(GpsRawFile* rawFile)
		{
			return GppEngine.Get<RawFile>(rawFile).Times + 1;
		}

		public static bool RawFileIsDualFreq(GpsRawFile* rawFile)
		{
			return GppEngine.Get<RawFile>(rawFile).DualFreq;
		}

		public static GpsDescriptorRecords* RawFileHeader(GpsRawFile* rawFile)
		{
			return GppEngine.Get<RawFile>(rawFile).Header;
		}

		/// <summary>Open reads the file in one pass and closes it, so nothing stays open.</summary>
		public static void RawFileClose(GpsRawFile* rawFile)
		{
		}
	}
}
