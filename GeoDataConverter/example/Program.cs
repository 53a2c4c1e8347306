using System;
using System.IO;
using System.Xml.Serialization;
using GeoDataConverter;

namespace GeoDataConverterExample
{
    /// <summary>
    /// Example of the GeoDataConverter library: a field-data CSV (line 1 the coordinate system's
    /// WKT, line 2 a header, then rows of 29 columns) parsed into a text table, NMEA sentences in
    /// each format the NmeaBuilder offers, and KML.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: mono GeoDataConverterExample.exe <field data .csv> <output folder>");
                return 2;
            }
            string csvFileName = args[0];
            string outputFolder = args[1];
            string name = Path.GetFileNameWithoutExtension(csvFileName);
            Directory.CreateDirectory(outputFolder);

            // Text table of the local X, Y, Z.
            TextTableBuilder table = new TextTableBuilder();
            table.ShowColumnHeaders = true;
            ProMarkFieldCsvParser parser = new ProMarkFieldCsvParser(table, csvFileName);
            if (!parser.Got)
            {
                Console.Error.WriteLine("Cannot read " + csvFileName + ": it needs the WKT line, the header line and data rows.");
                return 1;
            }
            parser.Parse();
            string tableFileName = Path.Combine(outputFolder, name + ".txt");
            File.WriteAllLines(tableFileName, table.Result.ToArray());
            Console.WriteLine("{0}: {1} lines", tableFileName, table.Result.Count);

            // NMEA sentences with their checksums: GGA and GLL in WGS 84, GMP in local coordinates.
            foreach (NmeaBuilder.NmeaFormatEnum format in Enum.GetValues(typeof(NmeaBuilder.NmeaFormatEnum)))
            {
                string nmeaFileName = Path.Combine(outputFolder, name + "." + format.ToString().Replace("format", "") + ".nmea");
                NmeaBuilder nmea = new NmeaBuilder(format, true, nmeaFileName);
                new ProMarkFieldCsvParser(nmea, csvFileName).Parse();
                if (!nmea.CloseFile())
                {
                    Console.Error.WriteLine("Cannot write " + nmeaFileName);
                    return 1;
                }
                Console.WriteLine("{0}: {1} sentences", nmeaFileName, nmea.Result.Count);
            }

            // KML in WGS 84, serialised as the program's KML export does.
            KmlBuilder kml = new KmlBuilder();
            kml.BuildMap(name, 0, false);
            new ProMarkFieldCsvParser(kml, csvFileName).Parse();
            string kmlFileName = Path.Combine(outputFolder, name + ".kml");
            using (StreamWriter writer = new StreamWriter(kmlFileName))
            {
                new XmlSerializer(kml.Result.GetType()).Serialize(writer, kml.Result);
            }
            Console.WriteLine("{0}: {1} placemarks", kmlFileName, kml.Result.Document.Placemarks.Count);
            return 0;
        }
    }
}
