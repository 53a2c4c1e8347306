/*
 * Holds an ordered stack of map layers and the map's coordinate-system text, loads and saves them
 * as line-based map files, and converts distances and areas between meters and user-selected
 * units. Opening reads the map file and then a Map.bkg background file, either the shared one in
 * the user's Personal folder or the one beside the map, and both reads feed AddLayer. Saving
 * splits the stack, writing vector layers to the map file and raster layers to Map.bkg. Unit
 * choices are static, so every Map instance and every static conversion method share them, and
 * changes raise the static UnitsChanged event. A property grid sees the map through
 * ICustomTypeDescriptor, which filters and relabels its properties.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using DevComponents.DotNetBar;

using MapData;

namespace MMO
{
	public class Map : ICustomTypeDescriptor
	{
		/// <summary>
		/// Order matters here: index 0 is drawn last, so it ends up on top, and HitTest tries it
		/// first.
		/// </summary>
		protected MapLayerCollection layers = new MapLayerCollection();
		const int maxLayers = 20;
		/// <summary>
		/// Well-known text of the coordinate system, read from the first line of the map file and
		/// written onto newly created shapefiles.
		/// </summary>
		protected string coordSystemWkt;
		/// <summary>
		/// Set only by a successful Open or Save and reset to empty by Clear; empty means the map
		/// has no file yet.
		/// </summary>
		string mapFilePath = "";
		protected string systemName = "";
		protected string verticalDatum = "";
		/// <summary>
		/// Chosen in Open and reused by Save, so background layers are written back to the same
		/// Map.bkg they were read from.
		/// </summary>
		protected bool useSharedBackgroundMaps;

		/// <summary>
		/// Static, so a change made through any Map applies to all instances and to the static
		/// conversion helpers.
		/// </summary>
		static LinearUnits distanceUnits = LinearUnits.KilometersAndMeters;
		static SquareUnits areaUnits = SquareUnits.SquareMeters;

		const double FEET_TO_METERS = 0.3048;
		const double US_SURVEY_FEET_TO_METERS = 0.3048006096012192;
		const double YARDS_TO_METERS = 0.9144;
		const double MILES_TO_METERS = 1609.344;
		const double KILOMETERS_TO_METERS = 1000.0;
		const double SQUARE_KILOMETERS_TO_SQUARE_METERS = 1000000.0;
		const double HECTARES_TO_SQUARE_METERS = 10000.0;  // 100 * 100
		const double ACRES_TO_SQUARE_METERS = 4046.8564224000006;
		const double SQUARE_FEET_TO_SQUARE_METERS = 0.09290341161327482;
		const double SQUARE_YARDS_TO_SQUARE_METERS = YARDS_TO_METERS * YARDS_TO_METERS;
		const double SQUARE_MILES_TO_SQUARE_METERS = MILES_TO_METERS * MILES_TO_METERS;

		/// <summary>
		/// The unit tables are indexed by the enum's integer value, so their element order must
		/// match the declaration order of LinearUnits or SquareUnits; reordering either enum
		/// without its arrays gives wrong factors or names.
		/// </summary>
		static double[] shortDistanceToMeters =
			new double[]{1.0,          // KilometersAndMeters
						FEET_TO_METERS};  // MilesAndFeet
		static string[] shortDistUnitName =
			new string[]{"m",   // KilometersAndMeters
						"ft"};   // MilesAndFeet
		static double[] longDistanceToMeters =
			new double[]{KILOMETERS_TO_METERS,   // KilometersAndMeters
						MILES_TO_METERS};        // MilesAndFeet
		static string[] longDistUnitName =
			new string[]{"km",   // KilometersAndMeters
						"mi"};    // MilesAndFeet
		static double[] areaToSquareMeters =
			new double[]{1.0,             // SquareMeters
						SQUARE_KILOMETERS_TO_SQUARE_METERS,  // SquareKilometers
						HECTARES_TO_SQUARE_METERS,    // Hectares
						ACRES_TO_SQUARE_METERS,      // Acres
						SQUARE_FEET_TO_SQUARE_METERS,   // SquareFeet
						SQUARE_YARDS_TO_SQUARE_METERS,  // SquareYards
						SQUARE_MILES_TO_SQUARE_METERS}; // SquareMiles
		static string[] areaUnitName =
			new string[]{"m²",    // SquareMeters
						"km²",   // SquareKilometers
						"ha",    // Hectares
						"ac",    // Acres
						"ft²",   // SquareFeet
						"yd²",  // SquareYards
						"mi²"}; // SquareMiles

		static event EventHandler unitsChanged;

		public enum LinearUnits
		{
			KilometersAndMeters,
			MilesAndFeet
		}

		public enum SquareUnits
		{
			SquareMeters,
			SquareKilometers,
			Hectares,
			Acres,
			SquareFeet,
			SquareYards,
			SquareMiles
		}

		/// <summary>
		/// Opens the coordinate-system dialog for MapSystem from the property grid; the dialog
		/// edits MainForm.coordSystem, and the property value passed in is returned as it was.
		/// </summary>
		public class MapSystemEditor : System.Drawing.Design.UITypeEditor
		{
			public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
			{
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			}

			public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
			{
				CoordinateSystemParamForm coordSystemParamForm = new CoordinateSystemParamForm();
				coordSystemParamForm.coordSystem = MainForm.coordSystem;
				coordSystemParamForm.ShowDialog();

				return value;
			}
		}

		public Map()
		{
		}

		~Map()
		{
		}

		#region Layers operations

		public int GetLayerCount()
		{
			return layers.Count;
		}
		/// <summary>
		/// Picks the layer type from the extension, case-insensitively: .shp becomes a shape layer
		/// whose storage must open, and anything else is tried as a raster. Settings are loaded
		/// only for shape layers. The layer is appended at the bottom of the draw order and
		/// returned, or null when it cannot be opened.
		/// </summary>
		public MapLayer AddLayer(string layerFilePath)
		{
			string ext = Path.GetExtension(layerFilePath).ToLower();
			if (ext == ".shp")
			{
				ShapeLayer layer = new ShapeLayer(layerFilePath);
				if (layer.GetStorage().Open())
				{
					layer.LoadSettings();
					layers.Add(layer);
					return layer;
				}
			}
			else
			{
				RasterLayer layer = new RasterLayer(layerFilePath);
				if (layer.IsOpen())
				{
					layers.Add(layer);
					return layer;
				}
			}

			return null;
		}
		/// <summary>
		/// Creates a fresh shapefile instead of opening one and gives it the map's current
		/// coordinate system; other extensions return null.
		/// </summary>
		public MapLayer AddNewLayer(string layerFilePath, GeometryType type, Dimension dm)
		{
			string ext = Path.GetExtension(layerFilePath).ToLower();
			if (ext == ".shp")
			{
				ShapeLayer layer = new ShapeLayer(layerFilePath);
				if (layer.GetStorage().Create(type, dm))
				{
					(layer.GetStorage() as ShapeStorage).SetWkt(coordSystemWkt);
					layer.LoadSettings();
					layers.Add(layer);
					return layer;
				}
			}

			return null;
		}
		/// <summary>
		/// Works like AddLayer but places the layer at the position of before instead of appending
		/// it.
		/// </summary>
		public MapLayer InsertLayer(MapLayer before, string layerFilePath)
		{
			string ext = Path.GetExtension(layerFilePath).ToLower();
			if (ext == ".shp")
			{
				ShapeLayer layer = new ShapeLayer(layerFilePath);
				if (layer.GetStorage().Open())
				{
					layer.LoadSettings();
					layers.Insert(before, layer);
					return layer;
				}
			}
			else
			{
				RasterLayer layer = new RasterLayer(layerFilePath);
				if (layer.IsOpen())
				{
					layers.Insert(before, layer);
					return layer;
				}
			}

			return null;
		}
		public MapLayer InsertNewLayer(MapLayer before, string layerFilePath, GeometryType type, Dimension dm)
		{
			string ext = Path.GetExtension(layerFilePath).ToLower();
			if (ext == ".shp")
			{
				ShapeLayer layer = new ShapeLayer(layerFilePath);
				if (layer.GetStorage().Create(type, dm))
				{
					(layer.GetStorage() as ShapeStorage).SetWkt(coordSystemWkt);
					layer.LoadSettings();
					layers.Insert(before, layer);
					return layer;
				}
			}

			return null;
		}
		/// <summary>
		/// Closes the layer's resources before dropping it from the collection.
		/// </summary>
		public void RemoveLayer(MapLayer layer)
		{
			layer.Close();
			layers.Remove(layer);
		}
		/// <summary>
		/// Closes every layer and forgets the file path; the coordinate system, names and unit
		/// settings are kept.
		/// </summary>
		public void Clear()
		{
			mapFilePath = "";

			foreach (MapLayer layer in layers)
				layer.Close();

			layers.Clear();
		}

		public MapLayer GetLayer(int index)
		{
			return layers[index];
		}
		/// <summary>
		/// Compares paths case-insensitively and returns the first match, or null.
		/// </summary>
		public MapLayer GetLayer(string filePath)
		{
			foreach (MapLayer layer in layers)
				if (layer.GetFilePath().ToLower() == filePath.ToLower())
					return layer;

			return null;
		}
		public int GetLayerIndex(MapLayer layer)
		{
			return layers.IndexOf(layer);
		}

		#endregion

		#region Coordinate system

		public string GetCoordSystemWkt()
		{
			return coordSystemWkt;
		}
		public void SetCoordSystemWkt(string wkt)
		{
			coordSystemWkt = wkt;
		}
		public void SetCoordSystemName(string systemName, string verticalDatum)
		{
			this.systemName = systemName;
			this.verticalDatum = verticalDatum;
		}
		#endregion


		/// <summary>
		/// Sets the shared screen transform once, then draws from the last layer to the first, so
		/// layer 0 is painted over the others.
		/// </summary>
		public void Draw(Graphics graph, Rectangle rectClient,
			double scale, double xCenter, double yCenter)
		{
			MapLayer.SetTransformParam(graph, rectClient, scale, xCenter, yCenter);

			for (int i = layers.Count - 1; i >= 0; --i)
				layers[i].Draw(graph, rectClient, scale, xCenter, yCenter);
		}

		/// <summary>
		/// The accessors are synchronized, so adding and removing handlers from different threads
		/// do not overwrite each other.
		/// </summary>
		public static event EventHandler UnitsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				unitsChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				unitsChanged -= value;
			}
		}

		/// <summary>
		/// The sender is this map even though the event is static.
		/// </summary>
		protected virtual void OnUnitsChanged(EventArgs e)
		{
			if (unitsChanged != null)
				unitsChanged(this, e);
		}

		#region MapFilePath property

		[BrowsableAttribute(false)]
		public string MapFilePath
		{
			get { return mapFilePath; }
		}

		#endregion

		/// <summary>
		/// Unions the extents of all layers that report bounds and skips layers that return false.
		/// Example: layers spanning x 0..10 and 5..20 give x 0..20. When no layer has bounds, it
		/// returns false and leaves bounds untouched.
		/// </summary>
		public bool GetBounds(ref MapRectangle bounds)
		{
			// True once the first layer's bounds have been copied in; later layers only widen
			// them.
			bool first = false;
			MapRectangle layerBounds = new MapRectangle();

			for (int i = 0; i < layers.Count; ++i)
			{
				if (layers[i].GetBounds(ref layerBounds))
				{
					if (!first)
					{
						first = true;
						bounds = layerBounds;
					}
					else
					{
						bounds.XMin = Math.Min(bounds.XMin, layerBounds.XMin);
						bounds.YMin = Math.Min(bounds.YMin, layerBounds.YMin);
						bounds.XMax = Math.Max(bounds.XMax, layerBounds.XMax);
						bounds.YMax = Math.Max(bounds.YMax, layerBounds.YMax);
					}
				}
			}

			return first;
		}

		public IEnumerable<MapLayer> ShapeLayers()
		{
			foreach (MapLayer layer in layers)
				if (layer is ShapeLayer)
					yield return layer;
		}
		public IEnumerable<MapLayer> VectorLayers()
		{
			foreach (MapLayer layer in layers)
				if (layer is VectorLayer)
					yield return layer;
		}
		public IEnumerable<MapLayer> RasterLayers()
		{
			foreach (MapLayer layer in layers)
				if (layer is RasterLayer)
					yield return layer;
		}

		/// <summary>
		/// Converts the screen point to map coordinates, then tests visible vector layers from
		/// index 0 upward, so the topmost drawn layer wins. index receives the feature number the
		/// layer reports, or -1 together with a null result.
		/// </summary>
		public VectorLayer HitTest(Point point, ref int index)
		{
			MapPoint pt = new MapPoint();
			MapLayer.ScreenToLayer(point, ref pt);

			for (int i = 0; i < GetLayerCount(); ++i)
			{
				MapLayer layer = GetLayer(i);

				if (!layer.isVisible)
					continue;

				if (!(layer is VectorLayer))
					continue;

				VectorLayer vectorLayer = (VectorLayer)layer;

				int n = vectorLayer.HitTest(pt);
				if (n >= 0)
				{
					index = n;
					return vectorLayer;
				}

			}

			index = -1;
			return null;
		}

		/// <summary>
		/// Reads a map or background file. Its first line is the coordinate-system WKT and each
		/// later non-empty line is a layer path: a leading '?' marks a hidden layer, and relative
		/// paths are resolved against the file's folder. Layers that fail to open are skipped
		/// silently. Returns false for an empty file or on any exception, such as a missing file.
		/// </summary>
		bool ReadFile(string mapFilePath, bool ignoreCoordSystemWkt, bool setFileName)
		{
			try
			{
				string[] lines = File.ReadAllLines(mapFilePath, Encoding.Default);
				if (lines.Length > 0)
				{
					if (setFileName)
						this.mapFilePath = mapFilePath;

					if (!ignoreCoordSystemWkt)
						coordSystemWkt = lines[0];

					for (int i = 1; i < lines.Length; ++i)
					{
						string line = lines[i];
						bool visible = true;
						if (line.Length > 0)
						{
							if (line[0] == '?')
							{
								line = line.Substring(1);
								visible = false;
							}
							// Example: '?roads.shp' in a map file in folder maps loads
							// maps\roads.shp as a hidden layer.
							if (!Path.IsPathRooted(line))
								line = Path.Combine(Path.GetDirectoryName(mapFilePath), line);

							MapLayer layer = AddLayer(line);
							if (layer != null)
								layer.isVisible = visible;
						}
					}

					return true;
				}
				else
					return false;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Writes the WKT, or an empty first line for background files, followed by one path per
		/// layer. Paths under the map file's folder are made relative by stripping that folder plus
		/// a backslash, and hidden layers get a '?' prefix, mirroring ReadFile. The file path is
		/// recorded only after a successful write.
		/// </summary>
		bool WriteFile(string mapFilePath, IEnumerable<MapLayer> layers, bool ignoreCoordSystemWkt, bool setFileName)
		{
			List<string> lines = new List<string>();
			lines.Add(ignoreCoordSystemWkt ? "" : coordSystemWkt);

			string path = (Path.GetDirectoryName(mapFilePath) + "\\");
			foreach (MapLayer layer in layers)
			{
				string line = layer.GetFilePath();
				line = line.Replace(path, "");
				if (!layer.isVisible)
					line = "?" + line;
				lines.Add(line);
			}

			try
			{
				File.WriteAllLines(mapFilePath, lines.ToArray(), Encoding.Default);

				if (setFileName)
					this.mapFilePath = mapFilePath;

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Clears first, so a failed open leaves an empty map. The shared background file in the
		/// Personal folder is used only when it exists and no local Map.bkg sits beside the map.
		/// Whether the background read succeeds does not affect the result.
		/// </summary>
		public bool Open(string mapFilePath)
		{
			Clear();

			if (ReadFile(mapFilePath, false, true))
			{
				string shared = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Map.bkg");
				string local = Path.Combine(Path.GetDirectoryName(mapFilePath), "Map.bkg");

				useSharedBackgroundMaps = File.Exists(shared) && !File.Exists(local);
				if (useSharedBackgroundMaps)
					ReadFile(shared, true, false);
				else
					ReadFile(local, true, false);

				return true;
			}

			return false;
		}
		/// <summary>
		/// Vector layers go to the map file and raster layers to the Map.bkg that Open chose, or to
		/// the local one if no map was opened. The outcome of the background write is ignored.
		/// </summary>
		public bool Save(string mapFilePath)
		{
			if (WriteFile(mapFilePath, VectorLayers(), false, true))
			{
				if (useSharedBackgroundMaps)
				{
					string shared = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Map.bkg");
					WriteFile(shared, RasterLayers(), true, false);
				}
				else
				{
					string local = Path.Combine(Path.GetDirectoryName(mapFilePath), "Map.bkg");
					WriteFile(local, RasterLayers(), true, false);
				}

				return true;
			}

			return false;
		}

		#region MapSystem property

		[Editor(typeof(MapSystemEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string MapSystem
		{
			get { return systemName; }
		}
		#endregion

		#region MapHeight property

		public string MapHeight
		{
			get { return verticalDatum; }
		}

		#endregion

		#region MapDistanceUnits property

		/// <summary>
		/// Setting either unit raises UnitsChanged, even when the value does not change.
		/// </summary>
		[TypeConverter(typeof(GlobalizedEnumConverter<LinearUnits>))]
		public LinearUnits MapDistanceUnits
		{
			get { return distanceUnits; }
			set
			{
				distanceUnits = value;
				OnUnitsChanged(EventArgs.Empty);
			}
		}
		#endregion

		#region MapAreaUnits property

		[TypeConverter(typeof(GlobalizedEnumConverter<SquareUnits>))]
		public SquareUnits MapAreaUnits
		{
			get { return areaUnits; }
			set
			{
				areaUnits = value;
				OnUnitsChanged(EventArgs.Empty);
			}
		}
		#endregion

		/// <summary>
		/// Short units are meters or feet. Example with MilesAndFeet: 10 ft gives 10 × 0.3048 =
		/// 3.048 m.
		/// </summary>
		public static double ShortDistUnitsToMeters(double distance)
		{
			return distance * shortDistanceToMeters[(int)distanceUnits];
		}
		public static double MetersToShortDistUnits(double distance)
		{
			return distance / shortDistanceToMeters[(int)distanceUnits];
		}

		public static string GetShortDistUnitName()
		{
			return shortDistUnitName[(int)distanceUnits];
		}

		/// <summary>
		/// Long units are kilometers or miles. With MilesAndFeet, 2 mi gives 2 × 1609.344 =
		/// 3218.688 m.
		/// </summary>
		public static double LongDistUnitsToMeters(double distance)
		{
			return distance * longDistanceToMeters[(int)distanceUnits];
		}
		public static double MetersToLongDistUnits(double distance)
		{
			return distance / longDistanceToMeters[(int)distanceUnits];
		}

		public static string GetLongDistUnitName()
		{
			return longDistUnitName[(int)distanceUnits];
		}

		/// <summary>
		/// Example with Hectares: 1.5 ha gives 15000 m², and SqMetersToAreaUnits(15000) gives back
		/// 1.5.
		/// </summary>
		public static double AreaUnitsToSqMeters(double area)
		{
			return area * areaToSquareMeters[(int)areaUnits];
		}
		public static double SqMetersToAreaUnits(double area)
		{
			return area / areaToSquareMeters[(int)areaUnits];
		}

		public static string GetAreaUnitName()
		{
			return areaUnitName[(int)areaUnits];
		}

		#region ICustomTypeDescriptor Members

		public System.ComponentModel.AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// The attribute filter is ignored, and the same filtered list as the parameterless
		/// overload is returned.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return GetProperties();
		}

		/// <summary>
		/// Hides MapSystem and MapHeight while the map has no layers. Every remaining property is
		/// wrapped so that its display name comes from the resource string keyed by the property's
		/// name.
		/// </summary>
		public PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection propDescs = TypeDescriptor.GetProperties(this, true);
			PropertyDescriptorCollection newPropDescs = new PropertyDescriptorCollection(null);

			foreach (PropertyDescriptor pd in propDescs)
			{
				bool valid = true;

				if (pd.Name == "MapSystem" || pd.Name == "MapHeight")
					valid = GetLayerCount() > 0;

				if (valid)
					newPropDescs.Add(new PropertyDescriptorEx(pd, MMO.Properties.Resources.ResourceManager.GetString(pd.Name)));
			}

			return newPropDescs;
		}
		/// <summary>
		/// Every property descriptor belongs to this map itself.
		/// </summary>
		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion

	}
}
