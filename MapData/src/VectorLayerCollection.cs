using System.Collections.Generic;

namespace MapData
{
    /// <summary>
    /// A list of vector layers; Sort puts them in the order they were made.
    /// </summary>
    public class VectorLayerCollection : List<VectorLayer>
    {
    }
}
