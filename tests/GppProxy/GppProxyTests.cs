/*
 * Runs the GppProxy engine wrappers end to end on simulated observations. Each test gets its own
 * temporary folder holding RINEX observation and navigation files of a static base and a rover,
 * written by RinexSimulator in the constructor and deleted in Dispose. Conversions and processing
 * run asynchronously, so every StartAsync is followed by Wait polling the completion code, where 0
 * means success and 1 failure. Converted Q files then feed the header checks through MGpsRawFile
 * and the baseline processing through MDGPSProcess, whose solutions are compared with the known
 * geometry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GNSS;
using GppProxy;
using Xunit;

namespace Tests.GppProxy
{
	/// <summary>
	/// The engine wrappers as RawDataFile imports raw data (format checks, conversion to the Q file,
	/// Q header) and as PostProcessing.ProcessBaseline processes a base and a rover.
	/// </summary>
	public class GppProxyTests : IDisposable
	{
		// Base at 45.2 N, 5.7 E, 250 m; rover 300 m east of it.
		const double BaseX = 4479763.018, BaseY = 447139.793, BaseZ = 4503215.022;
		/// <summary>
		/// East at longitude λ is (-sin λ, cos λ, 0) in geocentric axes, so moving 300 m east
		/// changes X by -300 sin 5.7°, Y by +300 cos 5.7° and leaves Z.
		/// </summary>
		static readonly double RoverX = BaseX - Math.Sin(5.7 * Math.PI / 180) * 300, RoverY = BaseY + Math.Cos(5.7 * Math.PI / 180) * 300, RoverZ = BaseZ;
		static readonly DateTime Start = new DateTime(2024, 3, 5, 10, 0, 0);
		static readonly TimeSpan Duration = TimeSpan.FromMinutes(5);

		/// <summary>
		/// A GUID in the name keeps separate runs from sharing files.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "GppProxyTests-" + Guid.NewGuid().ToString("N"));
		readonly string baseObs, roverObs;

		public GppProxyTests()
		{
			Directory.CreateDirectory(folder);
			baseObs = Path.Combine(folder, "base0650.24o");
			roverObs = Path.Combine(folder, "rove0650.24o");
			RinexSimulator.Write(baseObs, Path.Combine(folder, "base0650.24n"), BaseX, BaseY, BaseZ, Start, Duration);
			RinexSimulator.Write(roverObs, Path.Combine(folder, "rove0650.24n"), RoverX, RoverY, RoverZ, Start, Duration);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>Polls a completion code like the program does, but gives up after 30 s.</summary>
		static int Wait(Func<int> completCode)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// A negative code means still running; after 30 s the last code is returned anyway,
			// still negative, so the caller's assert fails instead of hanging.
			while (completCode() < 0 && watch.Elapsed.TotalSeconds < 30)
			{
				Thread.Sleep(5);
			}
			return completCode();
		}

		/// <summary>RawDataFile.RinexToQuark: the converter names the output.</summary>
		static int ConvertRinex(string rinexFile, out string qFile)
		{
			MGeneralFormatConverter cov = new MGeneralFormatConverter();
			cov.SetFromFileType(MRawDataType.M_RINEX_FILE);
			cov.SetToFileType(MRawDataType.M_QUARK_RAW_FILE);
			// An empty output name leaves the converter to choose it, and GetAtInputOutput reads
			// the chosen name back.
			cov.AddInputOutput(rinexFile, "");
			cov.StartAsync();
			int ret = Wait(cov.GetCompletCode);
			string fromFile;
			cov.GetAtInputOutput(0, out fromFile, out qFile);
			return ret;
		}

		[Theory]
		[InlineData("base0650.24o", 1)]
		[InlineData("notes.txt", -1)]
		public void FormatChecksFindRinexAndNothingInOtherFiles(string name, int expectedCheck)
		{
			string path = Path.Combine(folder, name);
			if (!File.Exists(path))
			{
				File.WriteAllText(path, "Field notes, not GNSS data\n");
			}
			// RawDataFile.GetRawDataFileFormat's order; the first check returning 0 names the format.
			Func<string, int>[] checks = { Gpp.MCheckBfile, Gpp.MCheckObsFileExt, Gpp.MCheckQuarkfile, Gpp.MCheckSirffile, Gpp.MCheckPromarkfile };
			// FindIndex gives the position of the first check returning 0, or -1 when none does:
			// the .24o file must be found by the second check, MCheckObsFileExt, and the text file
			// by none.
			Assert.Equal(expectedCheck, Array.FindIndex(checks, check => check(path) == 0));
		}

		[Fact]
		public void RinexConvertsToQFileWhoseNameGivesTheSite()
		{
			string qFile;
			Assert.Equal(0, ConvertRinex(baseObs, out qFile));
			Assert.True(File.Exists(qFile));
			// RawDataFile.StationName: characters 1-4 of the Q name.
			Assert.Equal("base", Path.GetFileNameWithoutExtension(qFile).Substring(1, 4));
		}

		[Fact]
		public void ConversionOfUndecodableFormatEndsWithFailureCode()
		{
			// RawDataFile.SirfToQuark, with the output named by the caller.
			string qFile = Path.Combine(folder, "Qase0650.24o");
			MGeneralFormatConverter cov = new MGeneralFormatConverter();
			cov.SetFromFileType(MRawDataType.M_SIRF_FILE);
			cov.SetToFileType(MRawDataType.M_QUARK_RAW_FILE);
			// Six input and output slots with only the first used; feeding RINEX to the SIRF
			// decoder must end with code 1 and no output file.
			cov.AddInputOutputAll(new string[6] { baseObs, null, null, null, null, null }, new string[6] { qFile, null, null, null, null, null });
			cov.StartAsync();
			Assert.Equal(1, Wait(cov.GetCompletCode));
			Assert.False(File.Exists(qFile));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void QHeaderGivesTimesL2SystemsAndPosition(bool mixedRinex3)
		{
			string rinexFile = baseObs;
			if (mixedRinex3)
			{
				// Single frequency GPS, GLONASS and SBAS over 30 s, with no position known.
				rinexFile = Path.Combine(folder, "mixd0650.24o");
				string sats = "G01  20000000.000   105000000.000\nR05  21000000.000   112000000.000\nS20  38000000.000   199000000.000\n";
				// Only C1C and L1C are observed, so the file is single frequency; the R and S
				// satellites mark GLONASS and SBAS, and the zero approximate position must count
				// as no position.
				File.WriteAllText(rinexFile, "     3.04           OBSERVATION DATA    M                   RINEX VERSION / TYPE\n"
					+ "        0.0000        0.0000        0.0000                  APPROX POSITION XYZ\n"
					+ "G    2 C1C L1C                                              SYS / # / OBS TYPES\n"
					+ "R    2 C1C L1C                                              SYS / # / OBS TYPES\n"
					+ "S    2 C1C L1C                                              SYS / # / OBS TYPES\n"
					+ "                                                            END OF HEADER\n"
					+ "> 2024 03 05 10 00  0.0000000  0  3\n" + sats + "> 2024 03 05 10 00 30.0000000  0  3\n" + sats);
			}
			string qFile;
			Assert.Equal(0, ConvertRinex(rinexFile, out qFile));

			// RawDataFile.DoImport
			MGpsRawFile raw = new MGpsRawFile(MGPP_OBJECT_TYPE.M_QUARK_RAW_FILE);
			raw.SetFileName(MRawFileType.M_QUARK_OBS_FILE, qFile);
			Assert.True(raw.Open());
			// The Q header's times must equal the first and last epochs as GPS week and seconds of
			// week: the simulator spans Duration, the hand-written file two epochs 30 s apart.
			GpsTime begin = new GpsTime(Start), end = new GpsTime(Start + (mixedRinex3 ? TimeSpan.FromSeconds(30) : Duration));
			Assert.Equal(new double[] { begin.Week, begin.Time, end.Week, end.Time },
				new double[] { raw.BegTime.Week, raw.BegTime.SecOfWeek, raw.EndTime.Week, raw.EndTime.SecOfWeek });
			Assert.Equal(!mixedRinex3, raw.IsDualFreq);
			MGpsDescriptorRecords descriptor = raw.Header;
			Assert.Equal(mixedRinex3, descriptor.IsGLN);
			Assert.Equal(mixedRinex3, descriptor.IsWASS);
			Assert.Equal(!mixedRinex3, descriptor.ExistDataForField(MGpsDescriptorFields.M_APPROX_POSITION_XYZ));
			if (!mixedRinex3)
			{
				Assert.Equal(new double[] { BaseX, BaseY, BaseZ }, new double[] { descriptor.X, descriptor.Y, descriptor.Z });
			}
			// The raw file is closed and disposed before the test ends, when Dispose deletes the
			// folder.
			raw.Close();
			raw.Dispose();
		}

		/// <summary>PostProcessing.ProcessBaseline's settings for a base and a rover over the whole span.</summary>
		static MDGPSProcess StartProcess(string baseQFile, string roverQFile)
		{
			GpsTime start = new GpsTime(Start), stop = new GpsTime(Start + Duration);
			MDGPSProcess gpp = new MDGPSProcess();
			// The engine settings folder beside the test binaries; the trailing backslash is part
			// of the path passed.
			gpp.SetProgramPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ini.fentera\\"));
			// Receiver 0 takes the base file and the base's known coordinates, receiver 1 the
			// rover marked as moving; the start and stop times bound the processing to the
			// simulated span.
			gpp.SetRawFilePath(MDGpsRcvr.GPP_RCVR0, baseQFile);
			MDGPSObsInfo obsInfo = new MDGPSObsInfo { SiteId = 0, IsMoving = false, Week = start.Week, SecOfWeek = start.Time };
			gpp.SetObsInfo(MDGpsRcvr.GPP_RCVR0, ref obsInfo);
			obsInfo = new MDGPSObsInfo { SiteId = 1, IsMoving = true, Week = stop.Week, SecOfWeek = stop.Time };
			gpp.SetObsInfo(MDGpsRcvr.GPP_RCVR0, ref obsInfo);
			gpp.SetBaseSiteCoord(BaseX, BaseY, BaseZ);
			gpp.SetKnownSiteCoord(0, BaseX, BaseY, BaseZ);
			gpp.SetRawFilePath(MDGpsRcvr.GPP_RCVR1, roverQFile);
			obsInfo = new MDGPSObsInfo { SiteId = 1, IsMoving = true, Week = start.Week, SecOfWeek = start.Time };
			gpp.SetObsInfo(MDGpsRcvr.GPP_RCVR1, ref obsInfo);
			gpp.SetStartTime(start.Week, start.Time);
			gpp.SetStopTime(stop.Week, stop.Time);
			gpp.StartAsync();
			return gpp;
		}

		[Fact]
		public void ProcessingGivesOneSolutionPerEpochAtTheRoverWithinSigma()
		{
			string baseQFile, roverQFile;
			Assert.Equal(0, ConvertRinex(baseObs, out baseQFile));
			Assert.Equal(0, ConvertRinex(roverObs, out roverQFile));
			MDGPSProcess gpp = StartProcess(baseQFile, roverQFile);
			// Solutions are read only after the process ended with code 0.
			Assert.Equal(0, Wait(gpp.GetCompletCode));
			MDGPSSolution solution = default(MDGPSSolution);
			int count = 0;
			while (gpp.GetSolution(ref solution))
			{
				// 300 s at one epoch every 10 s gives 30 intervals and 31 epochs, both ends
				// included, as asserted after the loop.
				count++;
				// Each axis must lie within that solution's own error estimate, both for the
				// absolute rover position and for the vector from the base.
				Assert.True(Math.Abs(solution.X - RoverX) <= solution.ErrorX && Math.Abs(solution.Y - RoverY) <= solution.ErrorY
					&& Math.Abs(solution.Z - RoverZ) <= solution.ErrorZ, "rover position");
				Assert.True(Math.Abs(solution.DeltaX - (RoverX - BaseX)) <= solution.ErrorX && Math.Abs(solution.DeltaY - (RoverY - BaseY)) <= solution.ErrorY
					&& Math.Abs(solution.DeltaZ - (RoverZ - BaseZ)) <= solution.ErrorZ, "delta to the base");
				Assert.InRange(solution.PDOP, 1.0, 10.0);
			}
			gpp.Dispose();
			// Every 10 s over 5 minutes.
			Assert.Equal(31, count);
		}

		[Fact]
		public void ProcessingWithMissingRoverFileEndsWithFailureCode()
		{
			string baseQFile;
			Assert.Equal(0, ConvertRinex(baseObs, out baseQFile));
			MDGPSProcess gpp = StartProcess(baseQFile, Path.Combine(folder, "Qmiss0650.24o"));
			// The rover path names a Q file that was never created: processing must end with code
			// 1 and leave no solution to read.
			Assert.Equal(1, Wait(gpp.GetCompletCode));
			MDGPSSolution solution = default(MDGPSSolution);
			Assert.False(gpp.GetSolution(ref solution));
			gpp.Dispose();
		}
	}
}
