/*
 * Measures how far a session's query interval would have to grow to cover a matched interval. The
 * constructor takes the union of the two as the wanted range and records the gap when they do not
 * overlap. Extensions sort by the size of the wanted range, smallest first.
 */
using System;

namespace WebData {
  public class WebRawDataSessionSpanExtension : IComparable
  {
    public WebRawDataSessionSpanExtension(WebRawDataSession session, DateTime matchedStartTime, DateTime matchedEndTime)
    {
      this.session = session;
      // For example, a query of 10:00–12:00 and a match of 13:00–14:00 give a wanted range of
      // 10:00–14:00 and one hour wasted.
      this.wantedStartTime = matchedStartTime < session.Query.StartTime ? matchedStartTime : session.Query.StartTime;
      this.wantedEndTime = matchedEndTime > session.Query.EndTime ? matchedEndTime : session.Query.EndTime;

      // Intervals that overlap or only touch end to end leave the wasted span at zero.
      if(matchedStartTime > session.Query.EndTime) {
        wastedTimeSpan = matchedStartTime - session.Query.EndTime;
      }
      else if(matchedEndTime < session.Query.StartTime) {
        wastedTimeSpan = session.Query.StartTime - matchedEndTime;
      }
      else {
        wastedTimeSpan = TimeSpan.Zero;
      }
    }

    private WebRawDataSession session;
    public WebRawDataSession Session {
      get {return session;}
    }

    private DateTime wantedStartTime;
    public DateTime WantedStartTime {
      get {return wantedStartTime;}
    }

    private DateTime wantedEndTime;
    public DateTime WantedEndTime {
      get {return wantedEndTime;}
    }

    public TimeSpan WantedTimeSpan {
      get {return wantedEndTime - wantedStartTime;}
    }

    private TimeSpan wastedTimeSpan = TimeSpan.Zero;
    public TimeSpan WastedTimeSpan {
      get {return wastedTimeSpan;}
    }

    /// <summary>
    /// Anything that is not an extension, including null, compares as equal.
    /// </summary>
    public int CompareTo(object obj) {
      if(obj is WebRawDataSessionSpanExtension) {
        WebRawDataSessionSpanExtension compareObj = obj as WebRawDataSessionSpanExtension;
        return WantedTimeSpan.CompareTo(compareObj.WantedTimeSpan);
      }
      return 0;
    }
  }
}
