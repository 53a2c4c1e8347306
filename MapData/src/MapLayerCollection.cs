using System.Collections.Generic;

namespace MapData
{
    /// <summary>
    /// The ordered layers of a map.
    /// </summary>
    public class MapLayerCollection : List<MapLayer>
    {
        /// <summary>
        /// Inserts item just before the given layer, or at the end when that layer is not in the
        /// collection.
        /// </summary>
        public void Insert(MapLayer before, MapLayer item)
        {
            int index = IndexOf(before);
            Insert(index < 0 ? Count : index, item);
        }
    }
}
