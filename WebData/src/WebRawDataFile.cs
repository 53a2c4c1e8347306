/*
 * Describes one remotely hosted data file by format, compression, time span, and a name and path
 * that may contain bracketed placeholders. It also expands those placeholders for a given station
 * and time. Size and missing state are excluded from XML serialization, so only the descriptive
 * settings persist. Substitute builds every placeholder value first and then replaces them in a
 * fixed order, with the thread culture switched to invariant for the duration.
 */
using System;
using System.Xml.Serialization;
using System.Threading;
using System.Globalization;

using GNSS;

namespace WebData
{
  //
  // Represents a file available at the receiver tracking station data center
  //
  public class WebRawDataFile
  {
    public enum FormatType { RINEX, CRINEX };
    private FormatType dataFormat = FormatType.CRINEX;
    public FormatType DataFormat {
      get {return dataFormat;}
      set {dataFormat = value;}
    }

    /// <summary>
    /// WebRawDataService.ObservationTimeSpan reads this as a count of minutes.
    /// </summary>
    private int timeSpan;
    public int TimeSpan {
      get {return timeSpan;}
      set {timeSpan = value;}
    }

    private string fileName = "";
    public string FileName {
      get {return fileName;}
      set {fileName = value;}
    }

    private WebFileDecompression.CompressionType fileCompression = WebFileDecompression.CompressionType.TarZ;
    public WebFileDecompression.CompressionType FileCompression {
      get {return fileCompression;}
      set {fileCompression = value;}
    }


    private string remotePath = "";
    public string RemotePath {
      get {return remotePath;}
      set {remotePath = value;}
    }

    /// <summary>
    /// -1 marks a size that is not yet known.
    /// </summary>
    private long fileSize = -1;
    [XmlIgnore]
    public long FileSize {
      get {return fileSize;}
      set {fileSize = value;}
    }

    private bool missingFile = false;
    [XmlIgnore]
    public bool MissingFile {
      get {return missingFile;}
      set {missingFile = value;}
    }

    /// <summary>
    /// Each name's integer value indexes both this and substitutionStatement, so the two must stay
    /// in the same order; MAX is the entry count.
    /// </summary>
    private enum SubstitutionIndex {
      d, dd, ddd, h, hh, mm, MM, MO, Mon, ssss, wwww, yy, yyyy, SSSS,
      MAX
    };

    private static string[] substitutionStatement = new string[] {"[d]", "[dd]", "[ddd]", "[h]", "[hh]", "[mm]", "[MM]", "[MO]", "[Mon]", "[ssss]", "[wwww]", "[yy]", "[yyyy]", "[SSSS]"};

    //
    // Substitute in a string containing [] statements if any
    //
    public static string Substitute(string pattern, string stationName, DateTime time) {
      // The current culture is saved so it can be put back at the end; meanwhile month names and
      // casing follow the invariant culture.
      CultureInfo savedInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
      System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

      string[] tmpValue = new string[(int)SubstitutionIndex.MAX];

      // DayOfWeek counts from Sunday as 0, so a Saturday yields "6".
      tmpValue[(int)SubstitutionIndex.d]    = ((int)time.DayOfWeek).ToString("d");
      tmpValue[(int)SubstitutionIndex.dd]   = time.ToString("dd");
      tmpValue[(int)SubstitutionIndex.ddd]  = time.DayOfYear.ToString("000");
      // Hours map to letters from 'a' at 00h to 'x' at 23h, e.g. 14:30 gives 'o'.
      tmpValue[(int)SubstitutionIndex.h]    = ((char)('a' + time.Hour)).ToString();
      tmpValue[(int)SubstitutionIndex.hh]   = time.ToString("HH");
      tmpValue[(int)SubstitutionIndex.mm]   = time.ToString("mm");  // Minutes (as different from month - see below)
      tmpValue[(int)SubstitutionIndex.MM]   = time.ToString("MM");
      // Takes the first two letters of the abbreviated month in upper case, e.g. March gives "Mar"
      // and then "MA".
      tmpValue[(int)SubstitutionIndex.MO]   = time.ToString("MMM").Substring(0,2).ToUpper();
      tmpValue[(int)SubstitutionIndex.Mon]  = time.ToString("MMM");
      tmpValue[(int)SubstitutionIndex.ssss] = stationName.ToLower();
      tmpValue[(int)SubstitutionIndex.SSSS] = stationName.ToUpper();
      // The week is taken from the GNSS GpsTime type and zero-padded to four digits.
      GpsTime gps = new GpsTime(time);
      tmpValue[(int)SubstitutionIndex.wwww] = gps.Week.ToString("0000");
      tmpValue[(int)SubstitutionIndex.yy]   = time.ToString("yy");
      tmpValue[(int)SubstitutionIndex.yyyy] = time.ToString("yyyy");

      string result = pattern;

      // Replace is ordinal and case-sensitive, so [mm] and [MM] stay distinct, and the brackets
      // keep [d] from matching inside [dd]. Bracketed text that is not in the table is left
      // unchanged.
      for(int i=0; i<(int)SubstitutionIndex.MAX; i++) {
        result = result.Replace(substitutionStatement[i], tmpValue[i]);
      }

      System.Threading.Thread.CurrentThread.CurrentCulture = savedInfo;

      return result;
    }
  }
}
