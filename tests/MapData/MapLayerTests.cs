/*
 * Checks MapLayer's static screen transform and offsets, and the drawing, hit testing and ordering
 * of vector layers. TestLayer is a VectorLayer with a fixed style over a ShapeStorage, and it
 * counts the point symbols it draws; NewLayer fills one with features in a fresh shapefile. The
 * bitmap is set to 100 dpi so that a pixel is 0.254 mm on paper. Each test calls SetTransformParam
 * before it transforms, hit tests or draws. Dispose restores the static isLatLon and
 * unitsToMeters.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using MapData;
using Xunit;

namespace Tests.MapData
{
	/// <summary>
	/// The shared screen transform and the vector layer's drawing and hit test, as MapView and Map
	/// use them. The program's own layer class is not in the build yet, so a small one stands here.
	/// </summary>
	public class MapLayerTests : IDisposable
	{
		class TestLayer : VectorLayer
		{
			readonly ShapeStorage storage;
			/// <summary>
			/// Each DrawPointSymbol call adds one, so a test can count the drawn points without
			/// reading pixels.
			/// </summary>
			public int symbolsDrawn;

			public TestLayer(ShapeStorage storage, int minScale)
			{
				this.storage = storage;
				// minScale is the largest scale denominator at which the layer still draws: in the
				// draw test, 1000 draws at 1:1000 and 999 does not.
				this.minScale = minScale;
			}

			public override Color GetColor() { return Color.Red; }
			public override DashStyle GetLineStyle() { return DashStyle.Solid; }
			public override int GetLineThickness() { return 1; }
			public override FillStyle GetFillStyle() { return FillStyle.SOLID; }
			public override HatchStyle GetFillPattern() { return HatchStyle.Cross; }
			public override string GetWebStyleIdentifier() { return ""; }
			public override string GetWebIconPath() { return ""; }
			public override VectorStorage GetStorage() { return storage; }
			public override Line NewLine() { return storage.NewLine(); }
			public override string GetName() { return storage.GetFileName(); }
			public override string GetFilePath() { return storage.GetFilePath(); }
			public override string GetCoordSystemWkt() { return storage.GetWkt(); }
			public override bool GetBounds(ref MapRectangle bounds) { storage.GetBounds(ref bounds); return true; }
			public override void Close() { storage.Close(); }
			protected override void DrawPointSymbol(Graphics graph, Point screenPoint) { symbolsDrawn++; }
			protected override void DrawPointSymbolAsSelected(Graphics graph, Point screenPoint) { }
			protected override void DrawPointSymbolAsImage(Graphics graph, Point screenPoint) { }
		}

		readonly string folder = Path.Combine(Path.GetTempPath(), "MapDataTests-" + Guid.NewGuid().ToString("N"));
		readonly Bitmap bitmap = new Bitmap(200, 100);
		readonly Graphics graph;

		public MapLayerTests()
		{
			Directory.CreateDirectory(folder);
			// 100 dpi: a pixel is 0.254 mm.
			bitmap.SetResolution(100, 100);
			graph = Graphics.FromImage(bitmap);
		}

		public void Dispose()
		{
			graph.Dispose();
			bitmap.Dispose();
			MapLayer.isLatLon = false;
			MapLayer.unitsToMeters = 1.0;
			Directory.Delete(folder, true);
		}

		TestLayer NewLayer(GeometryType type, int minScale, params Line[] features)
		{
			ShapeStorage storage = new ShapeStorage(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".shp"));
			storage.Create(type, Dimension.MAP_2D);
			foreach (Line feature in features)
				storage.AddLine(feature, new AttributeCollection());
			return new TestLayer(storage, minScale);
		}

		/// <summary>
		/// Takes x, y pairs and sets z to 0; an odd count of numbers throws at the last index.
		/// </summary>
		static Line NewLine(params double[] xy)
		{
			Line line = new Line();
			for (int i = 0; i < xy.Length; i += 2)
				line.AddPoint(xy[i], xy[i + 1], 0);
			return line;
		}

		[Theory]
		[InlineData(1.0, 254.0, 127.0)]
		[InlineData(0.3048, 833.333, 416.667)]
		public void LayerPointsGoToTheScreenAtTheScaleAndBack(double unitsToMeters, double east, double south)
		{
			MapLayer.unitsToMeters = unitsToMeters;
			// 1:1000 at 100 dpi: 254 m of ground (833.333 feet) span 1000 px.
			MapLayer.SetTransformParam(graph, new Rectangle(0, 0, 200, 100), 1e-3, 5000.0, 2000.0);

			Point screen = new Point();
			// The view centre (5000, 2000) is at pixel (100, 50). 254 m east is 1000 px, so x =
			// 1100; 127 m south is 500 px down, so y = 550. In feet the same ground is 833.333 and
			// 416.667 units.
			MapLayer.LayerToScreen(new MapPoint(5000.0 + east, 2000.0 - south), ref screen);
			Assert.Equal(new Point(1100, 550), screen);

			MapPoint back = new MapPoint();
			MapLayer.ScreenToLayer(new Point(1100, 550), ref back);
			Assert.Equal(5000.0 + east, back.x, 2);
			Assert.Equal(2000.0 - south, back.y, 2);

			// The view spans 200 px × 0.254 m = 50.8 m, which is 166.667 units when a unit is a
			// foot.
			Assert.Equal(200 * 0.254 / unitsToMeters, MapLayer.DisplayArea.XMax - MapLayer.DisplayArea.XMin, 6);
			Assert.Equal(2000.0, MapLayer.DisplayArea.Center.y, 6);
		}

		[Theory]
		[InlineData(false, 1000.0, 2000.0, 1007.0710678, 2007.0710678)]
		[InlineData(true, 7.0, 45.0, 7.0000898, 45.0000635)]
		public void OffsetsMoveAlongTheBearingInMetres(bool isLatLon, double x, double y, double expectedX, double expectedY)
		{
			MapLayer.isLatLon = isLatLon;
			double z = 400.0;

			// Moves 10 m along bearing 45° and changes the height by −1.5. In projected units, 10
			// × sin 45° = 7.0710678 is added to both x and y. In degrees, 7.071 m north is about
			// 0.0000635° at roughly 111 km per degree, and east it is divided further by cos 45°,
			// giving about 0.0000898°.
			MapLayer.ApplyOffset(ref x, ref y, ref z, 10.0, 45.0, -1.5);

			Assert.Equal(expectedX, x, 7);
			Assert.Equal(expectedY, y, 7);
			Assert.Equal(398.5, z);
			// The rounded expected point and the computed one must count as the same point.
			Assert.True(MapLayer.AreCoincidingPoints(expectedX, expectedY, x, y));
		}

		[Fact]
		public void HitTestPicksTheNearestFeatureWithinFivePixels()
		{
			TestLayer layer = NewLayer(GeometryType.POINT, 10000000, NewLine(0, 0), NewLine(6, 0), NewLine(100, 0));
			// 1:3937 at 100 dpi: one pixel per metre.
			MapLayer.SetTransformParam(graph, new Rectangle(0, 0, 200, 100), 0.000254, 0.0, 0.0);

			// (4, 0) is 4 px from index 0 and 2 px from index 1, so index 1 wins. (−3, 3.9) is
			// about 4.92 px from index 0, inside five pixels. (50, 0) is 44 px from the nearest
			// point, so the result is −1.
			Assert.Equal(1, layer.HitTest(new MapPoint(4, 0)));
			Assert.Equal(0, layer.HitTest(new MapPoint(-3, 3.9)));
			Assert.Equal(-1, layer.HitTest(new MapPoint(50, 0)));
		}

		[Fact]
		public void HitTestTakesAClickInsideAnAreaFarFromItsEdges()
		{
			// Two clockwise squares share a corner at the origin; one is 10 m wide and the other
			// 100 m.
			TestLayer layer = NewLayer(GeometryType.POLYGON, 10000000, NewLine(0, 0, 0, 10, 10, 10, 10, 0), NewLine(0, 0, 0, 100, 100, 100, 100, 0));
			MapLayer.SetTransformParam(graph, new Rectangle(0, 0, 200, 100), 0.000254, 0.0, 0.0);

			// (50, 50) lies only inside the large square, at least 40 px from its edges. (5, 5)
			// lies inside both squares and returns the small one, index 0. (150, 50) lies outside
			// both.
			Assert.Equal(1, layer.HitTest(new MapPoint(50, 50)));
			Assert.Equal(0, layer.HitTest(new MapPoint(5, 5)));
			Assert.Equal(-1, layer.HitTest(new MapPoint(150, 50)));
		}

		[Theory]
		[InlineData(1000, true, 2)]
		[InlineData(999, true, 0)]
		[InlineData(10000000, false, 0)]
		public void PointsAreDrawnOnlyWhenVisibleAndWithinTheLayerScale(int minScale, bool visible, int expectedSymbols)
		{
			TestLayer layer = NewLayer(GeometryType.POINT, minScale, NewLine(1, 1), NewLine(2, 2));
			layer.isVisible = visible;
			// At 1:1000 both points lie a few pixels from the centre and are on screen, so only
			// minScale and isVisible decide whether they are drawn.
			MapLayer.SetTransformParam(graph, new Rectangle(0, 0, 200, 100), 1e-3, 0.0, 0.0);

			layer.Draw(graph, new Rectangle(0, 0, 200, 100), 1e-3, 0.0, 0.0);

			Assert.Equal(expectedSymbols, layer.symbolsDrawn);
		}

		[Fact]
		public void LayersSortInTheOrderTheyWereMadeAndInsertGoesBeforeItsLayer()
		{
			TestLayer first = NewLayer(GeometryType.POINT, 10000000);
			TestLayer second = NewLayer(GeometryType.ARC, 10000000);
			TestLayer third = NewLayer(GeometryType.POLYGON, 10000000);

			// Sort restores the order in which the layers were made, whatever order they were
			// added in. Insert(third, second) places second just before third.
			VectorLayerCollection export = new VectorLayerCollection { third, first, second };
			export.Sort();
			Assert.Equal(new VectorLayer[] { first, second, third }, export);

			MapLayerCollection layers = new MapLayerCollection { first, third };
			layers.Insert(third, second);
			Assert.Equal(new MapLayer[] { first, second, third }, layers);
		}
	}
}
