using System;
using System.Collections.Generic;

using GNSS;

namespace WebData {
  //
  // A reference station found to have data for one or more submitted observations, with the
  // session that fetches that data
  //
  public class WebRawDataStation
  {
    public WebRawDataStation(WebReferenceStationNearby nearby, WebRawDataServer server, WebRawDataService service, WebRawDataQuery query)
    {
      this.nearby = nearby;
      session = new WebRawDataSession(nearby.Name, GetMarkerPosition(nearby.Station), server, service, query);
    }

    private WebReferenceStationNearby nearby;

    private WebRawDataSession session;
    public WebRawDataSession Session {
      get {return session;}
    }

    public string Name {
      get {return nearby.Name;}
    }

    public string Comment {
      get {return nearby.Station.Comment;}
    }

    public double HeightToARP {
      get {return nearby.Station.HeightToARP;}
    }

    private bool selected = true;
    public bool Selected {
      get {return selected;}
      set {selected = value;}
    }

    /// <summary>
    /// The network's ECEF position of the antenna reference point.
    /// </summary>
    public Position GetPosition() {
      return nearby.Station.Position;
    }

    /// <summary>
    /// Returns the part of the station of the given type (the nearby record, the server, the
    /// service, the query or the session), or null.
    /// </summary>
    public object GetComponent(Type type) {
      foreach(object component in new object[] {nearby, session.Server, session.Service, session.Query, session, nearby.Station}) {
        if(type.IsInstanceOfType(component)) {
          return component;
        }
      }
      return null;
    }

    // The submitted observations the station was matched to, and its distances to them, kept by
    // the manager's search.
    internal List<int> observationIndexes = new List<int>();
    internal double minDistance = double.MaxValue;
    internal double maxDistance;

    /// <summary>
    /// The marker lies HeightToARP metres below the antenna reference point.
    /// </summary>
    private static Position GetMarkerPosition(WebReferenceStation station) {
      if(station.HeightToARP == 0 || station.Position.IsUnknownPosition) {
        return station.Position;
      }
      WGS84Position position = new WGS84Position();
      position.SetXYZ(station.Position.x, station.Position.y, station.Position.z);
      position.AddLGH(0, 0, -station.HeightToARP);
      return new Position(position.dX, position.dY, position.dZ);
    }
  }

  public class WebRawDataStationCollection : List<WebRawDataStation>
  {
  }
}
