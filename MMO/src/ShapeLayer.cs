/*
 * Opens a ShapeStorage from a file name and answers each VectorLayer override by forwarding to
 * that one storage.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using GeoDataConverter;
using MapData;

namespace MMO
{
	public class ShapeLayer : VectorLayer
	{
		protected ShapeStorage storage;

		public ShapeLayer(string fileName):
			base()
		{
			storage = new ShapeStorage(fileName);
		}

		public override string GetName()
		{
			return storage.GetFileName();
		}

		public override string GetFilePath()
		{
			return storage.GetFilePath();
		}

		public override VectorStorage GetStorage()
		{
			return storage;
		}
	
		public override Line NewLine()
		{
			return storage.NewLine();
		}

		public override string GetCoordSystemWkt()
		{
			return storage.GetWkt();
		}

		public override bool GetBounds(ref MapRectangle bounds)
		{
			// Only a visible layer writes into the caller's rectangle and returns true; a hidden
			// layer returns false and leaves bounds as passed in.
			if (isVisible)
			{
				storage.GetBounds(ref bounds);
				return(true);
			}
			return(false);
		}

		public override void Close()
		{
			storage.Close();
		}
	}
}
