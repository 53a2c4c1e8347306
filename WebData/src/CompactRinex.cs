using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WebData {
  //
  // Restores a RINEX 2.x observation file from the Compact RINEX format 1.0 (Hatanaka
  // compression). Body of a compact file, epoch by epoch:
  //  - the epoch line with all its satellites on one line and no clock offset, either in full
  //    after a leading '&', or as the characters that changed since the previous epoch line
  //    (space: unchanged, '&': becomes a space);
  //  - the receiver clock offset line, empty when there is none;
  //  - one line per satellite: one space-separated field per observation type, then the
  //    LLI/SSI flag characters changed since the satellite's previous epoch. A field is empty
  //    when the observation is missing, "n&value" when a new arc starts with differences up to
  //    order n, and otherwise the next n-th order difference of the value in its last digit's
  //    unit.
  // Event records (flags 2 to 5) are kept as they are.
  //
  public static class CompactRinex
  {
    /// <summary>
    /// The values of one observation arc, kept as the differences of each order.
    /// </summary>
    private class Arc
    {
      private long[] differences;
      private int order;

      public Arc(int maxOrder, long value)
      {
        differences = new long[maxOrder + 1];
        differences[0] = value;
      }

      public long Add(long difference) {
        if(order < differences.Length - 1) {
          order++;
        }
        differences[order] = difference;
        for(int i = order - 1; i >= 0; i--) {
          differences[i] += differences[i + 1];
        }
        return differences[0];
      }
    }

    private class Satellite
    {
      public Arc[] arcs;
      public long?[] values;
      public char[] flags;

      public Satellite(int typeCount)
      {
        arcs = new Arc[typeCount];
        values = new long?[typeCount];
        flags = new string(' ', 2 * typeCount).ToCharArray();
      }
    }

    public static void Decode(string compactFile, string rinexFile) {
      using(StreamReader reader = new StreamReader(compactFile, Encoding.ASCII))
      using(StreamWriter writer = new StreamWriter(rinexFile, false, Encoding.ASCII)) {
        string line = reader.ReadLine();
        if(line == null || !line.StartsWith("1.0") || Label(line) != "CRINEX VERS   / TYPE") {
          throw new InvalidDataException("Not a Compact RINEX 1.0 file: " + compactFile);
        }
        reader.ReadLine();

        int typeCount = 0;
        while((line = reader.ReadLine()) != null) {
          writer.WriteLine(line);
          if(Label(line) == "# / TYPES OF OBSERV" && typeCount == 0) {
            typeCount = int.Parse(line.Substring(0, 6));
          }
          if(Label(line) == "END OF HEADER") {
            break;
          }
        }

        string epoch = "";
        Dictionary<string, Satellite> satellites = new Dictionary<string, Satellite>();
        Arc clockArc = null;
        while((line = reader.ReadLine()) != null) {
          epoch = (line.StartsWith("&") ? " " + line.Substring(1) : Apply(epoch, line)).TrimEnd();
          int flag = epoch[28] - '0';
          int count = int.Parse(epoch.Substring(29, 3));
          if(flag >= 2 && flag <= 5) {
            writer.WriteLine(epoch);
            for(int i = 0; i < count; i++) {
              writer.WriteLine(reader.ReadLine());
            }
            continue;
          }

          string clock = "";
          string clockLine = Next(reader);
          if(clockLine.Length > 0) {
            long value;
            if(clockLine.Length > 1 && clockLine[1] == '&') {
              value = long.Parse(clockLine.Substring(2));
              clockArc = new Arc(clockLine[0] - '0', value);
            }
            else {
              value = clockArc.Add(long.Parse(clockLine));
            }
            clock = Fixed(value, 9, 12);
          }

          // Epoch line, then continuation lines of 12 satellites each; the clock offset goes
          // in columns 69-80 of the first line.
          for(int i = 0; i < count || i == 0; i += 12) {
            string satelliteList = epoch.Substring(32 + 3 * i, 3 * Math.Min(12, count - i));
            if(i == 0) {
              writer.WriteLine(clock.Length > 0 ? (epoch.Substring(0, 32) + satelliteList).PadRight(68) + clock : epoch.Substring(0, 32) + satelliteList);
            }
            else {
              writer.WriteLine("".PadRight(32) + satelliteList);
            }
          }

          Dictionary<string, Satellite> current = new Dictionary<string, Satellite>();
          for(int i = 0; i < count; i++) {
            string id = epoch.Substring(32 + 3 * i, 3);
            Satellite satellite;
            if(!satellites.TryGetValue(id, out satellite)) {
              satellite = new Satellite(typeCount);
            }
            current[id] = satellite;

            string[] field = Next(reader).Split(new char[] {' '}, typeCount + 1);
            for(int j = 0; j < typeCount; j++) {
              string value = j < field.Length ? field[j] : "";
              if(value.Length == 0) {
                satellite.arcs[j] = null;
                satellite.values[j] = null;
              }
              else if(value.Length > 1 && value[1] == '&') {
                satellite.values[j] = long.Parse(value.Substring(2));
                satellite.arcs[j] = new Arc(value[0] - '0', satellite.values[j].Value);
              }
              else if(satellite.arcs[j] == null) {
                throw new InvalidDataException("Difference without an arc for " + id + " in " + compactFile);
              }
              else {
                satellite.values[j] = satellite.arcs[j].Add(long.Parse(value));
              }
            }
            if(field.Length > typeCount) {
              satellite.flags = Apply(new string(satellite.flags), field[typeCount]).ToCharArray(0, 2 * typeCount);
            }

            // Five observations of 16 characters per line.
            StringBuilder text = new StringBuilder();
            for(int j = 0; j < typeCount; j++) {
              if(j > 0 && j % 5 == 0) {
                writer.WriteLine(text.ToString().TrimEnd());
                text.Length = 0;
              }
              // A missing observation is blank, flags included; its flags are kept for later.
              if(satellite.values[j].HasValue) {
                text.Append(Fixed(satellite.values[j].Value, 3, 14)).Append(satellite.flags[2 * j]).Append(satellite.flags[2 * j + 1]);
              }
              else {
                text.Append(' ', 16);
              }
            }
            writer.WriteLine(text.ToString().TrimEnd());
          }
          satellites = current;
        }
      }
    }

    /// <summary>
    /// Applies the changed characters of diff to old.
    /// </summary>
    private static string Apply(string old, string diff) {
      char[] result = old.PadRight(Math.Max(old.Length, diff.Length)).ToCharArray();
      for(int i = 0; i < diff.Length; i++) {
        if(diff[i] == '&') {
          result[i] = ' ';
        }
        else if(diff[i] != ' ') {
          result[i] = diff[i];
        }
      }
      return new string(result);
    }

    private static string Next(StreamReader reader) {
      string line = reader.ReadLine();
      if(line == null) {
        throw new InvalidDataException("Compact RINEX file ends inside an epoch");
      }
      return line;
    }

    /// <summary>
    /// Writes value / 10^decimals right-aligned in width characters, e.g. -1234 with 3 decimals
    /// gives -1.234.
    /// </summary>
    private static string Fixed(long value, int decimals, int width) {
      long scale = 1;
      for(int i = 0; i < decimals; i++) {
        scale *= 10;
      }
      long absolute = Math.Abs(value);
      string text = (value < 0 ? "-" : "") + (absolute / scale) + "." + (absolute % scale).ToString().PadLeft(decimals, '0');
      return text.PadLeft(width);
    }

    internal static string Label(string line) {
      return line.Length > 60 ? line.Substring(60).Trim() : "";
    }
  }
}
