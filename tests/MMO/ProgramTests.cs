/*
 * Calls the main window's start-menu handlers by name through Dialogs and answers the windows they
 * open with a callback that receives each form. Each test gets its own temporary folder and a
 * fresh MainForm. The map, the raw data collection and MapLayer's isLatLon and unitsToMeters are
 * static, so the constructor resets the first two before building the form and Dispose resets all
 * four. Maps on disk come from MakeMapWithPointLayer and are then opened through the form's own
 * OpenFile.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using global::MMO;
using MapData;
using Xunit;

namespace Tests.MMO
{
	/// <summary>
	/// The jobs of the main window's start menu: new map, open map, recent maps.
	/// </summary>
	public class ProgramTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, and
		/// Dispose deletes it with everything below it.
		/// </summary>
		readonly string root = Path.Combine(Path.GetTempPath(), "ProgramTests" + Guid.NewGuid().ToString("N"));
		readonly MainForm mainForm;

		public ProgramTests()
		{
			Directory.CreateDirectory(root);
			MainForm.map = new Map();
			MainForm.rawDataFiles = new RawDataFileCollection();
			mainForm = new MainForm();
		}

		public void Dispose()
		{
			mainForm.Dispose();
			MainForm.map = new Map();
			MainForm.rawDataFiles = new RawDataFileCollection();
			MapLayer.isLatLon = false;
			MapLayer.unitsToMeters = 1.0;
			Directory.Delete(root, true);
		}

		/// <summary>
		/// Predefined.csl is read again on every access. The property returns its line at index 32
		/// with the trailing semicolon trimmed, so it compares equal to the text
		/// MainForm.coordSystem.GetWkt() gives back.
		/// </summary>
		static string Utm32N
		{
			get { return File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Predefined.csl"))[32].TrimEnd(';'); }
		}

		/// <summary>
		/// Returns root/name/name.map for a saved map whose single point layer, Trees.shp, lies in
		/// the same folder. The local map is cleared once saved, and only the files on disk are
		/// used afterwards.
		/// </summary>
		string MakeMapWithPointLayer(string name)
		{
			string folder = Path.Combine(root, name);
			Directory.CreateDirectory(folder);
			Map map = new Map();
			map.AddNewLayer(Path.Combine(folder, "Trees.shp"), GeometryType.GEOMETRY_POINT, Dimension.MAP_2D);
			map.SetCoordSystemWkt(Utm32N);
			string path = Path.Combine(folder, name + ".map");
			map.Save(path);
			map.Clear();
			return path;
		}

		[Fact]
		public void NewMapRefusesAnInvalidNameThenWritesTheMapAndItsRawFile()
		{
			// The dialog opens one level above the current map's folder.
			MainForm.map.Save(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "Seed")).FullName, "Seed.map"));
			// refusal keeps the message box text. invalidNameTyped tells the callback whether it
			// is seeing the name dialog for the first or the second time.
			string refusal = null;
			bool invalidNameTyped = false;
			Dialogs.Answer(delegate(Form form)
			{
				// A form with message text is the refusal and is closed; MessageText is null for
				// every other form, including the name dialog.
				if (Dialogs.MessageText(form) != null)
				{
					refusal = Dialogs.MessageText(form);
					form.Close();
				}
				else if (form is NewMapForm)
				{
					Control nameBox = form.Controls.Find("mapNameTextBox", true)[0];
					// The first pass types "North/South", whose slash cannot appear in a file
					// name; the second pass types "Survey". The OK click is queued through
					// Dialogs.Post, and the callback returns true only on the pass that types the
					// valid name.
					nameBox.Text = invalidNameTyped ? "Survey" : "North/South";
					Dialogs.Post(form, delegate { ((Button)form.AcceptButton).PerformClick(); });
					if (invalidNameTyped)
						return true;
					invalidNameTyped = true;
				}
				return false;
			});

			Dialogs.Call(mainForm, "newButton_Click", null, EventArgs.Empty);

			Assert.Equal(global::MMO.Properties.Resources.PleaseEnterValidFileName, refusal);
			Assert.True(File.Exists(Path.Combine(root, "Survey", "Survey.map")));
			// The raw data file takes the map's name and sits in the RawDataFolderName subfolder
			// beside the map.
			Assert.True(File.Exists(Path.Combine(root, "Survey", MainForm.RawDataFolderName, "Survey.raw")));
			Assert.Equal(Path.Combine(root, "Survey", "Survey.map"), MainForm.map.MapFilePath);
		}

		[Fact]
		public void OpenMapLoadsLayersAndSystemAndAFileThatIsNoMapIsReported()
		{
			string path = MakeMapWithPointLayer("Field");

			Dialogs.Call(mainForm, "OpenFile", path);

			// "Trees" is the layer file's name without its extension.
			Assert.Equal(1, MainForm.map.GetLayerCount());
			Assert.Equal("Trees", MainForm.map.GetLayer(0).GetName());
			Assert.Equal(Utm32N, MainForm.coordSystem.GetWkt());
			// A projected system leaves isLatLon false.
			Assert.False(MapLayer.isLatLon);
			// MakeMapWithPointLayer writes no raw file, so its existence here shows that opening
			// the map creates it.
			Assert.Equal(Path.Combine(root, "Field", MainForm.RawDataFolderName, "Field.raw"), MainForm.rawDataFiles.RawFilePath);
			Assert.True(File.Exists(MainForm.rawDataFiles.RawFilePath));

			string notAMap = Path.Combine(root, "picture.map");
			// Twelve bytes that are not a map, saved under a .map name. The callback records any
			// message box text, closes that box and returns whether one was seen.
			File.WriteAllBytes(notAMap, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D });
			string report = null;
			Dialogs.Answer(delegate(Form form)
			{
				report = Dialogs.MessageText(form);
				if (report != null)
					form.Close();
				return report != null;
			});

			Dialogs.Call(mainForm, "OpenFile", notAMap);

			Assert.Equal(string.Format(global::MMO.Properties.Resources.FailedToOpenMapFormat, notAMap), report);
			// The failed open leaves the map with no layers, and the layer from the first open is
			// gone.
			Assert.Equal(0, MainForm.map.GetLayerCount());
		}

		[Fact]
		public void StartMenuListsTheRecentMapsNewestFirstAndOpensTheOneChosen()
		{
			// The recent list is emptied first so that only this test's entries count. Removing
			// index 0 until the count is 0 works whatever the list held.
			RecentFileList recent = Dialogs.Field<RecentFileList>(mainForm, "mruList");
			while (recent.GetFileCount() > 0)
				recent.Remove(recent.GetFilePath(0));
			string first = MakeMapWithPointLayer("First");
			string second = MakeMapWithPointLayer("Second");
			// Adding first again moves it back to the top instead of listing it twice. The buttons
			// then read First, Second, and the third button stays hidden.
			recent.Add(first);
			recent.Add(second);
			recent.Add(first);

			Dialogs.Call(mainForm, "office2007StartButton_ExpandChange", null, EventArgs.Empty);

			ButtonItem button1 = Dialogs.Field<ButtonItem>(mainForm, "mruButton1");
			ButtonItem button2 = Dialogs.Field<ButtonItem>(mainForm, "mruButton2");
			// The leading & makes the digit the button's access key.
			Assert.Equal("&1. First.map", button1.Text);
			Assert.Equal("&2. Second.map", button2.Text);
			Assert.True(button2.Visible);
			Assert.False(Dialogs.Field<ButtonItem>(mainForm, "mruButton3").Visible);

			// Choosing a recent map opens it and moves it to the head of the list, index 0.
			Dialogs.Call(mainForm, "mruButton_Click", button2, EventArgs.Empty);

			Assert.Equal(second, MainForm.map.MapFilePath);
			Assert.Equal(second, recent.GetFilePath(0));
		}
	}
}
