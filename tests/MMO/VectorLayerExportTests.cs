using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MapData;
using MMO;
using TransfoProxy;
using Xunit;

namespace Tests.MMO
{
	/// <summary>
	/// The export of the map's vector layers as MainForm's Export button runs it once the save
	/// dialog has answered: VectorLayerExportForm shown over the map's layers (opened by Map as
	/// the program opens them), in the map's coordinate system from Predefined.csl.
	/// </summary>
	public class VectorLayerExportTests : IDisposable
	{
		static readonly XNamespace kml = "http://www.opengis.net/kml/2.2";
		const string Utm31N = "COMPD_CS[\"UTM/WGS 84/UTM zone 31N\"";
		const string Wgs84 = "COMPD_CS[\"World Geodetic System/WGS 84\"";

		readonly string folder = Path.Combine(Path.GetTempPath(), "ExportTests-" + Guid.NewGuid().ToString("N"));
		readonly MCoordSystemEx savedSystem = MainForm.coordSystem;
		readonly CultureInfo savedCulture = Thread.CurrentThread.CurrentCulture;
		readonly VectorLayerCollection layers = new VectorLayerCollection();

		public VectorLayerExportTests()
		{
			Directory.CreateDirectory(folder);
			// The text tables use the current culture's list separator and number format.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		public void Dispose()
		{
			Thread.CurrentThread.CurrentCulture = savedCulture;
			MainForm.coordSystem = savedSystem;
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// A map in the system whose Predefined.csl entry starts with system: a 3D point layer, a
		/// line layer, an area layer and a point layer with no feature, each with a text and a
		/// number field. Coordinates in UTM zone 31N, or in degrees near the same place.
		/// </summary>
		void MakeMap(string system)
		{
			string wkt = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Predefined.csl"))
				.First(l => l.StartsWith(system)).TrimEnd(';');
			MainForm.coordSystem = new MCoordSystemEx();
			Assert.True(MainForm.coordSystem.SetFromWKT(wkt));

			bool latLon = system == Wgs84;
			Map map = new Map();
			map.AddLayer(Layer("Poles", GeometryType.POINT, Dimension.XYZ, latLon
				? new[] { new[] { 3.0, 45.0, 100.0 }, new[] { 3.001, 45.0005, 120.0 } }
				: new[] { new[] { 500000.0, 4982950.4002, 100.0 }, new[] { 500100.0, 4983000.0, 120.0 } }));
			map.AddLayer(Layer("Fence", GeometryType.ARC, Dimension.XY, latLon
				? new[] { new[] { 3.0, 45.0, 0, 3.001, 45.0005, 0, 3.002, 45.001, 0 } }
				: new[] { new[] { 500000.0, 4982950.4002, 0, 500100.0, 4983000.0, 0, 500200.0, 4983100.0, 0 } }));
			map.AddLayer(Layer("Field", GeometryType.POLYGON, Dimension.XY, latLon
				? new[] { new[] { 3.0, 45.0, 0, 3.001, 45.0, 0, 3.001, 45.001, 0, 3.0, 45.0, 0 } }
				: new[] { new[] { 500000.0, 4983000.0, 0, 500100.0, 4983000.0, 0, 500100.0, 4983100.0, 0, 500000.0, 4983000.0, 0 } }));
			map.AddLayer(Layer("Empty", GeometryType.POINT, Dimension.XY));
			// As exportButton_Click collects the visible vector layers.
			layers.AddRange(map.VectorLayers().Cast<global::MapData.VectorLayer>());
			layers.Sort();
		}

		string Layer(string name, GeometryType type, Dimension dimension, params double[][] features)
		{
			ShapeStorage storage = new ShapeStorage(Path.Combine(folder, name + ".shp"));
			Assert.True(storage.Create(type, dimension));
			storage.AddAttribute((int)AttributeType.CHARACTER, "NAME", 20, 0);
			storage.AddAttribute((int)AttributeType.NUMERIC, "SIZE", 10, 2);
			for (int i = 0; i < features.Length; i++)
			{
				Line line = new Line();
				for (int j = 0; j < features[i].Length; j += 3)
					line.AddPoint(features[i][j], features[i][j + 1], features[i][j + 2]);
				AttributeCollection attributes = new AttributeCollection();
				attributes.SetText(0, name + (i + 1));
				attributes.SetNumber(1, 1.25 * (i + 1));
				Assert.True(storage.AddLine(line, attributes));
			}
			return storage.GetFilePath();
		}

		/// <summary>
		/// Shows the form as exportButton_Click does; the export runs when it is shown, then the
		/// user closes it. A cancel is a click on Cancel posted when the form loads, which the form
		/// takes at the first DoEvents of the export.
		/// </summary>
		VectorLayerExportForm Export(string fileName, VectorLayerExportForm.ExportType format, bool cancel = false)
		{
			VectorLayerExportForm form = new VectorLayerExportForm(layers, Path.Combine(folder, "Export", fileName));
			form.ExportFormat = format;
			if (cancel)
				form.Load += (s, e) => form.BeginInvoke(new MethodInvoker(() => form.CancelButton.PerformClick()));
			form.Shown += (s, e) => form.Close();
			Directory.CreateDirectory(Path.Combine(folder, "Export"));
			form.ShowDialog();
			form.Dispose();
			return form;
		}

		static double[][] Coordinates(XElement placemark)
		{
			return ((string)placemark.Descendants(kml + "coordinates").Single()).Split(' ')
				.Select(t => t.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
		}

		static void AssertPosition(double[] expected, double[] actual)
		{
			// 1e-9 degree is about 0.1 mm.
			Assert.Equal(expected.Length, actual.Length);
			Assert.InRange(actual[0] - expected[0], -1e-9, 1e-9);
			Assert.InRange(actual[1] - expected[1], -1e-9, 1e-9);
			if (expected.Length == 3)
				Assert.InRange(actual[2] - expected[2], -1e-6, 1e-6);
		}

		[Fact]
		public void KmlExportHasAFolderPerLayerWithItsStyleAndTheFeaturesInWgs84()
		{
			MakeMap(Utm31N);

			VectorLayerExportForm form = Export("survey.kml", VectorLayerExportForm.ExportType.KML);

			string file = Path.Combine(folder, "Export", "survey.kml");
			Assert.Equal(new[] { file }, form.ExportFileNames);
			XElement document = XDocument.Load(file).Root.Element(kml + "Document");
			Assert.Equal("survey", (string)document.Element(kml + "name"));
			Dictionary<string, XElement> styles = document.Elements(kml + "Style").ToDictionary(s => (string)s.Attribute("id"));
			Assert.Equal(new[] { "Diamond1", "Solid-Black", "Thin-Black" }, styles.Keys.OrderBy(k => k, StringComparer.Ordinal));
			Assert.Equal(((global::MMO.VectorLayer)layers[0]).GetWebIconPath(), (string)styles["Diamond1"].Descendants(kml + "href").Single());

			Assert.Equal(new[] { "Poles", "Fence", "Field", "Empty" }, document.Elements(kml + "Folder").Select(f => (string)f.Element(kml + "name")));
			Dictionary<string, List<XElement>> folders = document.Elements(kml + "Folder")
				.ToDictionary(f => (string)f.Element(kml + "name"), f => f.Elements(kml + "Placemark").ToList());
			Assert.Empty(folders["Empty"]);
			Assert.Equal(new[] { "#Diamond1", "#Diamond1", "#Thin-Black", "#Solid-Black" },
				document.Descendants(kml + "Placemark").Select(p => (string)p.Element(kml + "styleUrl")));
			Assert.Equal(new[] { "NAME=Poles2", "SIZE=2.5" }, folders["Poles"][1].Descendants(kml + "Data")
				.Select(d => (string)d.Attribute("name") + "=" + (string)d.Element(kml + "value")));

			// Longitude, latitude and ellipsoidal height, as PROJ's cs2cs converts the UTM points.
			AssertPosition(new[] { 3.0, 45.0, 100.0 }, Coordinates(folders["Poles"][0]).Single());
			AssertPosition(new[] { 3.0012687991, 45.0004464865, 120.0 }, Coordinates(folders["Poles"][1]).Single());
			double[][] fence = Coordinates(folders["Fence"][0]);
			Assert.Equal(3, fence.Length);
			AssertPosition(new[] { 3.0025376379, 45.0013466579 }, fence[2]);
			double[][] field = Coordinates(folders["Field"][0]);
			Assert.Equal(4, field.Length);
			Assert.Equal(field[0], field[3]);
			Assert.Contains(field, p => Math.Abs(p[0] - 3.0012688190) < 1e-9 && Math.Abs(p[1] - 45.0013466790) < 1e-9);
			Assert.Equal("Polygon", folders["Field"][0].Descendants(kml + "coordinates").Single().Parent.Parent.Parent.Name.LocalName);
		}

		[Theory]
		[InlineData(Utm31N, "Easting,Northing", "500000,4982950.4002", "500200,4983100")]
		[InlineData(Wgs84, "Longitude,Latitude", "3,45", "3.002,45.001")]
		public void AsciiExportWritesATablePerLayerInTheMapsCoordinates(string system, string header, string first, string last)
		{
			MakeMap(system);

			VectorLayerExportForm form = Export("survey.txt", VectorLayerExportForm.ExportType.ASCII);

			string[] files = new[] { "Poles", "Fence", "Field", "Empty" }.Select(l => Path.Combine(folder, "Export", "survey." + l + ".txt")).ToArray();
			Assert.Equal(files, form.ExportFileNames);
			string[] poles = File.ReadAllLines(files[0]);
			Assert.Equal(3, poles.Length);
			Assert.Equal(header + ",Height,NAME,SIZE", poles[0]);
			Assert.Equal(first + ",100,Poles1,1.25", poles[1]);
			string[] fence = File.ReadAllLines(files[1]);
			Assert.Equal(new[] { header + ",NAME,SIZE", first + ",Fence1,1.25" }, fence.Take(2));
			Assert.Equal(new[] { 4, 5 }, new[] { fence.Length, File.ReadAllLines(files[2]).Length });
			Assert.Equal(last + ",Fence1,1.25", fence[3]);
			Assert.Empty(File.ReadAllLines(files[3]));
		}

		[Theory]
		[InlineData(VectorLayerExportForm.ExportType.KML)]
		[InlineData(VectorLayerExportForm.ExportType.ASCII)]
		public void CancelStopsTheExportBeforeAnyFileIsWritten(VectorLayerExportForm.ExportType format)
		{
			MakeMap(Utm31N);

			VectorLayerExportForm form = Export("survey.out", format, cancel: true);

			Assert.True(form.Cancelled);
			Assert.Empty(form.ExportFileNames);
			Assert.Empty(Directory.GetFiles(Path.Combine(folder, "Export")));
		}
	}
}
