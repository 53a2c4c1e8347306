/*
 * Merging observations is done in two passes: each input's header is read by ReadHeader, then its
 * records are cut out using the epoch flag and the number of observation types, and those inside
 * the window go to a temporary ".body" file beside the output. The first and last epochs are known
 * only after every input is read, so the first file's header is then rewritten and the body is
 * copied after it. MergeNavigation keeps the first copy of each record. SetApproxPosition rewrites
 * one header line. Header lines are found by their label, and all files are read and written as
 * ASCII.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using GNSS;

namespace WebData {
  //
  // Joins the RINEX 2 files of consecutive slots into one observation file and one navigation
  // file
  //
  internal static class WebRinexFile
  {
    /// <summary>
    /// Writes the epochs of the observation files that fall inside startTime to endTime, in time
    /// order and each once, under the first file's header. TIME OF FIRST/LAST OBS are set to the
    /// epochs written; the satellite counts of the header, which no longer hold, are dropped.
    /// Throws when the files have different observation types or no epoch is in the window.
    /// </summary>
    public static void MergeObservations(List<string> files, DateTime startTime, DateTime endTime, string outputFile) {
      List<string> header = null;
      string types = null;
      DateTime first = DateTime.MinValue;
      DateTime last = DateTime.MinValue;
      string bodyFile = outputFile + ".body";
      using(StreamWriter body = new StreamWriter(bodyFile, false, Encoding.ASCII)) {
        foreach(string file in files) {
          using(StreamReader reader = new StreamReader(file, Encoding.ASCII)) {
            List<string> fileHeader = ReadHeader(reader);
            // All "# / TYPES OF OBSERV" lines are joined and compared as text, so the same types
            // in another order or layout count as different.
            string fileTypes = string.Concat(fileHeader.FindAll(delegate(string line) {return Label(line) == "# / TYPES OF OBSERV";}).ToArray());
            if(header == null) {
              header = fileHeader;
              types = fileTypes;
            }
            else if(fileTypes != types) {
              throw new InvalidDataException("Observation types differ in " + file);
            }
            // The first six columns of the first types line hold the number of types.
            int typeCount = int.Parse(types.Substring(0, 6));

            DateTime time = DateTime.MinValue;
            string line;
            while((line = reader.ReadLine()) != null) {
              if(line.Trim().Length == 0) {
                continue;
              }
              // Epochs (flags 0, 1 and 6) carry satellite continuation lines and the
              // observation lines; events (2 to 5) carry header lines.
              int flag = line[28] - '0';
              // The flag is in column 29 and the count in columns 30 to 32.
              int count = int.Parse(line.Substring(29, 3));
              // Example: an epoch with 14 satellites and 8 types has (14-1)/12 = 1 line continuing
              // the satellite list and 14 * ((8+4)/5) = 28 observation lines, so 29 lines follow
              // it. An event with flag 4 and count 3 is followed by 3 header lines.
              int lineCount = flag >= 2 && flag <= 5 ? count : (count - 1) / 12 + count * ((typeCount + 4) / 5);
              StringBuilder record = new StringBuilder(line).AppendLine();
              for(int i = 0; i < lineCount && (line = reader.ReadLine()) != null; i++) {
                record.AppendLine(line);
              }
              // An event may leave its time blank; it then keeps the time of the record before it.
              if(record.ToString(1, 25).Trim().Length > 0) {
                time = ParseTime(record.ToString(0, 26));
              }
              bool isEpoch = flag < 2 || flag > 5;
              // An epoch must be later than the last one written, which drops epochs repeated
              // where consecutive files overlap. Events inside the window pass whatever their
              // time.
              if(time >= startTime && time <= endTime && (time > last || !isEpoch)) {
                body.Write(record.ToString());
                if(isEpoch) {
                  first = first == DateTime.MinValue ? time : first;
                  last = time;
                }
              }
            }
          }
        }
      }
      try {
        // This is inside the try so that the temporary file is deleted when there is nothing to
        // write.
        if(first == DateTime.MinValue) {
          throw new InvalidDataException("No epoch between " + startTime + " and " + endTime);
        }
        int firstIndex = header.FindIndex(delegate(string line) {return Label(line) == "TIME OF FIRST OBS";});
        // Columns 49 to 51 of the first file's TIME OF FIRST OBS give the time system; without
        // that line, "GPS" is used.
        string timeSystem = firstIndex >= 0 && header[firstIndex].Length >= 51 ? header[firstIndex].Substring(48, 3) : "GPS";
        header.RemoveAll(delegate(string line) {string label = Label(line); return label == "# OF SATELLITES" || label == "PRN / # OF OBS" || label == "TIME OF FIRST OBS" || label == "TIME OF LAST OBS";});
        int index = header.FindIndex(delegate(string line) {return Label(line) == "END OF HEADER";});
        // ReadHeader guarantees END OF HEADER is present, so index is valid.
        header.Insert(index, HeaderLine(FormatTime(first, timeSystem), "TIME OF FIRST OBS"));
        header.Insert(index + 1, HeaderLine(FormatTime(last, timeSystem), "TIME OF LAST OBS"));
        using(StreamWriter output = new StreamWriter(outputFile, false, Encoding.ASCII))
        using(StreamReader body = new StreamReader(bodyFile, Encoding.ASCII)) {
          foreach(string line in header) {
            output.WriteLine(line);
          }
          string bodyLine;
          while((bodyLine = body.ReadLine()) != null) {
            output.WriteLine(bodyLine);
          }
        }
      }
      finally {
        File.Delete(bodyFile);
      }
    }

    /// <summary>
    /// Writes the records of the navigation files under the first file's header, each satellite
    /// and clock epoch once.
    /// </summary>
    public static void MergeNavigation(List<string> files, string outputFile) {
      HashSet<string> keys = new HashSet<string>();
      using(StreamWriter output = new StreamWriter(outputFile, false, Encoding.ASCII)) {
        for(int f = 0; f < files.Count; f++) {
          using(StreamReader reader = new StreamReader(files[f], Encoding.ASCII)) {
            List<string> header = ReadHeader(reader);
            if(f == 0) {
              foreach(string line in header) {
                output.WriteLine(line);
              }
            }
            // GPS records have 8 lines, GLONASS and geostationary ones 4.
            int lineCount = header[0].Length > 20 && header[0][20] == 'N' ? 8 : 4;
            string first;
            while((first = reader.ReadLine()) != null) {
              if(first.Trim().Length == 0) {
                continue;
              }
              StringBuilder record = new StringBuilder(first).AppendLine();
              string line;
              for(int i = 1; i < lineCount && (line = reader.ReadLine()) != null; i++) {
                record.AppendLine(line);
              }
              // The first 22 characters hold the satellite number and the epoch, so a record
              // repeated in a later file is not written again.
              if(keys.Add(first.Substring(0, Math.Min(22, first.Length)))) {
                output.Write(record.ToString());
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Sets the APPROX POSITION XYZ of an observation file's header.
    /// </summary>
    public static void SetApproxPosition(string file, Position position) {
      List<string> lines = new List<string>(File.ReadAllLines(file, Encoding.ASCII));
      int end = lines.FindIndex(delegate(string line) {return Label(line) == "END OF HEADER";});
      // The search stops at END OF HEADER, so no body line can match.
      int index = lines.FindIndex(0, end + 1, delegate(string line) {return Label(line) == "APPROX POSITION XYZ";});
      // Example: x = 3875000.5 becomes "  3875000.5000". The invariant culture keeps the decimal
      // point whatever the local settings.
      string text = HeaderLine(string.Format(CultureInfo.InvariantCulture, "{0,14:0.0000}{1,14:0.0000}{2,14:0.0000}", position.x, position.y, position.z), "APPROX POSITION XYZ");
      if(index >= 0) {
        lines[index] = text;
      }
      else {
        // A missing line goes just above END OF HEADER.
        lines.Insert(end, text);
      }
      File.WriteAllLines(file, lines.ToArray(), Encoding.ASCII);
    }

    /// <summary>
    /// The reader is left at the first line after the header.
    /// </summary>
    private static List<string> ReadHeader(StreamReader reader) {
      List<string> header = new List<string>();
      string line;
      while((line = reader.ReadLine()) != null) {
        header.Add(line);
        if(Label(line) == "END OF HEADER") {
          return header;
        }
      }
      throw new InvalidDataException("RINEX header without END OF HEADER");
    }

    /// <summary>
    /// Reads the epoch time " yy mm dd hh mi ss.sssssss" of a RINEX 2 record.
    /// </summary>
    private static DateTime ParseTime(string text) {
      int year = int.Parse(text.Substring(1, 2));
      // Example: years 80 to 99 become 1980 to 1999, and 00 to 79 become 2000 to 2079, so "05"
      // gives 2005.
      DateTime time = new DateTime(year < 80 ? 2000 + year : 1900 + year, int.Parse(text.Substring(4, 2)), int.Parse(text.Substring(7, 2)), int.Parse(text.Substring(10, 2)), int.Parse(text.Substring(13, 2)), 0);
      // Whole and fractional seconds are added as ticks, so any part below one tick is rounded.
      return time.AddTicks((long)Math.Round(double.Parse(text.Substring(15, 11), CultureInfo.InvariantCulture) * TimeSpan.TicksPerSecond));
    }

    private static string FormatTime(DateTime time, string timeSystem) {
      // Example: 30.5 s is written as "   30.5000000". Five 6-wide fields, the 13-wide seconds and
      // 5 spaces put the time system at column 49, where the merge reads it.
      double seconds = time.Second + (time.Ticks % TimeSpan.TicksPerSecond) / (double)TimeSpan.TicksPerSecond;
      return string.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:0.0000000}     {6}", time.Year, time.Month, time.Day, time.Hour, time.Minute, seconds, timeSystem);
    }

    private static string HeaderLine(string content, string label) {
      // The label starts at column 61.
      return content.PadRight(60) + label;
    }

    private static string Label(string line) {
      return CompactRinex.Label(line);
    }
  }
}
