using System;
using System.Collections.Generic;

using TransfoProxy;

namespace WebData {
  //
  // Finds the reference stations that have data for the submitted rover observations and
  // downloads that data into RINEX files. Search and Download run on a worker thread; the events
  // are raised on it with fresh status objects, and a Cancel set on any of them stops the work.
  //
  public class WebRawDataManager
  {
    public const double maxDistanceToStation = 500e3;

    // A station's session is widened to cover another observation only when the gap between its
    // window and the observation is at most this long.
    private static readonly TimeSpan maxWastedTimeSpan = TimeSpan.FromHours(1);

    public enum SearchFilterEnum {
      CountFilter, DistanceFilter
    };

    public WebRawDataManager(WebReferenceStationNetwork network, MCoordSystem coordSystem, string targetFolder)
    {
      this.network = network;
      this.coordSystem = coordSystem;
      this.targetFolder = targetFolder;
    }

    private WebReferenceStationNetwork network;
    private MCoordSystem coordSystem;
    private string targetFolder;

    public event WebRawDataQueryFileEventHandler QueryingFile;
    public event WebRawDataQueryFileEventHandler QueryingFileError;
    public event WebRawDataFindStationEventHandler FindingStation;
    public event WebFileDownloadEventHandler DownloadingFile;
    public event WebFileDownloadEventHandler DownloadingFileError;
    public event WebRawDataRenderFileEventHandler RenderingFile;
    public event WebRawDataRenderFileEventHandler RenderingFileError;

    private SearchFilterEnum searchFilter = SearchFilterEnum.CountFilter;
    public SearchFilterEnum SearchFilter {
      get {return searchFilter;}
      set {searchFilter = value;}
    }

    /// <summary>
    /// With the count filter, the number of nearest stations with data wanted per observation.
    /// </summary>
    private int searchCount = 3;
    public int SearchCount {
      get {return searchCount;}
      set {searchCount = value;}
    }

    /// <summary>
    /// With the distance filter, the search radius in metres.
    /// </summary>
    private double searchDistance = 10e3;
    public double SearchDistance {
      get {return searchDistance;}
      set {searchDistance = value;}
    }

    private List<WebRawDataObservation> submittedObservations = new List<WebRawDataObservation>();
    public List<WebRawDataObservation> SubmittedObservations {
      get {return submittedObservations;}
    }

    public void AddSubmittedObservation(WebRawDataObservation observation) {
      submittedObservations.Add(observation);
    }

    public IEnumerable<WebRawDataObservation> SelectedObservations {
      get {
        foreach(WebRawDataObservation observation in submittedObservations) {
          if(observation.Selected) {
            yield return observation;
          }
        }
      }
    }

    private WebRawDataStationCollection matchingStations = new WebRawDataStationCollection();
    public WebRawDataStationCollection MatchingStations {
      get {return matchingStations;}
    }

    public IEnumerable<WebRawDataStation> SelectedStations {
      get {
        foreach(WebRawDataStation station in matchingStations) {
          if(station.Selected) {
            yield return station;
          }
        }
      }
    }

    private List<WebRawDataOutputFile> outputFiles = new List<WebRawDataOutputFile>();
    public List<WebRawDataOutputFile> OutputFiles {
      get {return outputFiles;}
    }

    /// <summary>
    /// For each selected observation, queries the nearby stations nearest first, until the
    /// filter's count or distance is reached, taking on each station's servers the first
    /// service (in the services' order) that has data. An observation that a found station's
    /// session can cover with a small extension widens that session (FindingStation Update);
    /// otherwise a new station is added (Add). A server that fails is not asked again in this
    /// search.
    /// </summary>
    public void Search() {
      matchingStations = new WebRawDataStationCollection();
      List<WebRawDataServer> failedServers = new List<WebRawDataServer>();
      Attach(true);
      try {
        foreach(WebRawDataObservation observation in new List<WebRawDataObservation>(SelectedObservations)) {
          observation.CandidateStations = network.GetStationsNearby(observation.Position, maxDistanceToStation);
          int found = 0;
          foreach(WebReferenceStationNearby nearby in observation.CandidateStations) {
            if(searchFilter == SearchFilterEnum.CountFilter ? found >= searchCount : nearby.Distance > searchDistance) {
              break;
            }
            WebRawDataQuery.StatusCode status = SearchStation(observation, nearby, failedServers);
            if(status == WebRawDataQuery.StatusCode.Cancelled) {
              return;
            }
            if(status == WebRawDataQuery.StatusCode.Success) {
              found++;
            }
          }
        }
      }
      finally {
        Attach(false);
      }
    }

