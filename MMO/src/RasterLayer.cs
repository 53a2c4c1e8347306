using System.ComponentModel.Design;
using System.Windows.Forms;

namespace MMO
{
    /// <summary>represents a raster layer</summary>
    public class RasterLayer : MapData.RasterLayer
    {
        /// <summary>Creates a new raster layer</summary>
        public RasterLayer(string filePath) : base(filePath)
        {
        }

    }
}
