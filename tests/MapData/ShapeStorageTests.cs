/*
 * Writes shapefile layers with ShapeStorage and reads them back through a second instance opened
 * on the same files while the first is still open. Each test therefore shows that an edit is on
 * disk without a Close. The tests cover points with heights and fields, lines and areas with an
 * edited feature, a field added to a table that has records, the .prj coordinate system, replacing
 * an existing layer, and a closed storage refusing edits.
 */
using System;
using System.IO;
using MapData;
using Xunit;

namespace Tests.MapData
{
	/// <summary>
	/// Shapefile layers as the program makes and edits them: MainForm creates layers, adds their
	/// fields and features, and never closes them, so every edit must reach the files at once.
	/// </summary>
	public class ShapeStorageTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "MapDataTests-" + Guid.NewGuid().ToString("N"));

		public ShapeStorageTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Asserts that Open succeeds, so a missing or unreadable file fails the test here.
		/// </summary>
		ShapeStorage Reopen(string path)
		{
			ShapeStorage storage = new ShapeStorage(path);
			Assert.True(storage.Open());
			return storage;
		}

		/// <summary>
		/// Takes x, y, z triples.
		/// </summary>
		static Line NewLine(params double[] xyz)
		{
			Line line = new Line();
			for (int i = 0; i < xyz.Length; i += 3)
				line.AddPoint(xyz[i], xyz[i + 1], xyz[i + 2]);
			return line;
		}

		[Fact]
		public void PointLayerWithHeightsAndThreeFieldsIsReadBackFromTheFiles()
		{
			string path = Path.Combine(folder, "Points.shp");
			ShapeStorage storage = new ShapeStorage(path);
			// MAP_2D3D makes a layer with heights, and it reads back as Dimension.XYZ.
			Assert.True(storage.Create(GeometryType.GEOMETRY_POINT, Dimension.MAP_2D3D));
			// The number field is 15 wide with 3 decimals, so 5432.1234 is stored as 5432.123.
			storage.AddAttribute((int)AttributeType.ATT_TEXT, "Name", 12, 0);
			storage.AddAttribute((int)AttributeType.ATT_NUMBER, "Northing 1", 15, 3);
			storage.AddAttribute((int)AttributeType.ATT_TRUE, "Used", 15, 0);

			AttributeCollection attributes = new AttributeCollection();
			attributes.SetText(0, "Hydrant");
			attributes.SetNumber(1, 5432.1234);
			attributes.SetTrue(2, true);
			storage.AddPoint(600000.5, 200000.25, 431.75, attributes);
			// Only field 1 is set, so the unset text reads back as "" and the unset flag as false.
			AttributeCollection sparse = new AttributeCollection();
			sparse.SetNumber(1, 7.5);
			storage.AddPoint(600010.0, 200020.0, 432.0, sparse);
			// SetPoint overwrites the second point, index 1, in place.
			storage.SetPoint(1, 600011.0, 200021.0, 433.5);

			// The first storage is left open, as the program leaves its layers.
			ShapeStorage reopened = Reopen(path);
			Assert.Equal(GeometryType.TYPE_POINT, reopened.GetGeometryType());
			Assert.Equal(Dimension.XYZ, reopened.GetDimension());
			Assert.Equal(2, reopened.GetFeatureCount());

			double x = 0, y = 0, z = 0;
			Assert.True(reopened.GetPoint(1, ref x, ref y, ref z));
			Assert.Equal(new[] { 600011.0, 200021.0, 433.5 }, new[] { x, y, z });
			MapPoint point = new MapPoint();
			Assert.True(reopened.GetPoint(0, ref point));
			Assert.Equal(600000.5, point.x);
			Assert.Equal(200000.25, point.y);

			Assert.Equal(3, reopened.GetAttributeCount());
			string name = "";
			// 50 is the longest name length asked for.
			reopened.GetAttributeName(1, ref name, 50);
			Assert.Equal("Northing 1", name);
			Assert.Equal(new[] { AttributeType.Text, AttributeType.Number, AttributeType.Boolean },
				new[] { reopened.GetAttributeType(0), reopened.GetAttributeType(1), reopened.GetAttributeType(2) });
			Assert.Equal(12, reopened.GetAttributeMaxTextLength(0));
			// For a number field the text length is its field width, 15.
			Assert.Equal(15, reopened.GetAttributeMaxTextLength(1));
			Assert.Equal(3, reopened.GetAttributePrecision(1));

			AttributeCollection values = new AttributeCollection();
			Assert.True(reopened.GetAttributes(0, ref values));
			Assert.Equal("Hydrant", values.GetText(0));
			Assert.Equal(5432.123, values.GetNumber(1), 6);
			Assert.True(values.IsTrue(2));
			Assert.True(reopened.GetAttributes(1, ref values));
			Assert.Equal("", values.GetText(0));
			Assert.Equal(7.5, values.GetNumber(1));
			Assert.False(values.IsTrue(2));
		}

		[Theory]
		[InlineData(GeometryType.GEOMETRY_LINE)]
		[InlineData(GeometryType.GEOMETRY_AREA)]
		public void LinesAndAreasKeepTheirPointsAndHeights(GeometryType type)
		{
			string path = Path.Combine(folder, "Features.shp");
			ShapeStorage storage = new ShapeStorage(path);
			Assert.True(storage.Create(type, Dimension.MAP_2D3D));
			// Clockwise, as shapefiles keep outer rings.
			storage.AddLine(NewLine(0, 0, 10, 0, 100, 11, 100, 100, 12, 100, 0, 13), new AttributeCollection());
			storage.AddLine(NewLine(0, 0, 1, 0, 50, 2, 50, 50, 3), new AttributeCollection());
			// The second feature is read back, its point 1 is moved from (0, 50) to (0, 60, 2.5),
			// and it is written again with SetLine.
			Line moved = storage.NewLine();
			Assert.True(storage.GetLine(1, moved));
			moved.SetPoint(1, 0, 60, 2.5);
			storage.SetLine(1, moved);

			ShapeStorage reopened = Reopen(path);
			Assert.Equal(type, reopened.GetGeometryType());
			Line line = reopened.NewLine();
			Assert.True(reopened.GetLine(0, line));
			Assert.True(reopened.GetLine(1, line));
			// The reused line holds only the second feature; an area comes back closed.
			Assert.Equal(type == GeometryType.GEOMETRY_AREA ? 4 : 3, line.GetPointCount());
			double x = 0, y = 0, z = 0;
			Assert.True(line.GetPoint(1, ref x, ref y, ref z));
			Assert.Equal(new[] { 0.0, 60.0, 2.5 }, new[] { x, y, z });
			Assert.True(line.GetPoint(2, ref x, ref y, ref z));
			Assert.Equal(new[] { 50.0, 50.0, 3.0 }, new[] { x, y, z });
			Assert.True(line.GetPoint(line.GetPointCount() - 1, ref x, ref y, ref z));
			// An area's last point repeats its first, so x is 0; a line ends at its own last
			// point, x 50.
			Assert.Equal(type == GeometryType.GEOMETRY_AREA ? 0.0 : 50.0, x);

			MapRectangle bounds = new MapRectangle();
			reopened.GetBounds(ref bounds);
			// The layer bounds cover both features and come from the large square.
			Assert.Equal(new[] { 0.0, 0.0, 100.0, 100.0 }, new[] { bounds.XMin, bounds.YMin, bounds.XMax, bounds.YMax });
		}

		[Fact]
		public void AddAttributeAppendsAnEmptyFieldToATableWithRecords()
		{
			string path = Path.Combine(folder, "Table.shp");
			ShapeStorage storage = new ShapeStorage(path);
			storage.Create(GeometryType.GEOMETRY_POINT, Dimension.MAP_2D);
			storage.AddAttribute((int)AttributeType.CHARACTER, "Code", 8, 0);
			AttributeCollection attributes = new AttributeCollection();
			attributes.SetText(0, "A1");
			storage.AddPoint(1, 2, 0, attributes);

			// A field added after a record exists is appended to every record and left empty in
			// the old one.
			Assert.True(storage.AddAttribute((int)AttributeType.DATE, "Surveyed", 15, 0));
			// "code" differs from the existing "Code" only in case, and it is refused.
			Assert.False(storage.AddAttribute((int)AttributeType.NUMERIC, "code", 10, 2));
			attributes.SetDate(1, new DateTime(2011, 5, 17));
			storage.AddPoint(3, 4, 0, attributes);

			ShapeStorage reopened = Reopen(path);
			// MAP_2D reads back as XY.
			Assert.Equal(Dimension.XY, reopened.GetDimension());
			Assert.Equal(2, reopened.GetAttributeCount());
			Assert.Equal(AttributeType.DATE, reopened.GetAttributeType(1));
			AttributeCollection values = new AttributeCollection();
			reopened.GetAttributes(0, ref values);
			Assert.Equal("A1", values.GetText(0));
			// An empty date reads back as DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, values.GetDate(1));
			reopened.GetAttributes(1, ref values);
			Assert.Equal(new DateTime(2011, 5, 17), values.GetDate(1));
		}

		[Fact]
		public void CoordinateSystemGoesToThePrjFileAndBack()
		{
			const string wkt = "PROJCS[\"CH1903 / LV03\",GEOGCS[\"CH1903\",DATUM[\"CH1903\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]],PROJECTION[\"Hotine_Oblique_Mercator\"],UNIT[\"metre\",1]]";
			string path = Path.Combine(folder, "Layer.shp");
			ShapeStorage storage = new ShapeStorage(path);
			storage.Create(GeometryType.GEOMETRY_LINE, Dimension.MAP_2D);
			// A layer with no coordinate system returns the empty string.
			Assert.Equal("", storage.GetWkt());

			storage.SetWkt(wkt);

			Assert.Equal(wkt, Reopen(path).GetWkt());
			// The .prj file holds exactly the WKT text, with nothing added.
			Assert.Equal(wkt, File.ReadAllText(Path.Combine(folder, "Layer.prj")));
		}

		[Fact]
		public void CreateReplacesAnExistingLayer()
		{
			string path = Path.Combine(folder, "Vectors.shp");
			ShapeStorage old = new ShapeStorage(path);
			old.Create(GeometryType.GEOMETRY_POINT, Dimension.MAP_2D);
			old.AddAttribute((int)AttributeType.NUMERIC, "HRMS", 15, 3);
			old.AddPoint(1, 2, 3, new AttributeCollection());

			// Creating on an existing path succeeds and replaces the old point layer, its field
			// and its feature.
			Assert.True(new ShapeStorage(path).Create(GeometryType.GEOMETRY_LINE, Dimension.MAP_2D3D));

			// The new empty layer's headers give the file length of the header alone, 50 words.
			foreach (string file in new[] { path, Path.ChangeExtension(path, ".shx") })
			{
				byte[] header = File.ReadAllBytes(file);
				Assert.Equal(100, header.Length);
				// Bytes 24 to 27 hold the file length as a big-endian count of 16-bit words. 50
				// words are the 100 header bytes alone, and this holds for both .shp and .shx.
				Assert.Equal(50, header[24] << 24 | header[25] << 16 | header[26] << 8 | header[27]);
			}
			ShapeStorage reopened = Reopen(path);
			// A line layer reads back as ARC.
			Assert.Equal(GeometryType.ARC, reopened.GetGeometryType());
			Assert.Equal(0, reopened.GetFeatureCount());
			// GetFileName returns the name without its folder and extension.
			Assert.Equal("Vectors", reopened.GetFileName());
		}

		[Fact]
		public void AStorageThatIsNotOpenLeavesItsFilesAlone()
		{
			string path = Path.Combine(folder, "Kept.shp");
			ShapeStorage storage = new ShapeStorage(path);
			storage.Create(GeometryType.GEOMETRY_POINT, Dimension.MAP_2D);
			storage.AddPoint(1, 2, 0, new AttributeCollection());
			storage.Close();

			// After Close, AddPoint fails and writes nothing; the file still holds one feature
			// when it is opened again.
			Assert.False(storage.AddPoint(5, 6, 0, new AttributeCollection()));
			// Open fails on a path that has no files.
			Assert.False(new ShapeStorage(Path.Combine(folder, "Missing.shp")).Open());

			// The same instance can open its files again after Close.
			Assert.True(storage.Open());
			Assert.Equal(1, storage.GetFeatureCount());
			Assert.Equal(path, storage.GetFilePath());
		}
	}
}
