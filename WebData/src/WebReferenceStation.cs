using System.Collections.Generic;

using GNSS;

namespace WebData {
  //
  // A reference station of the network: its antenna position and the servers that hold its data
  //
  public class WebReferenceStation
  {
    public WebReferenceStation()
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

    /// <summary>
    /// ECEF position of the antenna reference point in metres.
    /// </summary>
    private Position position = Position.UnknownPosition;
    public Position Position {
      get {return position;}
      set {position = value;}
    }

    /// <summary>
    /// Height of the antenna reference point above the marker, in metres.
    /// </summary>
    private double heightToARP;
    public double HeightToARP {
      get {return heightToARP;}
      set {heightToARP = value;}
    }

    private List<string> serverNameList = new List<string>();
    public List<string> ServerNameList {
      get {return serverNameList;}
    }
  }
}
