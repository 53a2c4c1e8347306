/*
 * Describes one receiver's observation interval by name, site, position, and start and end times,
 * together with the stations found to match it. Only Selected and CandidateStations can be
 * reassigned. Matching stations accumulate through AddMatchingStation, and Matched becomes true
 * after the first one is added. Instances sort by start time.
 */
using System;

using GNSS;

namespace WebData {
  //
  // Description of the time series of data for a given receiver, sampled at regular intervals.
  // It is locally unique. The user typically tags an observation as 'selected' before submitting a data base query
  // consisting of the set of 'selected' observations.
  //
  public class WebRawDataObservation : IComparable {
    public WebRawDataObservation(string name, string site, Position position, DateTime startTime, DateTime endTime) {
      this.name = name;
      this.site = site;
      this.position = position;
      this.startTime = startTime;
      this.endTime = endTime;
    }

    private string name = "";
    public string Name {
      get {return name;}
    }

    private string site = "";
    public string Site {
      get {return site;}
    }

    /// <summary>
    /// This default is always overwritten by the constructor, which stores the position as given.
    /// </summary>
    private Position position = Position.UnknownPosition;
    public Position Position {
      get {return position;}
    }

    private DateTime startTime;
    public DateTime StartTime {
      get {return startTime;}
    }

    private DateTime endTime;
    public DateTime EndTime {
      get {return endTime;}
    }

    /// <summary>
    /// The result is negative if endTime precedes startTime, because the constructor does not check
    /// their order.
    /// </summary>
    public TimeSpan TimeSpan {
      get {return endTime - startTime;}
    }

    /// <summary>
    /// New observations start out selected.
    /// </summary>
    private bool selected = true;
    public bool Selected {
      get {return selected;}
      set {selected = value;}
    }

    private WebReferenceStationNearbyCollection candidateStations = new WebReferenceStationNearbyCollection();
    public WebReferenceStationNearbyCollection CandidateStations {
      get {return candidateStations;}
      set {candidateStations = value;}
    }

    /// <summary>
    /// There is no setter, so this starts empty and keeps the same collection instance for the
    /// object's lifetime.
    /// </summary>
    private WebRawDataStationCollection matchingStations = new WebRawDataStationCollection();
    public WebRawDataStationCollection MatchingStations {
      get {return matchingStations;}
    }
    public bool Matched {
      get {return matchingStations.Count > 0;}
    }

    public void AddMatchingStation(WebRawDataStation station) {
      matchingStations.Add(station);
    }

    /// <summary>
    /// Earlier start times sort first. Anything that is not an observation, including null,
    /// compares as equal.
    /// </summary>
    public int CompareTo(object obj) {
      if(obj is WebRawDataObservation) {
        WebRawDataObservation compareObj = obj as WebRawDataObservation;
        return StartTime.CompareTo(compareObj.StartTime);
      }
      return 0;
    }
  }
}