    private WebRawDataQuery.StatusCode SearchStation(WebRawDataObservation observation, WebReferenceStationNearby nearby, List<WebRawDataServer> failedServers) {
      foreach(string serverName in nearby.ServerNameList) {
        WebRawDataServer server = network.Servers.GetByName(serverName);
        if(server == null || failedServers.Contains(server)) {
          continue;
        }
        List<WebRawDataService> services = new List<WebRawDataService>(server.Services);
        services.Sort();
        foreach(WebRawDataService service in services) {
          WebRawDataQuery query = server.QueryData(service, nearby.Name, observation.StartTime, observation.EndTime, 0);
          if(query.Status == WebRawDataQuery.StatusCode.Success) {
            // Widen the found session of this station that needs the smallest window, if any
            // is near enough; otherwise the station is added again with a session of its own.
            List<WebRawDataSessionSpanExtension> extensions = new List<WebRawDataSessionSpanExtension>();
            foreach(WebRawDataStation station in matchingStations) {
              if(station.Name == nearby.Name && station.Session.Server == server && station.Session.Service == service) {
                extensions.Add(new WebRawDataSessionSpanExtension(station.Session, observation.StartTime, observation.EndTime));
              }
            }
            extensions.Sort();
            if(extensions.Count > 0 && extensions[0].WastedTimeSpan <= maxWastedTimeSpan) {
              WebRawDataSession session = extensions[0].Session;
              if(extensions[0].WantedStartTime != session.Query.StartTime || extensions[0].WantedEndTime != session.Query.EndTime) {
                query = server.QueryData(service, nearby.Name, extensions[0].WantedStartTime, extensions[0].WantedEndTime, 0);
              }
              else {
                query = session.Query;
              }
              if(query.Status == WebRawDataQuery.StatusCode.Success) {
                session.Query = query;
                return Match(WebRawDataFindStationStatus.ActionEnum.Update, matchingStations.Find(delegate(WebRawDataStation s) {return s.Session == session;}), observation, nearby);
              }
            }
            else {
              WebRawDataStation station = new WebRawDataStation(nearby, server, service, query);
              matchingStations.Add(station);
              return Match(WebRawDataFindStationStatus.ActionEnum.Add, station, observation, nearby);
            }
          }
          if(query.Status == WebRawDataQuery.StatusCode.Cancelled) {
            return query.Status;
          }
          if(query.Status == WebRawDataQuery.StatusCode.ServerError) {
            failedServers.Add(server);
            break;
          }
        }
      }
      return WebRawDataQuery.StatusCode.NotFound;
    }

    private WebRawDataQuery.StatusCode Match(WebRawDataFindStationStatus.ActionEnum action, WebRawDataStation station, WebRawDataObservation observation, WebReferenceStationNearby nearby) {
      observation.AddMatchingStation(station);
      station.observationIndexes.Add(submittedObservations.IndexOf(observation));
      station.observationIndexes.Sort();
      station.minDistance = Math.Min(station.minDistance, nearby.Distance);
      station.maxDistance = Math.Max(station.maxDistance, nearby.Distance);
      WebRawDataFindStationStatus status = new WebRawDataFindStationStatus(action, matchingStations.Count, matchingStations.IndexOf(station), station, station.minDistance, station.maxDistance, station.observationIndexes);
      WebRawDataFindStationEventHandler handler = FindingStation;
      if(handler != null) {
        handler(status);
      }
      return status.Cancel ? WebRawDataQuery.StatusCode.Cancelled : WebRawDataQuery.StatusCode.Success;
    }

    /// <summary>
    /// Fetches the data of each selected station into the target folder and lists the
    /// observation files produced in OutputFiles. A cancel stops after the files already made.
    /// </summary>
    public void Download() {
      outputFiles = new List<WebRawDataOutputFile>();
      Attach(true);
      try {
        foreach(WebRawDataStation station in new List<WebRawDataStation>(SelectedStations)) {
          string fileName;
          WebRawDataQuery.StatusCode status = station.Session.GetData(targetFolder, out fileName);
          if(status == WebRawDataQuery.StatusCode.Cancelled) {
            break;
          }
          if(status == WebRawDataQuery.StatusCode.Success) {
            outputFiles.Add(new WebRawDataOutputFile(fileName));
          }
        }
      }
      finally {
        Attach(false);
      }
    }

    /// <summary>
    /// Passes the servers' events on while a search or download runs, and only then.
    /// </summary>
    private void Attach(bool attach) {
      foreach(WebRawDataServer server in network.Servers) {
        if(attach) {
          server.QueryingFile += OnQueryingFile;
          server.QueryingFileError += OnQueryingFileError;
          server.DownloadingFile += OnDownloadingFile;
          server.DownloadingFileError += OnDownloadingFileError;
          server.RenderingFile += OnRenderingFile;
          server.RenderingFileError += OnRenderingFileError;
        }
        else {
          server.QueryingFile -= OnQueryingFile;
          server.QueryingFileError -= OnQueryingFileError;
          server.DownloadingFile -= OnDownloadingFile;
          server.DownloadingFileError -= OnDownloadingFileError;
          server.RenderingFile -= OnRenderingFile;
          server.RenderingFileError -= OnRenderingFileError;
        }
      }
    }

    private void OnQueryingFile(WebRawDataQueryFileStatus status) {
      WebRawDataQueryFileEventHandler handler = QueryingFile;
      if(handler != null) handler(status);
    }

    private void OnQueryingFileError(WebRawDataQueryFileStatus status) {
      WebRawDataQueryFileEventHandler handler = QueryingFileError;
      if(handler != null) handler(status);
    }

    private void OnDownloadingFile(WebFileDownloadStatus status) {
      WebFileDownloadEventHandler handler = DownloadingFile;
      if(handler != null) handler(status);
    }

    private void OnDownloadingFileError(WebFileDownloadStatus status) {
      WebFileDownloadEventHandler handler = DownloadingFileError;
      if(handler != null) handler(status);
    }

    private void OnRenderingFile(WebRawDataRenderFileStatus status) {
      WebRawDataRenderFileEventHandler handler = RenderingFile;
      if(handler != null) handler(status);
    }

    private void OnRenderingFileError(WebRawDataRenderFileStatus status) {
      WebRawDataRenderFileEventHandler handler = RenderingFileError;
      if(handler != null) handler(status);
    }
  }
}
