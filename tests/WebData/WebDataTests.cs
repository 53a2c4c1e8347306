/*
 * Tests for the reference-data download pipeline, run against a local HTTP server that serves a
 * folder of archive files: station search, hourly-file download and merge, Compact RINEX decoding,
 * and archive extraction. ArchiveServer answers requests on a background thread and counts GET
 * downloads, which the cancel test reads. WebRawDataManagerTests points the loaded network's
 * servers at that server and at a dead port. It records the manager's events into lists and checks
 * their order and content after Search or Download. xUnit builds one class instance per test, so
 * each test gets its own server and a temporary folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GNSS;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using TransfoProxy;
using WebData;
using Xunit;

namespace WebDataTests
{
	/// <summary>
	/// Serves a folder over HTTP on a free loopback port, as a station archive does, and counts the
	/// file downloads.
	/// </summary>
	internal class ArchiveServer : IDisposable
	{
		/// <summary>
		/// Shared by the constructor and the Serve thread; once Dispose closes it, the blocked
		/// GetContext throws and the thread ends.
		/// </summary>
		private readonly HttpListener listener = new HttpListener();
		private readonly string root;
		/// <summary>
		/// Field initializers run before the constructor body, so the prefix added below already
		/// carries the port FreePort picked.
		/// </summary>
		public readonly string Address = "http://127.0.0.1:" + FreePort() + "/";
		/// <summary>
		/// Written by the server thread through Interlocked; only GET requests for files that exist
		/// are counted, and tests reset it to zero before measuring.
		/// </summary>
		public int Downloads;

		public ArchiveServer(string root)
		{
			this.root = root;
			// Mono's HTTP client leaves a timer of this idle time (100 s by default) for each turn of
			// a connection's scheduler. Left in the test domain, they make the timer thread sort a
			// long list as the domain unloads, and an abort caught in that sort hangs the unload.
			ServicePointManager.MaxServicePointIdleTime = 100;
			listener.Prefixes.Add(Address);
			listener.Start();
			// A background thread, so a server left open does not keep the process alive.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			// Requests are handled one at a time, in arrival order.
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				// The unescaped URL path has its leading slash trimmed, so Path.Combine resolves
				// it under root instead of treating it as absolute.
				string file = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
				try
				{
					if (!File.Exists(file))
					{
						// A missing file gets 404, which the search test sees reported as
						// MissingFile.
						context.Response.StatusCode = 404;
					}
					else
					{
						byte[] data = File.ReadAllBytes(file);
						// The length is set for every method, so a HEAD request learns the size
						// without a body and without counting as a download.
						context.Response.ContentLength64 = data.Length;
						if (context.Request.HttpMethod == "GET")
						{
							Interlocked.Increment(ref Downloads);
							context.Response.OutputStream.Write(data, 0, data.Length);
						}
					}
					// Errors from a client that drops the connection are swallowed so the loop
					// keeps serving.
					context.Response.Close();
				}
				catch (Exception) { }
			}
		}

		/// <summary>A loopback port nothing listens on once this returns.</summary>
		public static int FreePort()
		{
			// Port 0 lets the system choose a free port, which is read back before the probe is
			// stopped.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			listener.Close();
		}
	}

	/// <summary>
	/// The reference-data download job as MainForm and WebRawDataForm drive it, against the stand-in
	/// archive of stubs/ReferenceArchive (2024-03-14, 10:58:00 to 11:01:30 GPS time; AAAA lacks
	/// its 11:00 hour; DDDD is on a server that does not answer).
	/// </summary>
	public class WebRawDataManagerTests : IDisposable
	{
		private static readonly string networkFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReferenceArchive");
		private static readonly string archiveFolder = Path.Combine(networkFolder, "archive");
		private readonly ArchiveServer server = new ArchiveServer(archiveFolder);
		private readonly WebReferenceStationNetwork network = new WebReferenceStationNetwork();
		private readonly string targetFolder = Path.Combine(Path.GetTempPath(), "WebDataTests" + Guid.NewGuid().ToString("N"));
		private readonly List<WebRawDataFindStationStatus> found = new List<WebRawDataFindStationStatus>();
		private readonly List<WebRawDataQueryFileStatus> queryErrors = new List<WebRawDataQueryFileStatus>();

		public WebRawDataManagerTests()
		{
			// The network definitions are loaded from the folder beside the test binaries, while
			// only its archive subfolder is served.
			network.Load(networkFolder);
			network.Servers.GetByName("Archive").Address = server.Address;
			// Backup points at a port with no listener, so requests to it fail to connect; this is
			// how the dddd files come to be reported with ServerError.
			network.Servers.GetByName("Backup").Address = "http://127.0.0.1:" + ArchiveServer.FreePort() + "/";
			Directory.CreateDirectory(targetFolder);
		}

		public void Dispose()
		{
			server.Dispose();
			Directory.Delete(targetFolder, true);
		}

		/// <summary>
		/// A manager with one rover observation per start/end pair, 7 km from AAAA.
		/// </summary>
		private WebRawDataManager NewManager(params int[] secondsAfterTen)
		{
			WGS84Position rover = new WGS84Position();
			// SetLGH takes radians: 45° N, 6° E, 400 m.
			rover.SetLGH(45.0 * Math.PI / 180, 6.0 * Math.PI / 180, 400);
			WebRawDataManager manager = new WebRawDataManager(network, new MCoordSystemEx(), targetFolder);
			DateTime ten = new DateTime(2024, 3, 14, 10, 0, 0);
			// Arguments are read in pairs, so the count must be even.
			for (int i = 0; i < secondsAfterTen.Length; i += 2)
			{
				// Offsets count from 10:00, so 3540 gives 10:59:00 and 3660 gives 11:01:00; names
				// run rover0, rover2, … because i steps by 2.
				manager.AddSubmittedObservation(new WebRawDataObservation("rover" + i, "ROVR", new Position(rover.dX, rover.dY, rover.dZ), ten.AddSeconds(secondsAfterTen[i]), ten.AddSeconds(secondsAfterTen[i + 1])));
			}
			// Handlers are attached before Search, so every station event lands in found in the
			// order it was raised.
			manager.FindingStation += status => found.Add(status);
			manager.QueryingFileError += status => queryErrors.Add(status);
			return manager;
		}

		private WebRawDataManager SearchOneRover()
		{
			// One observation from 10:59 to 11:01, crossing the 11:00 hour, so each station needs
			// two hourly files.
			WebRawDataManager manager = NewManager(3540, 3660);
			manager.Search();
			return manager;
		}

		[Theory]
		[InlineData(WebRawDataManager.SearchFilterEnum.CountFilter, 3, 0, "AAAA BBBB CCCC")]
		[InlineData(WebRawDataManager.SearchFilterEnum.DistanceFilter, 0, 20e3, "AAAA BBBB")]
		public void Search_FindsNearbyStationsWithDataNearestFirst_ReportingTheMissingHourAndTheSilentServer(WebRawDataManager.SearchFilterEnum filter, int count, double distance, string expected)
		{
			WebRawDataManager manager = NewManager(3540, 3660);
			// CountFilter keeps the three nearest stations with data, and DistanceFilter keeps
			// those within 20 km, which leaves out CCCC; the parameter the chosen filter ignores
			// is 0.
			manager.SearchFilter = filter;
			manager.SearchCount = count;
			manager.SearchDistance = distance;

			manager.Search();

			Assert.Equal(expected, string.Join(" ", found.Select(s => s.Name)));
			Assert.All(found, s => Assert.Equal(WebRawDataFindStationStatus.ActionEnum.Add, s.Action));
			// Stations are reported nearest first, and Index follows report order from 0.
			Assert.Equal(found.Select(s => s.MinDistance).OrderBy(d => d), found.Select(s => s.MinDistance));
			Assert.Equal(Enumerable.Range(0, found.Count), found.Select(s => s.Index));
			Assert.Contains(queryErrors, e => e.FileName == "aaaa074l.24d.Z" && e.Code == WebRawDataQueryFileStatus.StatusCode.MissingFile);
			Assert.Contains(queryErrors, e => e.FileName.StartsWith("dddd") && e.Code == WebRawDataQueryFileStatus.StatusCode.ServerError);
			// AAAA is still matched, and the missing hour stays flagged on its query file.
			Assert.True(manager.MatchingStations[0].Session.Query.ObservationFiles.Single(f => f.FileName == "aaaa074l.24d.Z").MissingFile);
		}

		[Fact]
		public void Search_WidensAStationSessionToCoverASecondObservation()
		{
			WebRawDataManager manager = NewManager(3540, 3570, 3630, 3660);

			manager.Search();

			// AAAA has no data for the second observation; BBBB and CCCC get it added.
			Assert.Equal(new[] { "Add AAAA 0", "Add BBBB 0", "Add CCCC 0", "Update BBBB 0,1", "Update CCCC 0,1" },
				found.Select(s => s.Action + " " + s.Name + " " + string.Join(",", s.ObservationIndexes)));
			// Index 1 is BBBB in nearest-first order; its session widens from the first
			// observation's 10:59:00 start to the second's 11:01:00 end.
			WebRawDataQuery query = manager.MatchingStations[1].Session.Query;
			Assert.Equal(new DateTime(2024, 3, 14, 10, 59, 0), query.StartTime);
			Assert.Equal(new DateTime(2024, 3, 14, 11, 1, 0), query.EndTime);
		}

		[Fact]
		public void Download_MergesTheHourlyFilesOfAStationIntoObservationAndNavigationFiles()
		{
			WebRawDataManager manager = SearchOneRover();
			foreach (WebRawDataStation station in manager.MatchingStations)
			{
				// Only BBBB is selected, so a single observation file is expected.
				station.Selected = station.Name == "BBBB";
			}

			manager.Download();

			string obsFile = Path.Combine(targetFolder, "bbbb074k.24o");
			Assert.Equal(new[] { obsFile }, manager.OutputFiles.Select(f => f.FileName));
			string[] lines = File.ReadAllLines(obsFile);
			Assert.Equal("  2024     3    14    10    59    0.0000000     GPS", HeaderValue(lines, "TIME OF FIRST OBS"));
			Assert.Equal("  2024     3    14    11     1    0.0000000     GPS", HeaderValue(lines, "TIME OF LAST OBS"));
			// The network's antenna reference point lowered by its 1.2 m height to the marker.
			Assert.Equal("  4489776.4097   490124.5227  4489350.4148", HeaderValue(lines, "APPROX POSITION XYZ"));
			// Epoch lines begin " 24  3 14 "; columns 10–19 hold the time. At 30 s spacing,
			// 10:59:00 to 11:01:00 inclusive gives five epochs taken from two hourly files without
			// duplicates.
			Assert.Equal(new[] { "10 59  0.0", "10 59 30.0", "11  0  0.0", "11  0 30.0", "11  1  0.0" },
				lines.Where(l => l.StartsWith(" 24  3 14 ")).Select(l => l.Substring(10, 10)));

			string[] navigation = File.ReadAllLines(Path.Combine(targetFolder, "bbbb074k.24n"));
			int header = Array.FindIndex(navigation, l => l.EndsWith("END OF HEADER")) + 1;
			// Each navigation record here spans 8 lines, and its first 22 characters hold the
			// satellite and epoch, so duplicates would show as repeated keys.
			List<string> records = Enumerable.Range(0, (navigation.Length - header) / 8).Select(i => navigation[header + 8 * i].Substring(0, 22)).ToList();
			Assert.Equal(records.Distinct().Count(), records.Count);
			// One record per satellite: the count must equal the satellite number in the first
			// epoch line.
			Assert.Equal(int.Parse(lines.First(l => l.StartsWith(" 24  3 14 ")).Substring(29, 3)), records.Count);
			Assert.Equal(0, (navigation.Length - header) % 8);
		}

		[Fact]
		public void Download_StopsWhenCancelled()
		{
			WebRawDataManager manager = SearchOneRover();
			int progressReports = 0;
			// Cancelling on the first progress report must stop the job after that one file.
			manager.DownloadingFile += status => { progressReports++; status.Cancel = true; };
			// Reset after Search, so only the GETs made by Download are counted.
			server.Downloads = 0;

			manager.Download();

			Assert.Empty(manager.OutputFiles);
			Assert.Equal(1, progressReports);
			Assert.Equal(1, server.Downloads);
			// Cancelling leaves nothing behind in the target folder, not even partial files.
			Assert.Empty(Directory.GetFileSystemEntries(targetFolder));
		}

		private static string HeaderValue(string[] lines, string label)
		{
			// The header label starts at column 61; Single throws if the label is absent or
			// repeated.
			return lines.Single(l => l.Length > 60 && l.Substring(60).Trim() == label).Substring(0, 60).TrimEnd();
		}
	}

	public class CompactRinexTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "CompactRinexTests" + Guid.NewGuid().ToString("N"));

		public CompactRinexTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private static string[] Body(string file)
		{
			string[] lines = File.ReadAllLines(file);
			// If no END OF HEADER is found, FindIndex gives -1, so Skip(0) returns the whole file.
			return lines.Skip(Array.FindIndex(lines, l => l.EndsWith("END OF HEADER")) + 1).ToArray();
		}

		[Fact]
		public void Decode_GivesTheSameObservationsAsTheRinexTwin()
		{
			string archive = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReferenceArchive", "archive");
			// Decompress returns the extracted paths; Single requires exactly one.
			string compact = WebFileDecompression.Decompress(Path.Combine(archive, "hourly", "2024", "074", "10", "cccc074k.24d.Z"), WebFileDecompression.CompressionType.Z, folder, null).Single();
			string twin = WebFileDecompression.Decompress(Path.Combine(archive, "daily", "2024", "074", "cccc0740.24o.gz"), WebFileDecompression.CompressionType.GZip, folder, null).Single();
			string rinex = Path.Combine(folder, "cccc074k.24o");

			CompactRinex.Decode(compact, rinex);

			// The hourly file holds the first four of the daily file's 30 s epochs.
			string[] decoded = Body(rinex);
			// The four epochs from 10:58:00 to 10:59:30 share the prefix "10 5".
			Assert.Equal(4, decoded.Count(l => l.StartsWith(" 24  3 14 10 5")));
			Assert.Equal(Body(twin).Take(decoded.Length), decoded);
		}

		[Fact]
		public void Decode_AppliesEpochLineChangesClockDifferencesFlagsAndMissingObservations()
		{
			string compact = Path.Combine(folder, "test.24d");
			// Values are integers in thousandths: "3&20000000123" starts an order-3 arc and
			// decodes to 20000000.123. The second epoch line lists only changed characters, with &
			// standing for a space, turning 10:58:00 with G01 and G02 into 10:58:30 with G02
			// alone. The clock difference -2 turns 123456789 into 123456787, and 1000 turns G02's
			// C1 from 21000000000 into 21000001.000. G02's L1 field is empty, so it is dropped,
			// and the trailing flags give the first L1 the 7 seen after its value.
			File.WriteAllLines(compact, new[] {
				"1.0                 COMPACT RINEX FORMAT                    CRINEX VERS   / TYPE",
				"TEST                                                        CRINEX PROG / DATE",
				"     2.11           OBSERVATION DATA    G (GPS)             RINEX VERSION / TYPE",
				"     2    C1    L1                                          # / TYPES OF OBSERV",
				"                                                            END OF HEADER",
				"&24  3 14 10 58  0.0000000  0  2G01G02",
				"3&123456789",
				"3&20000000123 3&100000000456    7",
				"3&21000000000 3&110000000000",
				"                3              1  2&&&",
				"-2",
				"1000",
			});
			string rinex = Path.Combine(folder, "test.24o");

			CompactRinex.Decode(compact, rinex);

			Assert.Equal(new[] {
				" 24  3 14 10 58  0.0000000  0  2G01G02                               0.123456789",
				"  20000000.123   100000000.456 7",
				"  21000000.000   110000000.000",
				" 24  3 14 10 58 30.0000000  0  1G02                                  0.123456787",
				"  21000001.000",
			}, Body(rinex));
		}
	}

	public class WebFileDecompressionTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "WebFileDecompressionTests" + Guid.NewGuid().ToString("N"));

		public WebFileDecompressionTests()
		{
			Directory.CreateDirectory(Path.Combine(folder, "out"));
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Theory]
		[InlineData(WebFileDecompression.CompressionType.GZip, "site0740.24o.gz")]
		[InlineData(WebFileDecompression.CompressionType.Zip, "site0740.zip")]
		[InlineData(WebFileDecompression.CompressionType.Tar, "site0740.tar")]
		[InlineData(WebFileDecompression.CompressionType.TarGZip, "site0740.tar.gz")]
		public void Decompress_ExtractsTheFileOfEachArchiveType(WebFileDecompression.CompressionType type, string name)
		{
			// Each archive stores the file under a "2024/" folder, and the assertion expects it to
			// land directly in out.
			byte[] content = Encoding.ASCII.GetBytes("     2.11           OBSERVATION DATA\n");
			string archive = Path.Combine(folder, name);
			using (FileStream file = File.Create(archive))
			{
				if (type == WebFileDecompression.CompressionType.Zip)
				{
					using (ZipOutputStream zip = new ZipOutputStream(file))
					{
						zip.PutNextEntry(new ZipEntry("2024/site0740.24o"));
						zip.Write(content, 0, content.Length);
					}
				}
				else if (type == WebFileDecompression.CompressionType.GZip)
				{
					using (GZipOutputStream gzip = new GZipOutputStream(file))
					{
						gzip.Write(content, 0, content.Length);
					}
				}
				else
				{
					// TarGZip wraps the tar stream in gzip; plain Tar writes straight to the file.
					Stream stream = type == WebFileDecompression.CompressionType.TarGZip ? new GZipOutputStream(file) : (Stream)file;
					using (TarOutputStream tar = new TarOutputStream(stream, Encoding.ASCII))
					{
						TarEntry entry = TarEntry.CreateTarEntry("2024/site0740.24o");
						// The tar header records the size, so it is set before PutNextEntry.
						entry.Size = content.Length;
						tar.PutNextEntry(entry);
						tar.Write(content, 0, content.Length);
						tar.CloseEntry();
					}
				}
			}

			List<string> files = WebFileDecompression.Decompress(archive, type, Path.Combine(folder, "out"), null);

			Assert.Equal(Path.Combine(folder, "out", "site0740.24o"), files.Single());
			Assert.Equal(content, File.ReadAllBytes(files[0]));
		}
	}
}
