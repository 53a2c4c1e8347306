/*
 * Exercises the geodata export chain. ProMarkFieldCsvParser reads a field CSV and hands each point
 * to a builder, and TextTableBuilder, KmlBuilder and NmeaBuilder turn what they receive into text
 * rows, a KML object tree or NMEA sentences held in Result. Other tests drive a builder directly
 * through BuildMap, BuildLayer and BuildLine, BuildArea or BuildPoint, passing each returned
 * handle as the parent of the next call. Input files are temporary, listed in files and deleted in
 * Dispose; KML results are serialized and parsed back so the assertions read XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using GeoDataConverter;
using Xunit;

namespace Tests.GeoDataConverter
{
	public class GeoDataConverterTests : IDisposable
	{
		static readonly XNamespace kml = "http://www.opengis.net/kml/2.2";
		/// <summary>
		/// Fixed time stamp written into every row; the NMEA test derives its expected UTC time
		/// field from it.
		/// </summary>
		static readonly DateTime taken = new DateTime(2024, 3, 5, 9, 5, 7, 250);
		readonly List<string> files = new List<string>();

		public void Dispose()
		{
			foreach (string file in files)
				File.Delete(file);
		}

		// One data row in the 29-column layout ProMarkCsvFields reads: name, description, local X Y Z,
		// WGS 84 latitude longitude altitude, vector deltas, satellites, PDOP, status, GLONASS, HRMS,
		// VRMS, year..millisecond, occupation, antenna height, slant, offset distance and bearing.
		static string Row(string name, double x, double y, double z, double lat, double lon, double alt)
		{
			// Values go through Convert.ToString with the invariant culture so doubles are written
			// with a dot and never add a comma separator; the last three fields stay empty.
			return string.Join(",", new object[] { name, "desc " + name, x, y, z, lat, lon, alt, "0.1", "0.2", "0.3", "9", "1.8", "FIXED", "Y",
				"0.010", "0.020", taken.Year, taken.Month, taken.Day, taken.Hour, taken.Minute, taken.Second, taken.Millisecond,
				"125", "1.800", "", "", "" }.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
		}

		string CsvFile(params string[] rows)
		{
			string file = Path.GetTempFileName();
			files.Add(file);
			// The parser is given a coordinate-system line and a column header before the data
			// rows.
			File.WriteAllLines(file, new[] { "PROJCS[\"Local\"]", "Name,Description,X,Y,Z,..." }.Concat(rows));
			return file;
		}

		string TwoPointFile()
		{
			// The two-field line sits between the points; the tests expect only P1 and P2 to come
			// out, so the parser must skip it.
			return CsvFile(Row("P1", 1000.5, 2000.25, 100.125, 47.5, 8.25, 512.5),
				"short,row",
				Row("P2", 1010.5, 2010.25, 101.125, 47.25, -8.5, 498));
		}

		static XDocument Serialize(KmlBuilder builder)
		{
			// As the KML export writes it.
			StringWriter writer = new StringWriter();
			// The serializer is built from the runtime type of Result, which the builder exposes
			// as a general object.
			new XmlSerializer(builder.Result.GetType()).Serialize(writer, builder.Result);
			return XDocument.Parse(writer.ToString());
		}

		[Fact]
		public void FieldCsvBecomesOneTableRowPerPointInLocalCoordinates()
		{
			TextTableBuilder builder = new TextTableBuilder { ShowColumnHeaders = true, UseCurrentCulture = false, ColumnSeparator = ";" };
			new ProMarkFieldCsvParser(builder, TwoPointFile()).Parse();

			// Header plus one line per valid point; with ShowColumnHeaders and ';' as separator
			// the header lists local X, Y and Z, and the invariant culture keeps the dot in
			// 1000.5.
			Assert.Equal(3, builder.Result.Count);
			Assert.Equal("X;Y;Z", builder.Result[0]);
			Assert.Equal(new[] { "1000.5", "2000.25", "100.125" }, builder.Result[1].Split(';').Take(3));
			Assert.Equal(new[] { "1010.5", "2010.25", "101.125" }, builder.Result[2].Split(';').Take(3));
		}

		[Fact]
		public void FieldCsvBecomesOnePlacemarkPerPointInWgs84()
		{
			KmlBuilder builder = new KmlBuilder();
			new ProMarkFieldCsvParser(builder, TwoPointFile()).Parse();

			XDocument document = Serialize(builder);
			Assert.Equal(kml + "kml", document.Root.Name);
			List<XElement> placemarks = document.Descendants(kml + "Placemark").ToList();
			Assert.Equal(new[] { "P1", "P2" }, placemarks.Select(p => (string)p.Element(kml + "name")));
			Assert.Equal("desc P1", (string)placemarks[0].Element(kml + "description"));
			// KML coordinates are longitude, latitude, altitude, the reverse of the CSV's
			// latitude-first order; an altitude of 498 is written without decimals.
			Assert.Equal(new[] { "8.25,47.5,512.5", "-8.5,47.25,498" },
				placemarks.Select(p => (string)p.Element(kml + "Point").Element(kml + "coordinates")));
		}

		[Fact]
		public void KmlExportPutsEachLayerInAFolderWithItsStyle()
		{
			KmlBuilder builder = new KmlBuilder();
			builder.AddLayerStyle("Roads", "Dash-Red", "", Color.Red, 3, Color.Red, false);
			// Roads and Paths share the Dash-Red style, which must appear once: ToDictionary below
			// would throw on a repeated id.
			builder.AddLayerStyle("Paths", "Dash-Red", "", Color.Red, 3, Color.Red, false);
			builder.AddLayerStyle("Parcels", "Solid-Green", "", Color.Green, 1, Color.Green, true);
			builder.AddLayerStyle("Marks", "Circle1", "http://symbols.example/symbol03.png", Color.Black, 1, Color.Black, true);
			var kind = Geometry.CoordinateKindEnum.Geographic84;
			Geometry ring = new Geometry(new List<Geometry> { new Geometry(8.1, 47.1, kind), new Geometry(8.2, 47.1, kind), new Geometry(8.2, 47.2, kind), new Geometry(8.1, 47.1, kind) });

			// Paths gets a style but no layer, so only three folders follow.
			object map = builder.BuildMap("export", 3, true);
			object roads = builder.BuildLayer(map, 0, "Roads", "", 1);
			builder.BuildLine(roads, 0, new Feature { Name = "R1", Geometry = ring, CustomAttributes = new List<CustomAttribute> { new CustomAttribute("Type", "Path"), new CustomAttribute("Width", 2.5), new CustomAttribute("Note", null) } });
			builder.BuildArea(builder.BuildLayer(map, 1, "Parcels", "", 1), 0, new Feature { Name = "A1", Geometry = ring });
			builder.BuildPoint(builder.BuildLayer(map, 2, "Marks", "", 1), 0, new Feature { Name = "M1", Geometry = new Geometry(8.3, 47.3, 450, kind) });

			XElement document = Serialize(builder).Root.Element(kml + "Document");
			Assert.Equal("export", (string)document.Element(kml + "name"));
			Dictionary<string, XElement> styles = document.Elements(kml + "Style").ToDictionary(s => (string)s.Attribute("id"));
			Assert.Equal(new[] { "Dash-Red", "Solid-Green", "Circle1" }, styles.Keys);
			// KML colours are aabbggrr, so opaque Color.Red is ff0000ff and Color.Green (0,128,0)
			// is ff008000; the last flag of AddLayerStyle shows as the PolyStyle fill, 0 or 1.
			Assert.Equal("ff0000ff", (string)styles["Dash-Red"].Element(kml + "LineStyle").Element(kml + "color"));
			Assert.Equal("3", (string)styles["Dash-Red"].Element(kml + "LineStyle").Element(kml + "width"));
			Assert.Equal("0", (string)styles["Dash-Red"].Element(kml + "PolyStyle").Element(kml + "fill"));
			Assert.Equal("1", (string)styles["Solid-Green"].Element(kml + "PolyStyle").Element(kml + "fill"));
			Assert.Equal("ff008000", (string)styles["Solid-Green"].Element(kml + "PolyStyle").Element(kml + "color"));
			Assert.Equal("http://symbols.example/symbol03.png", (string)styles["Circle1"].Descendants(kml + "href").Single());

			List<XElement> folders = document.Elements(kml + "Folder").ToList();
			Assert.Equal(new[] { "Roads", "Parcels", "Marks" }, folders.Select(f => (string)f.Element(kml + "name")));
			XElement line = folders[0].Element(kml + "Placemark");
			Assert.Equal("#Dash-Red", (string)line.Element(kml + "styleUrl"));
			Assert.Equal("8.1,47.1 8.2,47.1 8.2,47.2 8.1,47.1", (string)line.Element(kml + "LineString").Element(kml + "coordinates"));
			// Each custom attribute becomes a Data element in its given order, numbers in
			// invariant form and a null value as an empty value.
			Assert.Equal(new[] { "Type=Path", "Width=2.5", "Note=" },
				line.Element(kml + "ExtendedData").Elements(kml + "Data").Select(d => (string)d.Attribute("name") + "=" + (string)d.Element(kml + "value")));
			XElement area = folders[1].Element(kml + "Placemark");
			Assert.Equal("#Solid-Green", (string)area.Element(kml + "styleUrl"));
			Assert.Equal("8.1,47.1 8.2,47.1 8.2,47.2 8.1,47.1", (string)area.Descendants(kml + "coordinates").Single());
			// An area's coordinates sit inside LinearRing, outerBoundaryIs and Polygon, three
			// levels up, unlike the line's LineString.
			Assert.Equal("Polygon", area.Descendants(kml + "coordinates").Single().Parent.Parent.Parent.Name.LocalName);
			// A point built with a height keeps it as the third coordinate.
			Assert.Equal("8.3,47.3,450", (string)folders[2].Descendants(kml + "coordinates").Single());
		}

		[Fact]
		public void AsciiExportWritesOneRowPerVertexWithTheAttributeColumns()
		{
			TextTableBuilder builder = new TextTableBuilder { ShowColumnHeaders = true, UseCurrentCulture = false, ColumnSeparator = ";" };
			var kind = Geometry.CoordinateKindEnum.Local;
			Feature line = new Feature
			{
				Geometry = new Geometry(new List<Geometry> { new Geometry(1.5, 2.5, kind), new Geometry(3, 4, kind) }),
				CustomAttributes = new List<CustomAttribute> { new CustomAttribute("Name", "a;b"), new CustomAttribute("Empty", null), new CustomAttribute("Length", 12.5) }
			};

			// TextTableBuilder accepts null parent handles, so the map and layer return values are
			// not kept.
			builder.BuildMap("map", 1, true);
			builder.BuildLayer(null, 0, "Roads", "", 1);
			builder.BuildLine(null, 0, line);

			// One row per vertex, each repeating the feature's attributes: the value holding the
			// separator is quoted, the null is an empty field and 12.5 keeps its dot.
			Assert.Equal(new[] { "X;Y;Name;Empty;Length", "1.5;2.5;\"a;b\";;12.5", "3;4;\"a;b\";;12.5" }, builder.Result);
		}

		[Theory]
		[InlineData(NmeaBuilder.NmeaFormatEnum.formatGGA, "$GPGGA,{0},4730.000000,N,00815.000000,E,4,09,,512.500000,M,,M,,,")]
		[InlineData(NmeaBuilder.NmeaFormatEnum.formatGLL, "$GPGLL,4730.000000,N,00815.000000,E,{0},A,D,")]
		[InlineData(NmeaBuilder.NmeaFormatEnum.formatGMP, "$GPGMP,{0},,,2000.2500,1000.5000,R,09,,100.1250,,,,")]
		public void NmeaSentenceHasItsFieldsInOrderAndAChecksum(NmeaBuilder.NmeaFormatEnum format, string expected)
		{
			NmeaBuilder builder = new NmeaBuilder(format, true, null);
			new ProMarkFieldCsvParser(builder, CsvFile(Row("P1", 1000.5, 2000.25, 100.125, 47.5, 8.25, 512.5))).Parse();

			// The expected time field is the stamp as UTC hhmmss with the 250 ms dropped to .00.
			// Coordinates are degrees and minutes: 47.5 is 4730.000000 and 8.25 is 00815.000000
			// with three degree digits; GMP writes local Y (2000.25) before X (1000.5).
			string body = string.Format(expected, taken.ToUniversalTime().ToString("HHmmss") + ".00");
			byte check = 0;
			// The checksum is the XOR of every byte between '$' and '*', written as two upper-case
			// hex digits.
			foreach (byte b in Encoding.ASCII.GetBytes(body.Substring(1)))
				check ^= b;
			Assert.Equal(new[] { body + "*" + check.ToString("X2") }, builder.Result);
		}

		[Fact]
		public void MinutesRoundingToSixtyCarryIntoTheDegrees()
		{
			Feature point = new Feature { Geometry = new Geometry(-7.9999999999, 45.9999999999, 0, Geometry.CoordinateKindEnum.Geographic84) };

			// -7.9999999999 is 7° and 59.999999994 minutes, which rounds to 60.000000 at six
			// decimals and must carry to 8°00' W; the latitude carries to 46° the same way.
			Assert.Equal("4600.000000,N,00800.000000,W,", new NmeaBuilder(NmeaBuilder.NmeaFormatEnum.formatGGA, false, null).Get_Latitude_Longitude(point));
		}

		[Fact]
		public void CancelFromTheProgressHandlerStopsTheParse()
		{
			TextTableBuilder builder = new TextTableBuilder();
			ProMarkFieldCsvParser parser = new ProMarkFieldCsvParser(builder,
				CsvFile(Enumerable.Range(0, 10).Select(i => Row("P" + i, i, i, i, 47, 8, 500)).ToArray()));
			// The handler cancels at the first progress report, so the parse must stop with
			// Cancelled set and the builder holding a single line instead of ten data rows.
			parser.OnProgress += (float progress, ref bool cancelled) => cancelled = true;

			parser.Parse();

			Assert.True(parser.Cancelled);
			Assert.Single(builder.Result);
		}
	}
}
