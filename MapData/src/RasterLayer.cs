using System;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace MapData
{
    /// <summary>
    /// A background image that System.Drawing reads (BMP, JPEG, PNG, GIF, TIFF), placed on the map
    /// by the ESRI world file beside it: for "a.tif" the first of "a.tfw", "a.tifw" and "a.wld"
    /// that exists. The six lines of a world file are the x and y sizes of a column step (A, D),
    /// of a row step (B, E) and the map position of the centre of the top-left pixel (C, F). The
    /// image is not reprojected. A file without world file does not open.
    /// </summary>
    public class RasterLayer : MapLayer
    {
        private string filePath;
        private Image image;
        private double[] world;

        public RasterLayer(string filePath)
        {
            this.filePath = filePath;
            try
            {
                string worldPath = FindWorldFile();
                if (worldPath != null)
                {
                    string[] lines = File.ReadAllLines(worldPath);
                    double[] values = new double[6];
                    for (int i = 0; i < 6; i++)
                        values[i] = double.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);

                    // The stream stays open for the life of the image, as GDI+ requires, and the
                    // file itself stays free.
                    image = Image.FromStream(new MemoryStream(File.ReadAllBytes(filePath)));
                    world = values;
                }
            }
            catch
            {
                image = null;
            }
        }

        public bool IsOpen()
        {
            return image != null;
        }

        public override string GetName()
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        public override string GetFilePath()
        {
            return filePath;
        }

        /// <summary>
        /// The WKT of a .prj file beside the image, "" when there is none.
        /// </summary>
        public override string GetCoordSystemWkt()
        {
            string prjPath = Path.ChangeExtension(filePath, ".prj");
            return File.Exists(prjPath) ? File.ReadAllText(prjPath).Trim() : "";
        }

        /// <summary>
        /// The extent of the image corners; like vector layers, a hidden layer reports none.
        /// </summary>
        public override bool GetBounds(ref MapRectangle bounds)
        {
            if (!isVisible || image == null)
                return false;

            MapPoint[] corners = new MapPoint[] { Corner(0, 0), Corner(1, 0), Corner(0, 1), Corner(1, 1) };
            bounds.XMin = bounds.XMax = corners[0].x;
            bounds.YMin = bounds.YMax = corners[0].y;
            foreach (MapPoint corner in corners)
            {
                bounds.XMin = Math.Min(bounds.XMin, corner.x);
                bounds.XMax = Math.Max(bounds.XMax, corner.x);
                bounds.YMin = Math.Min(bounds.YMin, corner.y);
                bounds.YMax = Math.Max(bounds.YMax, corner.y);
            }
            return true;
        }

        public override void Close()
        {
            if (image != null)
                image.Dispose();
            image = null;
        }

        public override void Draw(Graphics graph, Rectangle rectClient, double scale, double xCenter, double yCenter)
        {
            if (!isVisible || image == null)
                return;

            // Top-left, top-right and bottom-left corners; rotation terms are honoured.
            MapPoint[] corners = new MapPoint[] { Corner(0, 0), Corner(1, 0), Corner(0, 1) };
            PointF[] points = new PointF[3];
            for (int i = 0; i < 3; i++)
                points[i] = ToScreen(corners[i].x, corners[i].y);
            graph.DrawImage(image, points);
        }

        public override Image GetLayerImage()
        {
            return new Bitmap(image, 16, 16);
        }

        /// <summary>
        /// The map position of an image corner: column and row are 0 for the left or top edge and
        /// 1 for the right or bottom edge.
        /// </summary>
        MapPoint Corner(int column, int row)
        {
            double c = column * image.Width - 0.5;
            double r = row * image.Height - 0.5;
            return new MapPoint(world[0] * c + world[2] * r + world[4], world[1] * c + world[3] * r + world[5]);
        }

        string FindWorldFile()
        {
            string extension = Path.GetExtension(filePath);
            if (extension.Length >= 3)
            {
                string[] candidates = new string[] {
                    "." + extension[1] + extension[extension.Length - 1] + "w",
                    extension + "w",
                    ".wld"
                };
                foreach (string candidate in candidates)
                {
                    string path = Path.ChangeExtension(filePath, candidate);
                    if (File.Exists(path))
                        return path;
                }
            }
            return null;
        }
    }
}
