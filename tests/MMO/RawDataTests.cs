/*
 * Tests the raw data part of the main window. The constructor writes simulated observation and
 * navigation files for a base station and for a rover 300 m east of it, then builds a fresh
 * MainForm with its static state reset; Dispose resets every static that the tests touch. Most
 * tests first open a one-layer map with OpenMap, because the raw data folder and the .raw file
 * follow the open map. Private handlers are reached with Call and private controls with Field.
 * AddRoverData repeats the rover handler's loop, and AnswerMessageBox reads the error report that
 * follows it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using global::GNSS;
using global::MMO;
using MapData;
using Tests.GppProxy;
using Xunit;

namespace Tests.MMO
{
	/// <summary>
	/// The raw data jobs of the main window: add rover data, import reference data, the raw data
	/// list and its time bars, reference station coordinates, removal. Each runs the code the
	/// ribbon handler runs after its file dialog.
	/// </summary>
	public class RawDataTests : IDisposable
	{
		// Base at 45.2 N, 5.7 E, 250 m (UTM zone 31N); rover 300 m east of it.
		internal const double BaseX = 4479763.018, BaseY = 447139.793, BaseZ = 4503215.022;
		/// <summary>
		/// At longitude λ the local east direction is (−sin λ, cos λ, 0) in earth-centred
		/// coordinates. Adding 300 times that vector moves the rover 300 m east in the plane
		/// tangent at the base: X drops by about 29.8 m, Y rises by about 298.5 m, and Z stays
		/// BaseZ.
		/// </summary>
		internal static readonly double RoverX = BaseX - Math.Sin(5.7 * Math.PI / 180) * 300, RoverY = BaseY + Math.Cos(5.7 * Math.PI / 180) * 300;
		internal static readonly DateTime Start = new DateTime(2024, 3, 5, 10, 0, 0);

		readonly string root = Path.Combine(Path.GetTempPath(), "RawDataTests" + Guid.NewGuid().ToString("N"));
		readonly string baseObs, roverObs;
		readonly MainForm mainForm;

		public RawDataTests()
		{
			string data = Directory.CreateDirectory(Path.Combine(root, "data")).FullName;
			baseObs = Path.Combine(data, "base0650.24o");
			roverObs = Path.Combine(data, "rove0650.24o");
			// The base data run from Start for one hour. The rover data start 10 minutes later and
			// last 40 minutes, so the rover's span lies inside the base's; the header-time and
			// time-bar tests rely on these spans.
			RinexSimulator.Write(baseObs, Path.Combine(data, "base0650.24n"), BaseX, BaseY, BaseZ, Start, TimeSpan.FromHours(1), 300);
			RinexSimulator.Write(roverObs, Path.Combine(data, "rove0650.24n"), RoverX, RoverY, BaseZ, Start.AddMinutes(10), TimeSpan.FromMinutes(40), 300);
			MainForm.map = new Map();
			MainForm.rawDataFiles = new RawDataFileCollection();
			mainForm = new MainForm();
			// Program.theMainForm is static; it points at this form here and is cleared in
			// Dispose.
			Program.theMainForm = mainForm;
			// knownStationList is static and would otherwise carry stations added by an earlier
			// test.
			RawDataFile.knownStationList.Clear();
		}

		public void Dispose()
		{
			mainForm.Dispose();
			Program.theMainForm = null;
			MainForm.map = new Map();
			MainForm.rawDataFiles = new RawDataFileCollection();
			RawDataFile.knownStationList.Clear();
			MapLayer.isLatLon = false;
			MapLayer.unitsToMeters = 1.0;
			// Both are set back to null so the next test starts from the same state as this one.
			global::GNSS.Application.Units = null;
			global::GNSS.Application.MMI = null;
			Directory.Delete(root, true);
		}

		/// <summary>
		/// Opens a map with one point layer in a system of Predefined.csl (0: WGS 84, 31: UTM zone 31N).
		/// </summary>
		void OpenMap(int predefinedSystem)
		{
			string folder = Directory.CreateDirectory(Path.Combine(root, "Field")).FullName;
			Map map = new Map();
			map.AddNewLayer(Path.Combine(folder, "Points.shp"), GeometryType.GEOMETRY_POINT, Dimension.MAP_2D);
			// predefinedSystem is a zero-based line index in Predefined.csl, and the line's
			// trailing semicolon is trimmed off.
			map.SetCoordSystemWkt(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Predefined.csl"))[predefinedSystem].TrimEnd(';'));
			map.Save(Path.Combine(folder, "Field.map"));
			map.Clear();
			// The map is opened through the form's own OpenFile, so the form sets up its map, its
			// coordinate system and its raw data folder itself.
			Call("OpenFile", Path.Combine(folder, "Field.map"));
		}

		/// <summary>
		/// MainForm's public and non-public instance methods are searched by name. An overloaded
		/// name makes GetMethod throw, and an unknown name returns null, which fails at Invoke.
		/// </summary>
		object Call(string name, params object[] arguments)
		{
			return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(mainForm, arguments);
		}

		/// <summary>
		/// Only non-public instance fields are searched, which is where the form's controls are.
		/// </summary>
		T Field<T>(string name)
		{
			return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mainForm);
		}

		/// <summary>
		/// addRoverDataButton_Click after its open dialog; answers the error report, if any, and
		/// returns its text.
		/// </summary>
		string AddRoverData(params string[] fileNames)
		{
			// Files are imported one at a time with the progress form as their manager. A file
			// whose Import returns false is not added, and its error is shown afterwards by
			// ReportErrors.
			RawDataProcessForm progressForm = new RawDataProcessForm();
			progressForm.Show(mainForm);
			foreach (string fileName in fileNames)
			{
				RawDataFile rd = new RawDataFile(fileName);
				rd.SetRawDataManager(progressForm);
				if (rd.Import(mainForm.RawDataFolderPath))
				{
					// After each success the .raw file is saved and the list is rebuilt, so both
					// hold every file added so far.
					rd.RemoveAbsolutePath();
					MainForm.rawDataFiles.Add(rd);
					mainForm.saveRawFile();
					Call("PopulateRawDataListView");
					mainForm.SelectRawDataListViewItem(rd);
				}
			}
			// A null result means ReportErrors opened no message box.
			string report = AnswerMessageBox(progressForm.ReportErrors);
			progressForm.Close();
			return report;
		}

		/// <summary>
		/// Runs show, closing the message box it opens (Mono's) and returning its text.
		/// </summary>
		static string AnswerMessageBox(Action show)
		{
			string text = null;
			using (Timer timer = new Timer())
			{
				// A Windows Forms timer ticks on the UI thread only while a message loop runs. The
				// modal box opened by show runs one, so ticks arrive while the box is up.
				timer.Interval = 50;
				timer.Tick += delegate
				{
					// OpenForms is copied first because closing a form changes that collection
					// during the loop. The box is recognised by its non-public msgbox_text field,
					// and it must be visible before its text is read and it is closed.
					foreach (Form form in new ArrayList(System.Windows.Forms.Application.OpenForms))
					{
						FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						if (field != null && form.Visible)
						{
							timer.Stop();
							text = (string)field.GetValue(form);
							form.Close();
						}
					}
				};
				timer.Start();
				// If show opens no box, no loop runs, the timer never ticks and text stays null.
				// The using block disposes the timer in either case.
				show();
			}
			return text;
		}

		[Fact]
		public void AddRoverDataCopiesConvertsReadsTheHeaderAndListsTheFile()
		{
			OpenMap(31);

			Assert.Null(AddRoverData(roverObs));

			string folder = mainForm.RawDataFolderPath;
			Assert.Equal(Path.Combine(root, "Field", MainForm.RawDataFolderName), folder);
			// Import copies the navigation file into the raw data folder and writes a processed
			// copy of the observation file named with a leading Q.
			Assert.True(File.Exists(Path.Combine(folder, "rove0650.24n")));
			Assert.True(File.Exists(Path.Combine(folder, "Qrove0650.24o")));
			RawDataFile rd = Assert.Single(MainForm.rawDataFiles);
			Assert.Equal(RawDataFile.DataType.Rover, rd.FileType);
			Assert.Equal("rove0650.24o", rd.FileName);
			// StationName is the first four letters of the file name.
			Assert.Equal("rove", rd.StationName);
			// The header times match the simulated span, 10:10 to 10:50.
			Assert.Equal(Start.AddMinutes(10), rd.StartTime);
			Assert.Equal(Start.AddMinutes(50), rd.EndTime);
			Assert.Equal("L1 L2 GPS", rd.Measurements);
			// X and Y are read from the file's approximate position and match to three decimals, a
			// millimetre.
			Assert.Equal(RoverX, rd.X, 3);
			Assert.Equal(RoverY, rd.Y, 3);
			ListViewItem row = Assert.Single(Field<ListView>("rawDataListViewEx").Items.Cast<ListViewItem>());
			Assert.Equal("rove0650.24o", row.Text);
			// Column 3 of the list shows the measurements.
			Assert.Equal("L1 L2 GPS", row.SubItems[3].Text);

			// The .raw file gives the same file back when the map is opened again.
			RawDataFileCollection loaded = new RawDataFileCollection();
			Assert.True(loaded.Load(Path.Combine(folder, "Field.raw")));
			RawDataFile back = Assert.Single(loaded);
			// Every value that the .raw file keeps must read back unchanged.
			Assert.Equal(new object[] { rd.FileName, rd.PostProcessingFileName, rd.SourceFileFormat, rd.StartTime, rd.EndTime, rd.Measurements, rd.X, rd.Y, rd.Z },
				new object[] { back.FileName, back.PostProcessingFileName, back.SourceFileFormat, back.StartTime, back.EndTime, back.Measurements, back.X, back.Y, back.Z });
		}

		[Fact]
		public void FilesThatCannotBeImportedEndInTheErrorReportAndTheOthersAreAdded()
		{
			OpenMap(31);
			string data = Path.GetDirectoryName(baseObs);
			File.WriteAllText(Path.Combine(data, "notes.txt"), "Field notes, not GNSS data\n");
			File.WriteAllBytes(Path.Combine(data, "BSITEA24.065"), new byte[] { 1, 2, 3 });
			File.WriteAllBytes(Path.Combine(data, "site0650.shu"), new byte[] { 0xA0, 0xA2, 0, 2, 0x84, 0 });
			File.WriteAllText(Path.Combine(data, "site0650.crw"), "2300,1000.0,1.0,2.0,3.0\n");
			File.WriteAllBytes(Path.Combine(data, "Gatom24.065"), new byte[] { 0xD3, 0, 2, 0x4C, 0x30 });
			File.WriteAllText(Path.Combine(data, "aatom24.065"), "2300,1000.0,1.0,2.0,3.0\n");
			// Only these four files and the rover are passed in. The report keeps their order, one
			// line per failed file joined by \n: notes.txt gets the unknown-format message, the
			// other three the cannot-convert message, and the rover is still added.
			string[] files = { "notes.txt", "BSITEA24.065", "site0650.shu", "Gatom24.065" };

			string report = AddRoverData(files.Select(f => Path.Combine(data, f)).Concat(new[] { roverObs }).ToArray());

			Assert.Equal(string.Join("\n",
				string.Format(global::MMO.Properties.Resources.UnknownFormatError, "notes.txt"),
				string.Format(global::MMO.Properties.Resources.CannotConvertFileError, "BSITEA24.065"),
				string.Format(global::MMO.Properties.Resources.CannotConvertFileError, "site0650.shu"),
				string.Format(global::MMO.Properties.Resources.CannotConvertFileError, "Gatom24.065")), report);
			Assert.Equal("rove0650.24o", Assert.Single(MainForm.rawDataFiles).FileName);
		}

		[Theory]
		[InlineData(50.0, true)]
		[InlineData(150.0, false)]
		public void ImportedReferenceTakesTheKnownStationWithin100mElseItsHeader(double offset, bool known)
		{
			OpenMap(31);
			// The known station shares the header's name, "base", and is offset metres from the
			// header position along X. At 50 m it is within 100 m and its position is taken; at
			// 150 m it is not, and the header's position is kept.
			RawDataFile.knownStationList.Add(new NamedPosition("base", new Position(BaseX + offset, BaseY, BaseZ)));

			Call("AddReferenceRawData", new BaseReferenceStation(baseObs), true);

			RawDataFile rd = Assert.Single(MainForm.rawDataFiles);
			Assert.Equal(RawDataFile.DataType.Reference, rd.FileType);
			Assert.True(File.Exists(Path.Combine(mainForm.RawDataFolderPath, "Qbase0650.24o")));
			Assert.Equal(known ? BaseX + offset : BaseX, rd.X, 3);
		}

		[Fact]
		public void TimeBarsArePaintedOverTheCommonTimeSpan()
		{
			// Both files are built in memory with only a name and a span, because drawing the bars
			// needs no import.
			RawDataFile reference = new RawDataFile(new BaseReferenceStation("base0650.24o"));
			reference.StartTime = Start;
			reference.EndTime = Start.AddHours(1);
			RawDataFile rover = new RawDataFile("rove0650.24o");
			rover.StartTime = Start.AddMinutes(10);
			rover.EndTime = Start.AddMinutes(50);
			MainForm.rawDataFiles.Add(reference);
			MainForm.rawDataFiles.Add(rover);
			Call("PopulateRawDataListView");
			ListView list = Field<ListView>("rawDataListViewEx");

			// A 610 px column gives 600 px to the hour from 10:00 to 11:00, from x = 5.
			foreach (ListViewItem item in list.Items)
			{
				using (Bitmap bitmap = new Bitmap(610, 20))
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.White);
					Call("rawDataListViewEx_DrawSubItem", list, new DrawListViewSubItemEventArgs(graphics, new Rectangle(0, 0, 610, 20),
						item, item.SubItems[4], item.Index, 4, list.Columns[4], ListViewItemStates.Default));
					int first = Enumerable.Range(0, 610).First(x => bitmap.GetPixel(x, 10).ToArgb() != Color.White.ToArgb());
					int last = Enumerable.Range(0, 610).Last(x => bitmap.GetPixel(x, 10).ToArgb() != Color.White.ToArgb());
					// Tag holds the item's file. The reference covers the whole hour, x 5 to 605.
					// The rover runs 10:10 to 10:50 at 10 px per minute, so x 105 to 505. The
					// first and last painted pixels on row 10 are expected at 6 and 604, or 106
					// and 504, each within one pixel.
					int[] expected = item.Tag == rover ? new[] { 106, 504 } : new[] { 6, 604 };
					Assert.InRange(first, expected[0] - 1, expected[0] + 1);
					Assert.InRange(last, expected[1] - 1, expected[1] + 1);
				}
			}
		}

		[Theory]
		[InlineData(31, "Easting", "Northing", 40.0)]
		[InlineData(0, "Latitude", "Longitude", 0.0004)]
		public void EditedStationCoordinateIsConvertedAndKeptInRawFileAndKnownStations(int system, string edited, string other, double change)
		{
			OpenMap(system);
			Call("AddReferenceRawData", new BaseReferenceStation(baseObs), true);
			RawDataFile rd = MainForm.rawDataFiles[0];
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(rd);
			// Properties are found by display name and read back as their converter shows them, so
			// the comparisons below are made on the displayed text.
			Func<string, PropertyDescriptor> named = name => properties.Cast<PropertyDescriptor>().Single(p => p.DisplayName == name);
			Func<string, string> shown = name => named(name).Converter.ConvertToString(named(name).GetValue(rd));
			string otherText = shown(other), heightText = shown("Height");

			// As the property grid sets a typed value.
			PropertyDescriptor property = named(edited);
			// The value is set by parsing the displayed new value, as a typed entry would be. Case
			// 31 moves Easting by 40 m. Case 0 moves Latitude by 0.0004°, about 44 m at roughly
			// 111 km per degree.
			string text = property.Converter.ConvertToString((double)property.GetValue(rd) + change);
			property.SetValue(rd, property.Converter.ConvertFromString(text));

			// Only the edited coordinate changes as shown; the other coordinate and the height
			// keep their text.
			Assert.Equal(new[] { text, otherText, heightText }, new[] { shown(edited), shown(other), shown("Height") });
			// Either edit moves the earth-centred position by 30 to 50 m.
			Assert.InRange(new Position(rd.X, rd.Y, rd.Z).GetDistance(new Position(BaseX, BaseY, BaseZ)), 30.0, 50.0);
			RawDataFileCollection loaded = new RawDataFileCollection();
			loaded.Load(MainForm.rawDataFiles.RawFilePath);
			Assert.Equal(new[] { rd.X, rd.Y, rd.Z }, new[] { loaded[0].X, loaded[0].Y, loaded[0].Z });
			// The list was empty when the file was added; after the edit it holds the new position
			// under the name base.
			Position station = RawDataFile.knownStationList.Find("base").position;
			Assert.Equal(new[] { rd.X, rd.Y, rd.Z }, new[] { station.x, station.y, station.z });
		}

		[Fact]
		public void DeleteKeyAndRemoveButtonTakeTheSelectedFileOutOfListAndRawFile()
		{
			OpenMap(31);
			MainForm.rawDataFiles.Add(new RawDataFile("rove0650.24o"));
			MainForm.rawDataFiles.Add(new RawDataFile(new BaseReferenceStation("base0650.24o")));
			mainForm.saveRawFile();
			Call("PopulateRawDataListView");
			ListView list = Field<ListView>("rawDataListViewEx");
			// Mono keeps the selection of a list view that has its window, as when shown.
			Assert.NotEqual(IntPtr.Zero, list.Handle);
			list.Items[0].Selected = true;

			// Item 0 is the rover, added first. Delete removes it from the collection and from the
			// saved .raw file.
			Call("rawDataListViewEx_KeyDown", list, new KeyEventArgs(Keys.Delete));

			Assert.Equal("base0650.24o", Assert.Single(MainForm.rawDataFiles).FileName);
			RawDataFileCollection loaded = new RawDataFileCollection();
			loaded.Load(MainForm.rawDataFiles.RawFilePath);
			Assert.Equal("base0650.24o", Assert.Single(loaded).FileName);
			// The selection moves to the file now at that place, and the button removes it.
			Assert.True(list.Items[0].Selected);

			// The remove button acts on the selection left by the delete, which is the base file.
			Call("removeRawDataButton_Click", null, EventArgs.Empty);

			Assert.Empty(MainForm.rawDataFiles);
			Assert.Empty(list.Items);
			loaded.Load(MainForm.rawDataFiles.RawFilePath);
			Assert.Empty(loaded);
		}
	}
}
