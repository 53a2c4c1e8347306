/*
 * Pairs a reference station with its distance in metres and reads its name and server names
 * through from that station; the collection type is a plain list of these pairs.
 */
using System.Collections.Generic;

namespace WebData {
  //
  // A reference station with its distance to a given position
  //
  public class WebReferenceStationNearby
  {
    public WebReferenceStationNearby(WebReferenceStation station, double distance)
    {
      this.station = station;
      this.distance = distance;
    }

    private WebReferenceStation station;
    public WebReferenceStation Station {
      get {return station;}
    }

    public string Name {
      // Name and ServerNameList read the wrapped station on every call, so a null station makes
      // them throw.
      get {return station.Name;}
    }

    public IEnumerable<string> ServerNameList {
      get {return station.ServerNameList;}
    }

    /// <summary>
    /// Distance in metres.
    /// </summary>
    private double distance;
    public double Distance {
      get {return distance;}
    }
  }

  public class WebReferenceStationNearbyCollection : List<WebReferenceStationNearby>
  {
  }
}
