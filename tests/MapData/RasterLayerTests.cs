/*
 * Writes a 20 × 10 image and opens it as a RasterLayer, once for each of three world file
 * extensions and once with no world file. With a world file the layer opens and reports its
 * bounds; without one it stays closed and GetBounds returns false.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MapData;
using Xunit;

namespace Tests.MapData
{
	/// <summary>
	/// Background images are placed by the world file beside them.
	/// </summary>
	public class RasterLayerTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "MapDataTests-" + Guid.NewGuid().ToString("N"));

		public RasterLayerTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Theory]
		[InlineData(".pgw", true)]
		[InlineData(".pngw", true)]
		[InlineData(".wld", true)]
		[InlineData(null, false)]
		public void ImageWithAWorldFileReportsItsBounds(string worldExtension, bool expectedOpen)
		{
			string path = Path.Combine(folder, "Ortho.png");
			using (Bitmap image = new Bitmap(20, 10))
				image.Save(path, ImageFormat.Png);
			// Half-metre pixels; the centre of the top-left pixel is at (1000.25, 1999.75).
			if (worldExtension != null)
				File.WriteAllText(Path.ChangeExtension(path, worldExtension), "0.5\n0\n0\n-0.5\n1000.25\n1999.75\n");

			RasterLayer layer = new RasterLayer(path);
			MapRectangle bounds = new MapRectangle();

			Assert.Equal(expectedOpen, layer.IsOpen());
			Assert.Equal(expectedOpen, layer.GetBounds(ref bounds));
			// The bounds run to the pixel edges, half a pixel beyond the corner centres: 1000.25 −
			// 0.25 = 1000 on the left and 1999.75 + 0.25 = 2000 at the top. Then 20 × 0.5 = 10 m
			// across gives 1010, and 10 × 0.5 = 5 m down gives 1995.
			if (expectedOpen)
				Assert.Equal(new[] { 1000.0, 1995.0, 1010.0, 2000.0 }, new[] { bounds.XMin, bounds.YMin, bounds.XMax, bounds.YMax });
			layer.Close();
		}
	}
}
