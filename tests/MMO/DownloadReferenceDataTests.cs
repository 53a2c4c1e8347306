using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GNSS;
using MMO;
using WebData;
using WebDataTests;
using Xunit;

namespace Tests.MMO
{
	/// <summary>
	/// Raw data ▸ Add reference ▸ Download, below its dialog: the manager MainForm builds from its
	/// network and rover files searches the stand-in archive (served here on loopback) and downloads
	/// the stations the user checks; MainForm then imports each output file as reference data.
	/// </summary>
	public class DownloadReferenceDataTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "DownloadReferenceDataTests" + Guid.NewGuid().ToString("N"));
		private readonly ArchiveServer server;
		private readonly WebReferenceStationNetwork savedNetwork = MainForm.webReferenceStationNetwork;
		private readonly RawDataFileCollection savedRawDataFiles = MainForm.rawDataFiles;
		private readonly IUnitSettings savedUnits = global::GNSS.Application.Units;
		private readonly IManMachineInterface savedMmi = global::GNSS.Application.MMI;
		private readonly MainForm form;

		public DownloadReferenceDataTests()
		{
			string networkFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReferenceArchive");
			server = new ArchiveServer(Path.Combine(networkFolder, "archive"));
			Directory.CreateDirectory(folder);
			form = new MainForm();
			// The network file as the program finds it beside itself, its archive on this test's port.
			MainForm.webReferenceStationNetwork = new WebReferenceStationNetwork();
			MainForm.webReferenceStationNetwork.Load(networkFolder);
			MainForm.webReferenceStationNetwork.Servers.GetByName("Archive").Address = server.Address;
			MainForm.webReferenceStationNetwork.Servers.GetByName("Backup").Address = "http://127.0.0.1:" + ArchiveServer.FreePort() + "/";
			// A map's raw data: one rover near 45.0 N 6.0 E from 10:59 to 11:01 GPS time; its
			// folder is where the downloads go.
			MainForm.rawDataFiles = new RawDataFileCollection();
			WGS84Position position = new WGS84Position();
			position.SetLGH(45.0 * Math.PI / 180, 6.0 * Math.PI / 180, 400);
			RawDataFile rover = new RawDataFile(Path.Combine(folder, "rove0740.24o"));
			rover.X = position.dX;
			rover.Y = position.dY;
			rover.Z = position.dZ;
			rover.StartTime = new DateTime(2024, 3, 14, 10, 59, 0);
			rover.EndTime = new DateTime(2024, 3, 14, 11, 1, 0);
			MainForm.rawDataFiles.Add(rover);
			MainForm.rawDataFiles.Save(Path.Combine(folder, "map.raw"));
		}

		public void Dispose()
		{
			form.Dispose();
			server.Dispose();
			MainForm.webReferenceStationNetwork = savedNetwork;
			MainForm.rawDataFiles = savedRawDataFiles;
			global::GNSS.Application.Units = savedUnits;
			global::GNSS.Application.MMI = savedMmi;
			Directory.Delete(folder, true);
		}

		[Fact]
		public void Download_ImportsTheFilesOfTheCheckedStationsAsReferenceData()
		{
			// downloadReferenceDataButton_Click up to its dialog
			WebRawDataManager manager = new WebRawDataManager(MainForm.webReferenceStationNetwork, MainForm.coordSystem, form.RawDataFolderPath);
			foreach (RawDataFile f in MainForm.rawDataFiles)
			{
				manager.AddSubmittedObservation(new WebRawDataObservation(f.FileName, f.StationName, new Position(f.X, f.Y, f.Z), f.StartTime, f.EndTime));
			}
			// WebRawDataForm: Search, check the stations found but the nearest, Download
			manager.Search();
			Assert.Equal(new[] { "AAAA", "BBBB", "CCCC" }, manager.MatchingStations.Select(s => s.Name));
			foreach (WebRawDataStation station in manager.MatchingStations)
			{
				station.Selected = station.Name != "AAAA";
			}
			manager.Download();
			// The dialog closes with OK: each output file is added as reference data.
			MethodInfo addReferenceRawData = typeof(MainForm).GetMethod("AddReferenceRawData", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (WebRawDataOutputFile file in manager.OutputFiles)
			{
				addReferenceRawData.Invoke(form, new object[] { new BaseReferenceStation(file.FileName), false });
			}

			RawDataFileCollection saved = new RawDataFileCollection();
			Assert.True(saved.Load(MainForm.rawDataFiles.RawFilePath));
			Assert.Equal(new[] { "bbbb074k.24o 10:59:00-11:01:00", "cccc0740.24o 10:58:00-11:01:30" },
				saved.ReferenceFiles.Select(f => f.FileName + " " + f.StartTime.ToString("HH:mm:ss") + "-" + f.EndTime.ToString("HH:mm:ss")));
			Assert.All(saved.ReferenceFiles, f => Assert.True(File.Exists(Path.Combine(folder, f.PostProcessingFileName))));
			// BBBB stands where the network puts its marker: its antenna lowered by 1.2 m.
			RawDataFile bbbb = saved.ReferenceFiles.First();
			Assert.Equal(new[] { 4489776.4097, 490124.5227, 4489350.4148 }, new[] { bbbb.X, bbbb.Y, bbbb.Z });
		}
	}
}
