/*
 * Runs the main window's post-processing against a temporary project: a simulated RINEX base and
 * rover, a field map with a point layer and a line layer, and an event file of two real-time rover
 * positions. The constructor builds the project and the imported rover and reference. Each test
 * then drives the window's private handlers through Dialogs.Call and checks the layers, the
 * folder's files and the attributes of the vectors. MainForm, RawDataFile, MapLayer and
 * GNSS.Application keep static state, so the constructor and Dispose reset it and no test sees
 * another's layers, stations or units.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;
using global::GNSS;
using global::MMO;
using MapData;
using Tests.GppProxy;
using Xunit;
using static Tests.MMO.RawDataTests;
using Resources = global::MMO.Properties.Resources;

namespace Tests.MMO
{
	/// <summary>
	/// The post-processing jobs of the main window: start processing, quality control options and
	/// undo, on a base and a rover 300 m from it. The rover is taken as an ATOM rover (no served
	/// decoder converts one, so its RINEX stands in) whose event file tells where and when the
	/// map's features were taken.
	/// </summary>
	public class ProcessingTests : IDisposable
	{
		// Base and rover as in RawDataTests: 45.2 N, 5.7 E, 250 m (UTM zone 31N), rover 300 m east.

		readonly string root = Path.Combine(Path.GetTempPath(), "ProcessingTests" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Holds the map and its shapefiles; Files() lists it to check what processing adds and
		/// what undo removes.
		/// </summary>
		readonly string folder;
		readonly MainForm mainForm;
		readonly RawDataFile rover, reference;
		// Local positions of the base and the rover, and the real-time (metre-off) positions of
		// the two events: a point at 10:01, the first vertex of a line at 10:02 averaged over 20 s.
		readonly double[] baseLocal = new double[3], roverLocal = new double[3];
		/// <summary>
		/// event1 is off the rover by (1.0, -0.5) and event2 by (-0.8, 0.6), exactly 1 m, so a
		/// feature moved to within 0.02 m of roverLocal shows that processing replaced it.
		/// </summary>
		readonly double[] event1, event2;

		public ProcessingTests()
		{
			// The sources sit in their own folder so that they never appear in Files().
			string data = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
			// The base spans 5 minutes and the rover 4, both from Start, so the rover lies inside
			// the base; the "no overlap" case moves the reference's start past the rover's end.
			RinexSimulator.Write(Path.Combine(data, "base0650.24o"), Path.Combine(data, "base0650.24n"), BaseX, BaseY, BaseZ, Start, TimeSpan.FromMinutes(5));
			RinexSimulator.Write(Path.Combine(data, "rove0650.24o"), Path.Combine(data, "rove0650.24n"), RoverX, RoverY, BaseZ, Start, TimeSpan.FromMinutes(4));
			MainForm.map = new Map();
			MainForm.rawDataFiles = new RawDataFileCollection();
			mainForm = new MainForm();
			Program.theMainForm = mainForm;
			RawDataFile.knownStationList.Clear();

			folder = Directory.CreateDirectory(Path.Combine(root, "Field")).FullName;
			Map map = new Map();
			map.AddNewLayer(Path.Combine(folder, "Points.shp"), GeometryType.GEOMETRY_POINT, Dimension.MAP_2D);
			ShapeLayer lines = (ShapeLayer)map.AddNewLayer(Path.Combine(folder, "Lines.shp"), GeometryType.GEOMETRY_LINE, Dimension.MAP_2D);
			global::MMO.VectorLayer.MapLayerAttributeDefinition length = new global::MMO.VectorLayer.MapLayerAttributeDefinition();
			length.name = Resources.Length;
			length.type = AttributeType.ATT_NUMBER;
			length.precision = 3;
			lines.LayerAttributes.Add(length);
			lines.LayerAttributes.Save();
			map.SetCoordSystemWkt(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Predefined.csl"))[31].TrimEnd(';'));
			map.Save(Path.Combine(folder, "Field.map"));
			// The map is written, cleared and then opened through the window, so MainForm.map is
			// the loaded copy.
			map.Clear();
			Call("OpenFile", Path.Combine(folder, "Field.map"));

			// addRoverDataButton_Click and importReferenceDataButton_Click after their dialogs.
			rover = new RawDataFile(Path.Combine(data, "rove0650.24o"));
			// Import must succeed before the rover is made relative and added to the collection.
			Assert.True(rover.Import(mainForm.RawDataFolderPath));
			rover.RemoveAbsolutePath();
			MainForm.rawDataFiles.Add(rover);
			Call("AddReferenceRawData", new BaseReferenceStation(Path.Combine(data, "base0650.24o")), true);
			reference = MainForm.rawDataFiles.ReferenceFiles.Cast<RawDataFile>().Single();
			// Only the recorded format is set to ATOM, and saveRawFile stores it; the observations
			// stay RINEX.
			rover.SourceFileFormat = RawDataFile.FileFormatType.ATOM;
			mainForm.saveRawFile();

			MainForm.coordSystem.WgsToLocal(BaseX, BaseY, BaseZ, ref baseLocal[0], ref baseLocal[1], ref baseLocal[2]);
			MainForm.coordSystem.WgsToLocal(RoverX, RoverY, BaseZ, ref roverLocal[0], ref roverLocal[1], ref roverLocal[2]);
			event1 = new[] { roverLocal[0] + 1.0, roverLocal[1] - 0.5 };
			event2 = new[] { roverLocal[0] - 0.8, roverLocal[1] + 0.6 };
			GpsTime t1 = new GpsTime(Start.AddMinutes(1)), t2 = new GpsTime(Start.AddMinutes(2));
			// Each event line holds the GPS week, seconds of week, easting, northing and height
			// 250; the second line's extra 20 is the averaging the vectors test reads back as a 20
			// s span of 20 epochs.
			File.WriteAllText(Path.Combine(mainForm.RawDataFolderPath, "aove0650.24o"), string.Format(CultureInfo.InvariantCulture,
				"{0},{1},{2},{3},250\n{4},{5},{6},{7},250,20\n", t1.Week, t1.Time, event1[0], event1[1], t2.Week, t2.Time, event2[0], event2[1]));
			// A second point and the line's end were not taken with the rover.
			Layer("Points").GetStorage().AddPoint(event1[0], event1[1], 0, new AttributeCollection());
			// This point lies 50 m east with no event, so processing must leave it unchanged.
			Layer("Points").GetStorage().AddPoint(roverLocal[0] + 50, roverLocal[1], 0, new AttributeCollection());
			Line line = Layer("Lines").NewLine();
			line.AddPoint(event2[0], event2[1], 0);
			// The end vertex has no event. Before processing the line runs from event2 to 100 m
			// east: dx 100.8, dy -0.6, about 100.80 m, read as 0.101 km. Once the start moves onto
			// the rover it is 100 m, read as 0.100.
			line.AddPoint(roverLocal[0] + 100, roverLocal[1], 0);
			Layer("Lines").GetStorage().AddLine(line, new AttributeCollection());
		}

		public void Dispose()
		{
			// The form is disposed before root is deleted recursively.
			mainForm.Dispose();
			Program.theMainForm = null;
			MainForm.map = new Map();
			MainForm.rawDataFiles = new RawDataFileCollection();
			RawDataFile.knownStationList.Clear();
			MapLayer.isLatLon = false;
			MapLayer.unitsToMeters = 1.0;
			global::GNSS.Application.Units = null;
			global::GNSS.Application.MMI = null;
			Directory.Delete(root, true);
		}

		void Call(string name, params object[] arguments)
		{
			// Dialogs.Call invokes a member of the window by name, private handlers included.
			Dialogs.Call(mainForm, name, arguments);
		}

		static ShapeLayer Layer(string name)
		{
			// Returns null when no layer has the name; SingleOrDefault throws if two layers share
			// it.
			return MainForm.map.ShapeLayers().Cast<ShapeLayer>().SingleOrDefault(layer => layer.GetName() == name);
		}

		/// <summary>The ribbon's Start; returns the error report, if any.</summary>
		string StartProcessing()
		{
			string report = null;
			// The click handler blocks while it shows a dialog. The timer fires from that dialog's
			// message loop every 100 ms, takes the text of the last visible form that shows a
			// message, and closes that form so the handler can return. With no message the report
			// stays null.
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
					if (form != null && Dialogs.MessageText(form) != null)
					{
						report = Dialogs.MessageText(form);
						form.Close();
					}
				};
				timer.Start();
				Call("startProcessButton_Click", null, EventArgs.Empty);
			}
			return report;
		}

		string[] Files()
		{
			// Names are sorted so that lists taken at different times compare by content only.
			return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
		}

		static double[][] Features(VectorStorage storage)
		{
			// One collection is reused and filled by ref for each feature. Attributes that are not
			// numbers read as 0, so every row has one entry per attribute and rows compare as
			// arrays.
			AttributeCollection attributes = new AttributeCollection();
			return Enumerable.Range(0, storage.GetFeatureCount()).Select(i =>
			{
				storage.GetAttributes(i, ref attributes);
				return Enumerable.Range(0, storage.GetAttributeCount()).Select(a => storage.GetAttributeType(a) == AttributeType.ATT_NUMBER ? attributes.GetNumber(a) : 0).ToArray();
			}).ToArray();
		}

		[Fact]
		public void StartProcessingMovesTheTakenFeaturesAndSortsTheirVectors()
		{
			Assert.Null(StartProcessing());

			// The point and the vertex taken with the rover are moved to its processed position
			// in the Final copies; the sources are hidden, and the Post-processed copies (hidden)
			// hold the moved features only.
			Assert.Equal(new[] { "Points (Final)", "Points (Post-processed)", "Points", "Lines (Final)", "Lines (Post-processed)", "Lines", "Good Vectors", "Bad Vectors" },
				MainForm.map.ShapeLayers().Select(layer => layer.GetName()));
			Assert.Equal(new[] { true, false, false, true, false, false, true, true }, MainForm.map.ShapeLayers().Select(layer => layer.isVisible));
			MapPoint point = new MapPoint();
			Layer("Points (Final)").GetStorage().GetPoint(0, ref point);
			// The distance is the sum of the absolute x and y differences and must stay within
			// 0.02 m.
			Assert.InRange(Math.Abs(point.x - roverLocal[0]) + Math.Abs(point.y - roverLocal[1]), 0, 0.02);
			Layer("Points (Final)").GetStorage().GetPoint(1, ref point);
			Assert.Equal(new[] { roverLocal[0] + 50, roverLocal[1] }, new[] { point.x, point.y });
			Assert.Equal(1, Layer("Points (Post-processed)").GetStorage().GetFeatureCount());
			Line line = new Line();
			Layer("Lines (Final)").GetStorage().GetLine(0, line);
			line.GetPoint(0, ref point);
			Assert.InRange(Math.Abs(point.x - roverLocal[0]) + Math.Abs(point.y - roverLocal[1]), 0, 0.02);
			// Lengths are measured again (km), each on its own line.
			Assert.Equal(0.100, Features(Layer("Lines (Final)").GetStorage())[0][0], 3);
			Assert.Equal(0.101, Features(Layer("Lines").GetStorage())[0][0], 3);

			// Vectors.shp, out of the map, holds the vectors used, with 15 attributes, from the
			// known base to the rover; the quality control puts both in Good Vectors.
			ShapeStorage vectors = new ShapeStorage(Path.Combine(folder, "Vectors.shp"));
			Assert.True(vectors.Open());
			string[] names = Enumerable.Range(0, vectors.GetAttributeCount()).Select(a => { string name = ""; vectors.GetAttributeName(a, ref name, 11); return name; }).ToArray();
			Assert.Equal(new[] { "Length", "HRMS", "VRMS", "PDOP", "Easting 1", "Northing 1", "Height 1", "Easting 2", "Northing 2", "Height 2", "Time", "Span", "Epochs", "SVs", "Used" }, names);
			double[][] features = Features(vectors);
			Assert.Equal(2, features.Length);
			foreach (double[] f in features)
			{
				// Length, HRMS, VRMS, PDOP, the base's position (within 0.002 m, as the known
				// station) and the rover's position (within 0.05 m) are checked for both vectors;
				// index 13 (SVs) must lie in 5 to 24.
				Assert.Equal(300.0, f[0], 1);
				Assert.InRange(f[1], 0.0, 0.05);
				Assert.InRange(f[2], 0.0, 0.05);
				Assert.InRange(f[3], 1.0, 6.0);
				Assert.InRange(Math.Abs(f[4] - baseLocal[0]) + Math.Abs(f[5] - baseLocal[1]) + Math.Abs(f[6] - baseLocal[2]), 0, 0.002);
				Assert.InRange(Math.Abs(f[7] - roverLocal[0]) + Math.Abs(f[8] - roverLocal[1]) + Math.Abs(f[9] - roverLocal[2]), 0, 0.05);
				Assert.InRange(f[13], 5, 24);
			}
			// One epoch for the point; the line's averaged vertex takes the averaging as its span.
			Assert.Equal(new[] { 0.0, 1, 20, 20 }, new[] { features[0][11], features[0][12], features[1][11], features[1][12] });
			// With the default thresholds Good Vectors holds exactly the rows of Vectors.shp.
			Assert.Equal(features, Features(Layer("Good Vectors").GetStorage()));
			Assert.Equal(0, Layer("Bad Vectors").GetStorage().GetFeatureCount());
			Assert.Contains("Good Vectors.shp", File.ReadAllText(Path.Combine(folder, "Field.map")));
		}

		/// <summary>
		/// Each of the first three rows sets one threshold below what the vectors reach, so both go
		/// to Bad; the last allows HRMS and VRMS up to 0.05 and PDOP up to 6, the bounds the first
		/// test holds them to, so both stay Good.
		/// </summary>
		[Theory]
		[InlineData("0.0001", "1", "6", 0)]
		[InlineData("1", "0.0001", "6", 0)]
		[InlineData("1", "1", "1", 0)]
		[InlineData("0.05", "0.05", "6", 2)]
		public void OptionsSortTheVectorsAgainByTheNewThresholds(string maxHrms, string maxVrms, string maxPdop, int good)
		{
			Assert.Null(StartProcessing());
			// The answer skips any form other than OptionsForm, fills the three threshold boxes in
			// order, and posts the accept click so it runs once the dialog is shown.
			Dialogs.Answer(delegate(Form form)
			{
				if (!(form is OptionsForm))
					return false;
				TextBoxX[] boxes = Dialogs.Field<TextBoxX[]>(form, "textBoxes");
				boxes[0].Text = maxHrms;
				boxes[1].Text = maxVrms;
				boxes[2].Text = maxPdop;
				Dialogs.Post(form, delegate { ((Button)form.AcceptButton).PerformClick(); });
				return true;
			});

			Call("optionsButton_Click", null, EventArgs.Empty);

			Assert.Equal(good, Layer("Good Vectors").GetStorage().GetFeatureCount());
			Assert.Equal(2 - good, Layer("Bad Vectors").GetStorage().GetFeatureCount());
			// The thresholds read back from the window's quality control must equal the text
			// entered.
			Assert.Equal(new[] { double.Parse(maxHrms), double.Parse(maxVrms), double.Parse(maxPdop) },
				new[] { Dialogs.Field<QualityControl>(mainForm, "qc").MaxHRMS, Dialogs.Field<QualityControl>(mainForm, "qc").MaxVRMS, Dialogs.Field<QualityControl>(mainForm, "qc").MaxPDOP });
		}

		[Fact]
		public void UndoRemovesWhatProcessingMadeAndASecondStartGivesTheSameResult()
		{
			// The file list is taken before processing; undo must restore it exactly.
			string[] files = Files();
			Assert.Null(StartProcessing());
			double[][] good = Features(Layer("Good Vectors").GetStorage());

			Call("undoProcessButton_Click", null, EventArgs.Empty);

			Assert.Equal(new[] { "Points", "Lines" }, MainForm.map.ShapeLayers().Select(layer => layer.GetName()));
			Assert.True(MainForm.map.ShapeLayers().All(layer => layer.isVisible));
			Assert.Equal(files, Files());
			// Undo disables its own button, leaving nothing to undo.
			Assert.False(Dialogs.Field<DevComponents.DotNetBar.ButtonItem>(mainForm, "undoProcessButton").Enabled);

			Assert.Null(StartProcessing());
			// A second start must give the same Good Vectors as the first.
			Assert.Equal(good, Features(Layer("Good Vectors").GetStorage()));
		}

		[Theory]
		[InlineData("rinex rover", null)]
		[InlineData("no overlap", null)]
		[InlineData("no rover file", "FailedError")]
		public void NothingIsMadeWhenNoEventIsMatchedOrProcessingFails(string fault, string error)
		{
			// A RINEX rover gives no event to match, and processing ends without a report.
			if (fault == "rinex rover")
				rover.SourceFileFormat = RawDataFile.FileFormatType.RINEX;
			// The reference now starts 1 s after the rover ends, so the two never overlap.
			if (fault == "no overlap")
				reference.StartTime = rover.EndTime.AddSeconds(1);
			// Without the rover's processing file the run fails, and the FailedError text,
			// formatted with the rover's file name, is the expected report.
			if (fault == "no rover file")
				File.Delete(Path.Combine(mainForm.RawDataFolderPath, rover.PostProcessingFileName));
			string[] files = Files();

			Assert.Equal(error == null ? null : string.Format(Resources.ResourceManager.GetString(error), rover.FileName), StartProcessing());

			// In every case the map keeps only its two layers and the folder its files.
			Assert.Equal(new[] { "Points", "Lines" }, MainForm.map.ShapeLayers().Select(layer => layer.GetName()));
			Assert.Equal(files, Files());
		}
	}
}
