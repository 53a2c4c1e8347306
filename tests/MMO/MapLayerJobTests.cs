/*
 * Drives the main window's map layer jobs as a user would, calling its private handlers through
 * Dialogs and answering each modal form from a callback given to Dialogs.Answer. The jobs are
 * creating and importing shapefiles, removing a layer, styling it in the property grid, selecting
 * and editing features, measuring area, the status bar, and choosing or creating coordinate
 * systems. MainForm keeps the map, coordinate system and raw data files in static fields, so the
 * constructor and Dispose replace them, along with MapLayer's static isLatLon and unitsToMeters,
 * around each test. Layers are built with MakeLayer in a temporary folder and usually opened
 * through OpenMap, which writes and loads Survey.map; systems come from the shipped
 * Predefined.csl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using global::MMO;
using MapData;
using TransfoProxy;
using Xunit;
using VectorLayer = global::MMO.VectorLayer;
using ShapeLayer = global::MMO.ShapeLayer;

namespace Tests.MMO
{
	/// <summary>
	/// The map layer jobs of the main window, run through its own handlers with the dialogs
	/// answered: create, import, remove, style, select and edit, measure, status bar, and the
	/// coordinate-system dialogs with Predefined.csl and User.csl.
	/// </summary>
	public class MapLayerJobTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "MapLayerJobTests" + Guid.NewGuid().ToString("N"));
		readonly MainForm mainForm;

		public MapLayerJobTests()
		{
			Directory.CreateDirectory(root);
			// The statics are replaced before MainForm is built so the window starts on an empty
			// map and a fresh system.
			MainForm.map = new Map();
			MainForm.coordSystem = new MCoordSystemEx();
			MainForm.rawDataFiles = new RawDataFileCollection();
			mainForm = new MainForm();
			Program.theMainForm = mainForm;
		}

		public void Dispose()
		{
			mainForm.Dispose();
			Program.theMainForm = null;
			MainForm.map = new Map();
			MainForm.coordSystem = new MCoordSystemEx();
			MainForm.rawDataFiles = new RawDataFileCollection();
			// Opening a map changes these statics; resetting them keeps one test's system from
			// carrying into the next.
			MapLayer.isLatLon = false;
			MapLayer.unitsToMeters = 1.0;
			Directory.Delete(root, true);
		}

		/// <summary>Line n of the Predefined.csl the program ships: 0 is WGS 84, n the UTM zone nN.</summary>
		static string Csl(int n)
		{
			// Lines of the shipped file end with ';', which the WKT passed to the layer and system
			// calls must not carry.
			return File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Predefined.csl"))[n].TrimEnd(';');
		}

		/// <summary>A shapefile with a Name field and one feature per group of x, y, z.</summary>
		string MakeLayer(string name, GeometryType type, string wkt, params double[] xyz)
		{
			string path = Path.Combine(root, name + ".shp");
			ShapeStorage storage = new ShapeStorage(path);
			// Every layer is created 2D/3D and gets one text field, Name, at attribute index 0.
			storage.Create(type, Dimension.MAP_2D3D);
			// A null WKT leaves the layer with no coordinate system.
			if (wkt != null)
				storage.SetWkt(wkt);
			storage.AddAttribute((int)AttributeType.ATT_TEXT, "Name", 20, 0);
			Line line = storage.NewLine();
			for (int i = 0; i < xyz.Length; i += 3)
			{
				global::MapData.AttributeCollection attributes = new global::MapData.AttributeCollection();
				// Points are one feature per triple, named by name plus its index, so Trees gives
				// Trees0 and Trees1; lines and areas put all triples into one feature named name.
				attributes.SetText(0, name + i / 3);
				if (type == GeometryType.GEOMETRY_POINT)
					storage.AddPoint(xyz[i], xyz[i + 1], xyz[i + 2], attributes);
				else
					line.AddPoint(xyz[i], xyz[i + 1], xyz[i + 2]);
			}
			if (type != GeometryType.GEOMETRY_POINT)
			{
				global::MapData.AttributeCollection attributes = new global::MapData.AttributeCollection();
				attributes.SetText(0, name);
				storage.AddLine(line, attributes);
			}
			storage.Close();
			return path;
		}

		/// <summary>Opens a map of the given layers in the given system as the Open job does.</summary>
		void OpenMap(string wkt, params string[] layers)
		{
			Map map = new Map();
			foreach (string layer in layers)
				map.AddLayer(layer);
			map.SetCoordSystemWkt(wkt);
			map.Save(Path.Combine(root, "Survey.map"));
			// The map object here only writes the file; the window's own OpenFile handler loads it
			// into MainForm.map.
			map.Clear();
			Dialogs.Call(mainForm, "OpenFile", Path.Combine(root, "Survey.map"));
			Assert.Equal(layers.Length, MainForm.map.GetLayerCount());
		}

		/// <summary>
		/// Types a file name into Mono's file dialog, picks its type and presses Open or Save, each
		/// once the dialog has listed its folder: Mono lists it on a thread of its own, which ends
		/// the process if the dialog is closed before the list is handed back.
		/// </summary>
		static bool AnswerFileDialog(Form form, string fileName, int filterIndex)
		{
			// Only exact ComboBox instances count: the first is the file type list, the second the
			// file name box. Returning false leaves the dialog unanswered, so the caller's flag
			// stays false and it tries again on its next call.
			ComboBox[] boxes = form.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToArray();
			Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Open" || b.Text == "Save");
			if (boxes.Length != 2 || button == null)
				return false;
			Control view = form.Controls.Cast<Control>().First(c => c.GetType().Name == "MWFFileView");
			// The listing thread is reached through private fields of the file view; while it is
			// alive, nothing is typed or pressed.
			System.Threading.Thread lister = Dialogs.Field<System.Threading.Thread>(Dialogs.Field<object>(view, "vfs"), "worker");
			if (lister != null && lister.IsAlive)
				return false;
			// filterIndex is one-based like a file dialog filter, SelectedIndex zero-based.
			if (boxes[0].SelectedIndex != filterIndex - 1)
			{
				// Another type lists the folder again.
				boxes[0].SelectedIndex = filterIndex - 1;
				return false;
			}
			boxes[1].Text = fileName;
			Dialogs.Post(form, delegate { button.PerformClick(); });
			return true;
		}

		static void Press(Form form, string buttonText)
		{
			// Button captions may carry '&' mnemonic markers, removed before comparing.
			Button button = form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText);
			Dialogs.Post(form, delegate { button.PerformClick(); });
		}

		[Theory]
		[InlineData("createPointShapeFile_Click", 1, GeometryType.GEOMETRY_POINT, Dimension.MAP_2D)]
		[InlineData("createLineShapeFileButton_Click", 2, GeometryType.GEOMETRY_LINE, Dimension.MAP_2D3D)]
		[InlineData("createPolygonShapeFile_Click", 1, GeometryType.GEOMETRY_AREA, Dimension.MAP_2D)]
		public void CreateLayerWritesTheShapefileInTheMapSystemWithItsMenuAttribute(string handler, int filterIndex, GeometryType type, Dimension dimension)
		{
			// The map is saved first so it has a file into which the new layer's path must be
			// written.
			MainForm.map.Save(Path.Combine(root, "Survey.map"));
			string path = Path.Combine(root, "Created.shp");
			bool fileNamed = false, systemAsked = false;
			string listed = null;
			// Answers in order: the file dialog until it is filled, the system dialog once with
			// OK, then the attribute dialog, where a Menu attribute Kind with items Oak and Pine
			// is added.
			Dialogs.Answer(delegate(Form form)
			{
				if (!fileNamed)
					fileNamed = AnswerFileDialog(form, path, filterIndex);
				else if (form is CoordinateSystemForm && !systemAsked)
				{
					systemAsked = true;
					Dialogs.Post(form, delegate { form.DialogResult = DialogResult.OK; });
				}
				else if (form is LayerAttributesForm)
				{
					Dialogs.Call(form, "addButton_Click", null, EventArgs.Empty);
					// addButton_Click adds the definition edited here at index 0.
					VectorLayer.MapLayerAttributeDefinition att = ((LayerAttributesForm)form).AttributeCollection[0];
					att.LayerAttributeName = "Kind";
					att.LayerAttributeType = VectorLayer.MapLayerAttributeType.Menu;
					Dialogs.Field<TextBoxX>(form, "menuTextBox").Text = "Oak" + Environment.NewLine + "Pine";
					ListBox list = Dialogs.Field<ListBox>(form, "attributeListBox");
					// The list's text is read before OK to check it shows the name with the
					// localized type in brackets.
					listed = list.GetItemText(list.Items[0]);
					Dialogs.Post(form, delegate { Dialogs.Call(form, "okButton_Click", null, EventArgs.Empty); });
					return true;
				}
				return false;
			});

			Dialogs.Call(mainForm, handler, null, EventArgs.Empty);

			Assert.True(systemAsked);
			Assert.Equal("Kind (" + global::MMO.Properties.Resources.Menu + ")", listed);
			Assert.Equal(path, MainForm.map.GetLayer(0).GetFilePath());
			Assert.Contains(path, File.ReadAllLines(Path.Combine(root, "Survey.map")));
			Assert.Equal("Created", Dialogs.Field<System.Windows.Forms.TreeView>(mainForm, "mapLayersTreeView").Nodes[0].Nodes[0].Text);

			ShapeLayer back = new ShapeLayer(path);
			Assert.True(back.GetStorage().Open());
			// Reading the file back checks what was written: the geometry, the dimension (2D/3D
			// for the line made with file type 2, 2D for the others with type 1), the map's WKT
			// and the Kind menu attribute.
			Assert.Equal(type, back.GetStorage().GetGeometryType());
			Assert.Equal(dimension, back.GetStorage().GetDimension());
			Assert.Equal(MainForm.map.GetCoordSystemWkt(), back.GetCoordSystemWkt());
			Assert.True(MainForm.coordSystem.Compare(back.GetCoordSystemWkt()));
			VectorLayer.MapLayerAttributeDefinition kind = Assert.Single(back.LayerAttributes.Cast<VectorLayer.MapLayerAttributeDefinition>());
			Assert.Equal("Kind", kind.name);
			Assert.Equal(VectorLayer.MapLayerAttributeType.Menu, kind.LayerAttributeType);
			Assert.Equal(new[] { "Oak", "Pine" }, kind.menuItems);
			back.Close();
		}

		[Fact]
		public void ImportSetsTheMapSystemFromTheFirstLayerAndAsksBeforeKeepingOthers()
		{
			// Trees sets the map system, zone 32N; Other is in zone 31N, Wells has no system and
			// Road matches.
			string trees = MakeLayer("Trees", GeometryType.GEOMETRY_POINT, Csl(32), 500000, 5000000, 0);
			string other = MakeLayer("Other", GeometryType.GEOMETRY_POINT, Csl(31), 920000, 5000000, 0);
			string wells = MakeLayer("Wells", GeometryType.GEOMETRY_POINT, null, 500020, 5000020, 0);
			string road = MakeLayer("Road", GeometryType.GEOMETRY_LINE, Csl(32), 499950, 4999950, 0, 500050, 4999950, 0);
			MainForm.map.Save(Path.Combine(root, "Survey.map"));
			bool fileNamed = false, systemAsked = false;
			var prompts = new System.Collections.Generic.List<string>();
			Dialogs.Answer(delegate(Form form)
			{
				// Several files go into the name box as quoted paths separated by spaces.
				if (!fileNamed)
					fileNamed = AnswerFileDialog(form, string.Join(" ", new[] { trees, other, wells, road }.Select(p => "\"" + p + "\"")), 1);
				else if (form is CoordinateSystemForm && !systemAsked)
				{
					systemAsked = true;
					Dialogs.Post(form, delegate { form.DialogResult = DialogResult.OK; });
				}
				else if (Dialogs.MessageText(form) != null && !prompts.Contains(Dialogs.MessageText(form)))
				{
					// Each distinct message is recorded once, so a prompt seen again is not
					// counted twice; answering stops after the second.
					prompts.Add(Dialogs.MessageText(form));
					// A layer in another system is refused, one with no system is kept.
					Press(form, prompts.Count == 1 ? "No" : "Yes");
					return prompts.Count == 2;
				}
				return false;
			});

			Dialogs.Call(mainForm, "importLayersButton_Click", null, EventArgs.Empty);

			Assert.True(systemAsked);
			Assert.Equal(new[]
			{
				string.Format(global::MMO.Properties.Resources.CoordSystemMismatchAreYouSure, "Other"),
				string.Format(global::MMO.Properties.Resources.CoordSystemUnknownAreYouSure, "Wells"),
			}, prompts);
			// Other is left out of both the map and Survey.map, whose first line is not a layer
			// path, hence Skip(1).
			Assert.Equal(new[] { "Trees", "Wells", "Road" }, Enumerable.Range(0, MainForm.map.GetLayerCount()).Select(i => MainForm.map.GetLayer(i).GetName()));
			Assert.Equal(new[] { trees, wells, road }, File.ReadAllLines(Path.Combine(root, "Survey.map")).Skip(1));
			Assert.Equal("UTM zone 32N", MainForm.coordSystem.GetSystemName());
			Assert.True(MainForm.coordSystem.Compare(MainForm.map.GetCoordSystemWkt()));
			// UTM is a grid, so MapLayer.isLatLon stays false.
			Assert.False(MapLayer.isLatLon);
		}

		[Fact]
		public void PointsFarFromTheCentreOfAViewAtTheFinestScaleArePaintedWithoutError()
		{
			// Zoom to fit over an empty layer leaves the finest scale at E 0, N 0.
			OpenMap(Csl(32), MakeLayer("Plots", GeometryType.GEOMETRY_POINT, Csl(32)));
			// At the finest scale the well at E 500150, N 4983000 lies very far from the view's
			// centre in pixels; painting must not throw, which is all this test asserts.
			MainForm.map.AddLayer(MakeLayer("Wells", GeometryType.GEOMETRY_POINT, Csl(32), 500150, 4983000, 0));
			MapView mapView = Dialogs.Field<MapView>(mainForm, "mapView");
			using (Bitmap bitmap = new Bitmap(200, 100))
			using (Graphics graph = Graphics.FromImage(bitmap))
				Dialogs.Call(mapView, "MapView_Paint", mapView, new PaintEventArgs(graph, new Rectangle(0, 0, 200, 100)));
		}

		[Fact]
		public void DeleteKeyRemovesTheSelectedLayerAndSelectsTheNextOne()
		{
			string trees = MakeLayer("Trees", GeometryType.GEOMETRY_POINT, Csl(32), 500000, 5000000, 0);
			string wells = MakeLayer("Wells", GeometryType.GEOMETRY_POINT, Csl(32), 500020, 5000020, 0);
			string road = MakeLayer("Road", GeometryType.GEOMETRY_LINE, Csl(32), 499950, 4999950, 0, 500050, 4999950, 0);
			OpenMap(Csl(32), trees, wells, road);
			MapLayer removed = MainForm.map.GetLayer(1);
			// Selecting in the tree makes the middle layer the one the Delete key acts on.
			mainForm.SelectMapLayerTreeViewItem(removed);

			Dialogs.Call(mainForm, "mapLayersTreeView_KeyDown", null, new KeyEventArgs(Keys.Delete));

			// The layer leaves the map and Survey.map, the next layer takes the selection, and the
			// shapefile stays on disk.
			Assert.Equal(new[] { "Trees", "Road" }, new[] { MainForm.map.GetLayer(0).GetName(), MainForm.map.GetLayer(1).GetName() });
			Assert.Equal(new[] { trees, road }, File.ReadAllLines(Path.Combine(root, "Survey.map")).Skip(1));
			Assert.Same(MainForm.map.GetLayer(1), Dialogs.Field<System.Windows.Forms.TreeView>(mainForm, "mapLayersTreeView").SelectedNode.Tag);
			Assert.True(File.Exists(wells));
		}

		/// <summary>The property grid's drop-down: shows the control in a holder form and waits till the holder is hidden.</summary>
		class DropDownService : IServiceProvider, IWindowsFormsEditorService
		{
			/// <summary>
			/// Plays the user's choice inside the drop-down.
			/// </summary>
			public Action<Control> pick;
			public Form holder = new Form();

			/// <summary>
			/// Returns itself for any requested service, so the editor finds the editor service
			/// here.
			/// </summary>
			public object GetService(Type serviceType) { return this; }
			public void CloseDropDown() { holder.Hide(); }
			public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }

			public void DropDownControl(Control control)
			{
				holder.Controls.Add(control);
				holder.Show();
				pick(control);
				// The pick must have hidden the holder and the list must no longer be in it by the
				// time the editor's click is handled.
				Assert.False(holder.Visible);
				Assert.Empty(holder.Controls);
			}
		}

		[Fact]
		public void StyleSetInThePropertyGridIsKeptInTheDrwFileAndReadBack()
		{
			string field = MakeLayer("Field", GeometryType.GEOMETRY_AREA, Csl(32), 0, 0, 0, 100, 0, 0, 100, 100, 0, 0, 0, 0);
			OpenMap(Csl(32), field);
			ShapeLayer layer = (ShapeLayer)MainForm.map.GetLayer(0);

			// An area shows its colour and fill, not a point symbol or a line style.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(layer);
			// Only these five properties are shown for an area.
			Assert.Equal(new[] { "LayerAttributes", "LayerColor", "LayerFill", "LayerName", "LayerScale" },
				properties.Cast<PropertyDescriptor>().Select(p => p.Name).OrderBy(n => n));
			PropertyDescriptor color = properties["LayerColor"];
			// Values are given as the localized names the grid shows and turned into values by
			// each property's converter.
			color.SetValue(layer, color.Converter.ConvertFrom(global::MMO.Properties.Resources.Red));
			PropertyDescriptor fill = properties["LayerFill"];
			fill.SetValue(layer, fill.Converter.ConvertFrom(global::MMO.Properties.Resources.DiagonalCross));
			// The scale is picked from the drop-down list with a click, which closes the list.
			PropertyDescriptor scale = properties["LayerScale"];
			DropDownService dropDown = new DropDownService();
			dropDown.pick = delegate(Control control)
			{
				((ListBox)control).SelectedItem = "1:5000";
				// OnClick is protected, so it is called through Dialogs to make the click that
				// closes the list.
				Dialogs.Call(control, "OnClick", EventArgs.Empty);
			};
			scale.SetValue(layer, ((UITypeEditor)scale.GetEditor(typeof(UITypeEditor))).EditValue(null, dropDown, layer.LayerScale));
			dropDown.holder.Dispose();
			// A typed scale between two entries of the list is taken to the smaller scale next to it.
			Assert.Equal(5000, scale.Converter.ConvertFrom("1:7000"));

			// No save is called: setting the properties wrote the .drw file beside the shapefile,
			// six lines ending with the scale, and a new ShapeLayer's LoadSettings must read all
			// three back.
			Assert.Equal(new[] { "0", "6", "1", "0", "6", "5000" }, File.ReadAllLines(Path.ChangeExtension(field, ".drw")));
			ShapeLayer back = new ShapeLayer(field);
			Assert.True(back.LoadSettings());
			Assert.Equal(new object[] { VectorLayer.LayerColorType.Red, VectorLayer.LayerFillType.DiagonalCross, 5000 },
				new object[] { back.LayerColor, back.LayerFill, back.LayerScale });
		}

		void ClickMap(MapView mapView, double x, double y)
		{
			Point screen = new Point();
			// LayerToScreen maps a layer point to pixels through the current view, so the click
			// lands on the given coordinates.
			MapLayer.LayerToScreen(new MapPoint(x, y), ref screen);
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, screen.X, screen.Y, 0);
			Dialogs.Call(mapView, "MapView_MouseDown", mapView, click);
			// Down and up at the same pixel make a click.
			Dialogs.Call(mapView, "MapView_MouseUp", mapView, click);
		}

		static GridItem GridRow(PropertyGrid grid, string label)
		{
			GridItem item = grid.SelectedGridItem;
			// Climbs to the root, then looks one level into each category, where the field rows
			// sit.
			while (item.Parent != null)
				item = item.Parent;
			return item.GridItems.Cast<GridItem>().SelectMany(g => g.GridItems.Count > 0 ? g.GridItems.Cast<GridItem>() : new[] { g }).First(g => g.Label == label);
		}

		[Fact]
		public void ClickedFeatureShowsItsAttributesWhichAreWrittenToTheDbfAndOfferTheMenuValues()
		{
			string trees = MakeLayer("Trees", GeometryType.GEOMETRY_POINT, Csl(32), 500000, 5000000, 0, 500040, 5000030, 0);
			ShapeStorage storage = new ShapeStorage(trees);
			storage.Open();
			// A second text field, Kind, at attribute index 1.
			storage.AddAttribute((int)AttributeType.ATT_TEXT, "Kind", 15, 0);
			storage.Close();
			// TreesKind.mnu, the layer name followed by the field name, supplies the menu values
			// the grid must offer for Kind.
			File.WriteAllLines(Path.Combine(root, "TreesKind.mnu"), new[] { "Oak", "Pine" });
			OpenMap(Csl(32), trees);
			MapView mapView = Dialogs.Field<MapView>(mainForm, "mapView");
			PropertyGrid grid = Dialogs.Field<PropertyGrid>(mainForm, "propertyGrid");

			ClickMap(mapView, 500000, 5000000);
			Assert.Equal("Trees0", GridRow(grid, "Name").Value);
			ClickMap(mapView, 500040, 5000030);
			// Clicking the second tree selects feature index 1 and hands it to the grid.
			Assert.Same(mainForm.selectedFeature, grid.SelectedObject);
			Assert.Equal(1, mainForm.selectedFeature.index);
			GridItem name = GridRow(grid, "Name");
			Assert.Equal("Trees1", name.Value);
			GridItem kind = GridRow(grid, "Kind");
			Assert.Equal(new[] { "Oak", "Pine" }, kind.PropertyDescriptor.Converter.GetStandardValues((ITypeDescriptorContext)kind).Cast<string>());

			// Two fields edited on one selection, each through its own row as Mono's grid makes them.
			name.PropertyDescriptor.SetValue(grid.SelectedObject, "Elm");
			kind.PropertyDescriptor.SetValue(grid.SelectedObject, "Pine");

			// A separate storage reads the .dbf back, showing both edits were written with no
			// save.
			ShapeStorage back = new ShapeStorage(trees);
			Assert.True(back.Open());
			global::MapData.AttributeCollection values = new global::MapData.AttributeCollection();
			Assert.True(back.GetAttributes(1, ref values));
			Assert.Equal("Elm", values.GetText(0));
			Assert.Equal("Pine", values.GetText(1));
		}

		[Theory]
		[InlineData(0)]
		[InlineData(32)]
		public void MeasuredAreaOfAFieldIsTheSameInALatLonAndAUtmMap(int cslLine)
		{
			// A triangle near 45 N 9 E with 100 m sides along the meridian and the parallel.
			double[] lat = { 45.0, 45.0 + 100 / 111131.745, 45.0 };
			// 100 m is 100/111131.745 degrees of latitude and 100/78846.81 degrees of longitude at
			// 45 N, so the triangle's legs are 100 m and its area 5000 m².
			double[] lon = { 9.0, 9.0, 9.0 + 100 / 78846.81 };
			MCoordSystemEx coordSystem = MainForm.coordSystem;
			Assert.True(coordSystem.SetFromWKT(Csl(cslLine)));
			Areameter areameter = new Areameter();
			// Scales the system's coordinates to its default units before they reach the
			// areameter.
			double coeff = coordSystem.GetDefaultUnitsPerUnit();
			for (int i = 0; i < 3; i++)
			{
				double x = 0, y = 0, z = 0, e = 0, n = 0, h = 0;
				coordSystem.LghToWgs(lat[i] * Math.PI / 180, lon[i] * Math.PI / 180, 0, ref x, ref y, ref z);
				coordSystem.WgsToLocal(x, y, z, ref e, ref n, ref h);
				// As MapView.DrawMeasurement steps the map points: y first, in the system's units.
				areameter.Step(n * coeff, e * coeff, ((MCoordSystem)coordSystem).IsLatLon());
			}

			// UTM shrinks lengths by 0.9996 on its central meridian.
			double scale = cslLine == 0 ? 1.0 : 0.9996 * 0.9996;
			// 5000 m² / 10000 is 0.5 in the lat/lon map; in UTM 0.5 × 0.99920016 = 0.4996, which
			// still rounds to 0.500 at three decimals.
			Assert.Equal(0.5 * scale, Map.SqMetersToAreaUnits(Math.Abs(areameter.GetArea())) / 10000, 3);
		}

		[Theory]
		[InlineData(0, "^Latitude: 45°00'03\\.\\d{5}\" N - Longitude: 6°00'03\\.\\d{5}\" E$", "Latitude: 45°00'00.00000\" N - Longitude: 6°00'07.20000\" E - Height: 102.000")]
		[InlineData(32, "^Easting: 5000(99|100)\\.\\d{3} - Northing: 500(0099|0100)\\.\\d{3}$", "Easting: 500000.000 - Northing: 5000200.000 - Height: 102.000")]
		public void StatusBarShowsTheCursorAndTheVertexOfTheSliderInTheMapUnits(int cslLine, string cursorText, string vertexText)
		{
			// Three vertices with heights 100 to 102; the cursor is put on the middle one.
			double[] xyz = cslLine == 0
				? new[] { 6.0, 45.0, 100, 6.001, 45.001, 101, 6.002, 45.0, 102 }
				: new[] { 500000.0, 5000000, 100, 500100, 5000100, 101, 500000, 5000200, 102 };
			OpenMap(Csl(cslLine), MakeLayer("Track", GeometryType.GEOMETRY_LINE, Csl(cslLine), xyz));
			Point screen = new Point();
			MapLayer.LayerToScreen(new MapPoint(xyz[3], xyz[4]), ref screen);

			// 6.001° and 45.001° are 3.6" past the whole degree, so the seconds must start with
			// 03; in UTM the middle vertex is E 500100, N 5000100, give or take a pixel.
			Dialogs.Call(mainForm, "mapView_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, screen.X, screen.Y, 0));
			// The cursor is a pixel, which may fall a little off the vertex.
			Assert.Matches(cursorText, Dialogs.Field<LabelItem>(mainForm, "statusLabel").Text);

			mainForm.SelectFeature((VectorLayer)MainForm.map.GetLayer(0), 0);
			SliderItem slider = Dialogs.Field<SliderItem>(mainForm, "statusSlider");
			// Three vertices make the slider run 0 to 2; value 2 shows the last one, where 0.002°
			// is 7.2" and the height 102.
			Assert.Equal(2, slider.Maximum);
			slider.Value = 2;
			Assert.Equal(vertexText, Dialogs.Field<LabelItem>(mainForm, "statusLabel").Text);
		}

		/// <summary>The coordinate-system dialog reading the given system files, as the program reads them beside itself.</summary>
		CoordinateSystemForm SystemForm(string userCsl)
		{
			CoordinateSystemForm form = new CoordinateSystemForm(MainForm.coordSystem);
			// The private file paths are set by reflection before the form loads, so the dialog
			// reads the shipped Predefined.csl and the given user file.
			typeof(CoordinateSystemForm).GetField("strPredifinedFile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(form, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Predefined.csl"));
			typeof(CoordinateSystemForm).GetField("strUserFile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(form, userCsl);
			return form;
		}

		static double Parameter(MCoordSystemEx coordSystem, string name)
		{
			// First throws if no parameter has the name.
			int i = Enumerable.Range(0, coordSystem.GetProjectionParamCount()).First(p => coordSystem.GetProjectionParamName(p) == name);
			return coordSystem.GetProjectionParamValue(i);
		}

		[Fact]
		public void SystemDialogSelectsTheMapSystemFromPredefinedCslAndTakesAnotherZone()
		{
			// The map system before the dialog opens; the dialog must preselect it in its three
			// lists.
			Assert.True(MainForm.coordSystem.SetFromWKT(Csl(32)));
			string[] selected = null;
			Dialogs.Answer(delegate(Form form)
			{
				ComboBox grids = Dialogs.Field<ComboBox>(form, "m_GridsList");
				selected = new[] { Dialogs.Field<ComboBox>(form, "m_CountriesList").Text, Dialogs.Field<ComboBox>(form, "m_DatumsList").Text, grids.Text };
				grids.SelectedItem = "UTM zone 33N";
				// Setting SelectedItem in code does not raise SelectionChangeCommitted, so the
				// handler is called as the user's choice would.
				Dialogs.Call(form, "m_GridsList_SelectionChangeCommitted", null, EventArgs.Empty);
				Dialogs.Post(form, delegate { form.DialogResult = DialogResult.OK; });
				return true;
			});

			using (CoordinateSystemForm form = SystemForm(Path.Combine(root, "User.csl")))
				Assert.Equal(DialogResult.OK, form.ShowDialog());

			Assert.Equal(new[] { "UTM", "WGS 84", "UTM zone 32N" }, selected);
			Assert.Equal("UTM zone 33N", MainForm.coordSystem.GetSystemName());
			// UTM central meridians are 6 × zone − 183 degrees, so zone 33 gives 15.
			Assert.Equal(15.0, Parameter(MainForm.coordSystem, "central_meridian"));
		}

		[Fact]
		public void NewSystemRefusesAnInvalidParameterThenGoesToUserCslAndIsListedAgain()
		{
			string userCsl = Path.Combine(root, "User.csl");
			List<string> refusals = new List<string>();
			string semiMajorAxis = null;
			bool stripUnderPages = false;
			int step = 0;
			// step orders the answers: New in the main dialog, then three passes of the parameter
			// dialog, shown again after each refusal, then OK in the main dialog; any message box
			// is recorded and closed first.
			Dialogs.Answer(delegate(Form form)
			{
				if (Dialogs.MessageText(form) != null)
				{
					refusals.Add(Dialogs.MessageText(form));
					form.Close();
				}
				else if (form is CoordinateSystemForm && step == 0)
				{
					step = 1;
					Dialogs.Post(form, delegate { Dialogs.Call(form, "newButton_Click", null, EventArgs.Empty); });
				}
				else if (form is CoordinateSystemParamForm && step < 4)
				{
					TextBoxX[] values = Dialogs.Field<TextBoxX[]>(form, "paramTextBox");
					TextBoxX a = Dialogs.Field<TextBoxX>(form, "aTextBox");
					// step++ compares before incrementing: the first pass sees 1 and enters
					// "east", refused as not a number; the second leaves step at 3 and zeroes the
					// axis, refused as invalid; the third leaves 4 and restores the axis, so the
					// system is accepted.
					if (step++ == 1)
					{
						// The tab strip lies under the pages, which fill the control from its top.
						DevComponents.DotNetBar.TabControl tabs = Dialogs.Field<DevComponents.DotNetBar.TabControl>(form, "tabControl");
						stripUnderPages = tabs.Controls.OfType<ToolStrip>().Single().Bottom == tabs.ClientSize.Height;
						ComboBox projection = Dialogs.Field<ComboBox>(form, "projectionComboBox");
						projection.SelectedItem = "Transverse_Mercator";
						Dialogs.Call(form, "projectionComboBox_SelectionChangeCommitted", projection, EventArgs.Empty);
						Dialogs.Field<TextBoxX>(form, "systemNameTextBox").Text = "Site Grid";
						values[1].Text = "east";
					}
					else if (step == 3)
					{
						// An ellipsoid without size is refused by SetFromWKT.
						values[1].Text = "12";
						semiMajorAxis = a.Text;
						a.Text = "0";
					}
					else
						a.Text = semiMajorAxis;
					Dialogs.Post(form, delegate { Dialogs.Field<ButtonX>(form, "okButton").PerformClick(); });
				}
				else if (form is CoordinateSystemForm && step >= 3)
				{
					Dialogs.Post(form, delegate { form.DialogResult = DialogResult.OK; });
					return true;
				}
				return false;
			});

			using (CoordinateSystemForm form = SystemForm(userCsl))
				Assert.Equal(DialogResult.OK, form.ShowDialog());

			Assert.True(stripUnderPages);
			Assert.Equal(new[] { global::MMO.Properties.Resources.PleaseEnterNumber, global::MMO.Properties.Resources.InvalidParameters }, refusals);
			// User.csl holds exactly one line, the new system as a COMPD_CS named
			// country/datum/name.
			string line = Assert.Single(File.ReadAllLines(userCsl));
			Assert.StartsWith("COMPD_CS[\"USER/NEW/Site Grid\",PROJCS[", line);
			Assert.Contains("PARAMETER[\"central_meridian\",12]", line);
			Assert.Equal("Site Grid", MainForm.coordSystem.GetSystemName());
			Assert.Equal(12.0, Parameter(MainForm.coordSystem, "central_meridian"));

			// The next dialog lists the user system and selects it for the current system.
			using (CoordinateSystemForm again = SystemForm(userCsl))
			{
				// Running the Load handler fills the lists without showing the form.
				Dialogs.Call(again, "CoordinateSystemForm_Load", null, EventArgs.Empty);
				Assert.Equal(new[] { "USER", "NEW", "Site Grid" }, new[] { "m_CountriesList", "m_DatumsList", "m_GridsList" }.Select(f => Dialogs.Field<ComboBox>(again, f).Text));
			}
		}

		[Fact]
		public void NewSystemReplacesTheUserSystemOfItsNameAndKeepsTheOtherUserLines()
		{
			// The map's system is on no list, so the dialog appends it after the user systems.
			Assert.True(MainForm.coordSystem.SetFromWKT(Csl(32).Replace("UTM/WGS 84/UTM zone 32N", "Local/WGS 84/Site")));
			// A system named by its projection, the last of the known types, one of the new
			// system's name and a blank line.
			string userCsl = Path.Combine(root, "User.csl");
			// The OSTN line must survive unchanged, as lines[0] checks.
			string ostn = Csl(32).Replace("UTM/WGS 84/UTM zone 32N", "UK/WGS 84").Replace("\"Transverse_Mercator\"", "\"Transverse_Mercator_OSTN02\"") + ";";
			// The second line has the new system's full name and must be replaced; the empty line
			// must be dropped.
			File.WriteAllLines(userCsl, new[] { ostn, Csl(32).Replace("UTM/WGS 84/UTM zone 32N", "USER/NEW/Site Grid") + ";", "" });
			object[] countries = null;
			int step = 0;
			// New ▸ Transverse Mercator "Site Grid" with central meridian 12, then OK in both dialogs.
			Dialogs.Answer(delegate(Form form)
			{
				if (form is CoordinateSystemForm && step == 0)
				{
					step = 1;
					// The country list is captured on first showing to check the OSTN user system
					// is listed under UK.
					countries = Dialogs.Field<ComboBox>(form, "m_CountriesList").Items.Cast<object>().ToArray();
					Dialogs.Post(form, delegate { Dialogs.Call(form, "newButton_Click", null, EventArgs.Empty); });
				}
				else if (form is CoordinateSystemParamForm && step == 1)
				{
					step = 2;
					ComboBox projection = Dialogs.Field<ComboBox>(form, "projectionComboBox");
					projection.SelectedItem = "Transverse_Mercator";
					Dialogs.Call(form, "projectionComboBox_SelectionChangeCommitted", projection, EventArgs.Empty);
					Dialogs.Field<TextBoxX>(form, "systemNameTextBox").Text = "Site Grid";
					Dialogs.Field<TextBoxX[]>(form, "paramTextBox")[1].Text = "12";
					Dialogs.Post(form, delegate { Dialogs.Field<ButtonX>(form, "okButton").PerformClick(); });
				}
				else if (form is CoordinateSystemForm && step == 2)
				{
					Dialogs.Post(form, delegate { form.DialogResult = DialogResult.OK; });
					return true;
				}
				return false;
			});

			using (CoordinateSystemForm form = SystemForm(userCsl))
				Assert.Equal(DialogResult.OK, form.ShowDialog());

			Assert.Contains("UK", countries);
			string[] lines = File.ReadAllLines(userCsl);
			// The OSTN line is kept as it was, the old Site Grid is replaced by the new one and
			// the blank line is gone.
			Assert.Equal(2, lines.Length);
			Assert.Equal(ostn, lines[0]);
			Assert.StartsWith("COMPD_CS[\"USER/NEW/Site Grid\",PROJCS[", lines[1]);
			Assert.Contains("PARAMETER[\"central_meridian\",12]", lines[1]);
			Assert.Equal(12.0, Parameter(MainForm.coordSystem, "central_meridian"));
		}

		[Fact]
		public void NewSystemRefusedAsAGridIsTakenAsLatitudeLongitudeAndAFailedSaveIsReported()
		{
			// The folder of the user list is missing, so the new system cannot be saved there.
			string userCsl = Path.Combine(root, "missing", "User.csl");
			List<string> messages = new List<string>();
			string semiMajorAxis = null;
			int step = 0;
			Dialogs.Answer(delegate(Form form)
			{
				if (Dialogs.MessageText(form) != null)
				{
					messages.Add(Dialogs.MessageText(form));
					form.Close();
				}
				else if (form is CoordinateSystemForm && step == 0)
				{
					step = 1;
					Dialogs.Post(form, delegate { Dialogs.Call(form, "newButton_Click", null, EventArgs.Empty); });
				}
				else if (form is CoordinateSystemParamForm && step < 3)
				{
					// The first pass picks Transverse_Mercator with a zero axis, which is refused;
					// the second picks item 0 and restores the axis.
					ComboBox projection = Dialogs.Field<ComboBox>(form, "projectionComboBox");
					TextBoxX a = Dialogs.Field<TextBoxX>(form, "aTextBox");
					// A grid on an ellipsoid without size is refused, then taken as latitude/longitude.
					projection.SelectedIndex = step++ == 1 ? projection.Items.IndexOf("Transverse_Mercator") : 0;
					Dialogs.Call(form, "projectionComboBox_SelectionChangeCommitted", projection, EventArgs.Empty);
					if (step == 2)
					{
						Dialogs.Field<TextBoxX>(form, "systemNameTextBox").Text = "Site Grid";
						semiMajorAxis = a.Text;
						a.Text = "0";
					}
					else
						a.Text = semiMajorAxis;
					Dialogs.Post(form, delegate { Dialogs.Field<ButtonX>(form, "okButton").PerformClick(); });
				}
				else if (form is CoordinateSystemForm && step == 3)
				{
					Dialogs.Post(form, delegate { form.DialogResult = DialogResult.OK; });
					return true;
				}
				return false;
			});

			using (CoordinateSystemForm form = SystemForm(userCsl))
				Assert.Equal(DialogResult.OK, form.ShowDialog());

			// Two messages: the refused parameters, then the failed save naming the missing
			// folder; the system is still taken, as latitude/longitude.
			Assert.Equal(2, messages.Count);
			Assert.Equal(global::MMO.Properties.Resources.InvalidParameters, messages[0]);
			Assert.Contains("missing", messages[1]);
			Assert.True(MainForm.coordSystem.IsLatLon());
		}
	}
}
