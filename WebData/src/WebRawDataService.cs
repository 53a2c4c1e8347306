/*
 * Describes one data service by name, comment, sampling, and the observation, navigation and
 * optional GLONASS navigation file descriptors. ObservationTimeSpan is derived from the
 * observation file and skipped by XML serialization. Services sort by descending observation span
 * and then by descending sampling.
 */
using System;
using System.Xml.Serialization;

namespace WebData {
  //
  // Description of a raw data service, encapsulating the station number, its configuration, and the location of rinex observation and navigation files
  //
  public class WebRawDataService : IComparable
  {
    public WebRawDataService()
    {}

    private string name = "";
    public string Name {
      get {return name;}
      set {name = value;}
    }

    private string comment = "";
    public string Comment {
      get {return comment;}
      set {comment = value;}
    }

    private int sampling = 1000;
    public int Sampling {
      get {return sampling;}
      set {sampling = value;}
    }

    [XmlIgnore]
    public TimeSpan ObservationTimeSpan {
      // Reads ObservationFile.TimeSpan as minutes, e.g. 1440 gives one day.
      get {return new TimeSpan(0, ObservationFile.TimeSpan, 0);}
    }

    private bool singleArchive = false;
    public bool SingleArchive {
      get {return singleArchive;}
      set {singleArchive = value;}
    }

    private WebRawDataFile observationFile = new WebRawDataFile();
    public WebRawDataFile ObservationFile {
      get {return observationFile;}
      set {observationFile = value;}
    }

    private WebRawDataFile navigationFile = new WebRawDataFile();
    public WebRawDataFile NavigationFile {
      get {return navigationFile;}
      set {navigationFile = value;}
    }

    /// <summary>
    /// Unlike the other two files this defaults to null, so readers must check it before use.
    /// </summary>
    private WebRawDataFile glonassNavigationFile = null;
    public WebRawDataFile GlonassNavigationFile {
      get {return glonassNavigationFile;}
      set {glonassNavigationFile = value;}
    }

    /// <summary>
    /// Subtracting this object's value from the other's puts larger values first. With spans of
    /// 1440 and 60, this 1440 service gets 60-1440 &lt; 0 and sorts ahead. Equal spans fall back to
    /// the higher Sampling first, and non-services compare equal.
    /// </summary>
    public int CompareTo(object obj) {
      if(obj is WebRawDataService) {
        WebRawDataService compareObj = obj as WebRawDataService;
        if(compareObj.ObservationFile.TimeSpan != ObservationFile.TimeSpan) {
          return compareObj.ObservationFile.TimeSpan - ObservationFile.TimeSpan;
        }
        return compareObj.Sampling - Sampling;
      }
      return 0;
    }
  }
}
