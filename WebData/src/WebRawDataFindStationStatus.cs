using System.Collections.Generic;

namespace WebData {
  //
  // Reports a station found by the search (Add), or a station whose matched observations changed
  // (Update). The object is never changed after it is raised, apart from Cancel.
  //
  public class WebRawDataFindStationStatus
  {
    public enum ActionEnum {
      Add, Update
    };

    public WebRawDataFindStationStatus(ActionEnum action, int count, int index, WebRawDataStation station, double minDistance, double maxDistance, List<int> observationIndexes)
    {
      this.action = action;
      this.count = count;
      this.index = index;
      this.station = station;
      this.minDistance = minDistance;
      this.maxDistance = maxDistance;
      // A copy, because the receiver reads it later on another thread.
      this.observationIndexes = new List<int>(observationIndexes);
    }

    private ActionEnum action;
    public ActionEnum Action {
      get {return action;}
    }

    /// <summary>
    /// The number of stations found so far.
    /// </summary>
    private int count;
    public int Count {
      get {return count;}
    }

    /// <summary>
    /// The position of the station in the order the stations were added.
    /// </summary>
    private int index;
    public int Index {
      get {return index;}
    }

    private WebRawDataStation station;
    public WebRawDataStation Station {
      get {return station;}
    }

    public string Name {
      get {return station.Name;}
    }

    public string Description {
      get {return station.Comment;}
    }

    public string ServerName {
      get {return station.Session.Server.Name;}
    }

    /// <summary>
    /// Distances in metres from the station to the nearest and the farthest matched observation.
    /// </summary>
    private double minDistance;
    public double MinDistance {
      get {return minDistance;}
    }

    private double maxDistance;
    public double MaxDistance {
      get {return maxDistance;}
    }

    /// <summary>
    /// Indexes of the matched observations in the manager's SubmittedObservations, in ascending
    /// order.
    /// </summary>
    private List<int> observationIndexes;
    public List<int> ObservationIndexes {
      get {return observationIndexes;}
    }

    private bool cancel;
    public bool Cancel {
      get {return cancel;}
      set {cancel = value;}
    }
  }
}
