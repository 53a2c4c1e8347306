using System;
using System.Collections.Generic;

namespace WebData {
  //
  // The outcome of a data query to a server: the time window asked for and the remote files that
  // cover it, each flagged when it is missing
  //
  public class WebRawDataQuery
  {
    public enum StatusCode {
      Success, NotFound, ServerError, DataError, Cancelled
    };

    public WebRawDataQuery(DateTime startTime, DateTime endTime)
    {
      this.startTime = startTime;
      this.endTime = endTime;
    }

    private StatusCode status = StatusCode.NotFound;
    public StatusCode Status {
      get {return status;}
      set {status = value;}
    }

    private DateTime startTime;
    public DateTime StartTime {
      get {return startTime;}
    }

    private DateTime endTime;
    public DateTime EndTime {
      get {return endTime;}
    }

    private List<WebRawDataFile> observationFiles = new List<WebRawDataFile>();
    public List<WebRawDataFile> ObservationFiles {
      get {return observationFiles;}
    }

    private List<WebRawDataFile> navigationFiles = new List<WebRawDataFile>();
    public List<WebRawDataFile> NavigationFiles {
      get {return navigationFiles;}
    }

    private List<WebRawDataFile> glonassNavigationFiles = new List<WebRawDataFile>();
    public List<WebRawDataFile> GlonassNavigationFiles {
      get {return glonassNavigationFiles;}
    }
  }
}
