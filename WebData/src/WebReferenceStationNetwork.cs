using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using GNSS;

namespace WebData {
  //
  // The reference stations and the servers that hold their data. A network file is an XML file
  // holding one serialised WebReferenceStationNetwork; Load reads every such file of a folder.
  //
  public class WebReferenceStationNetwork
  {
    public WebReferenceStationNetwork()
    {}

    private WebRawDataServerCollection servers = new WebRawDataServerCollection();
    public WebRawDataServerCollection Servers {
      get {return servers;}
    }

    private List<WebReferenceStation> stations = new List<WebReferenceStation>();
    public List<WebReferenceStation> Stations {
      get {return stations;}
    }

    /// <summary>
    /// Adds the servers and stations of every network file (*.xml whose root element is
    /// WebReferenceStationNetwork) found in the folder. Other and unreadable files are passed
    /// over, and a missing folder leaves the network as it is.
    /// </summary>
    public void Load(string folder) {
      if(!Directory.Exists(folder)) {
        return;
      }
      XmlSerializer serializer = new XmlSerializer(typeof(WebReferenceStationNetwork));
      foreach(string fileName in Directory.GetFiles(folder, "*.xml")) {
        try {
          using(XmlReader reader = XmlReader.Create(fileName)) {
            if(serializer.CanDeserialize(reader)) {
              WebReferenceStationNetwork network = (WebReferenceStationNetwork)serializer.Deserialize(reader);
              servers.AddRange(network.Servers);
              stations.AddRange(network.Stations);
            }
          }
        }
        catch(Exception e) when (e is XmlException || e is InvalidOperationException || e is IOException || e is UnauthorizedAccessException) {
          System.Diagnostics.Trace.TraceError(fileName + ": " + e.Message);
        }
      }
    }

    /// <summary>
    /// Returns the stations within maxDistance metres of the ECEF position, nearest first.
    /// </summary>
    public WebReferenceStationNearbyCollection GetStationsNearby(Position position, double maxDistance) {
      WebReferenceStationNearbyCollection result = new WebReferenceStationNearbyCollection();
      foreach(WebReferenceStation station in stations) {
        double distance = position.GetDistance(station.Position);
        if(distance <= maxDistance) {
          result.Add(new WebReferenceStationNearby(station, distance));
        }
      }
      result.Sort(delegate(WebReferenceStationNearby a, WebReferenceStationNearby b) {return a.Distance.CompareTo(b.Distance);});
      return result;
    }
  }
}
