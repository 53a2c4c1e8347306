using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace WebData {
  //
  // A data center holding the files of its stations under one address (http:// or ftp://). The
  // events report the progress of the queries, downloads and renderings made through it.
  //
  public class WebRawDataServer
  {
    // Milliseconds to wait for a server that does not answer.
    private const int requestTimeout = 20000;

    public WebRawDataServer()
    {}

    public event WebRawDataQueryFileEventHandler QueryingFile;
    public event WebRawDataQueryFileEventHandler QueryingFileError;
    public event WebFileDownloadEventHandler DownloadingFile;
    public event WebFileDownloadEventHandler DownloadingFileError;
    public event WebRawDataRenderFileEventHandler RenderingFile;
    public event WebRawDataRenderFileEventHandler RenderingFileError;

    private string name = "";
    public string Name {
      get {return name;}
      set {name = value;}
    }

    /// <summary>
    /// The base address the services' remote paths are relative to, e.g. ftp://host/pub/.
    /// </summary>
    private string address = "";
    public string Address {
      get {return address;}
      set {address = value;}
    }

    private List<WebRawDataService> services = new List<WebRawDataService>();
    public List<WebRawDataService> Services {
      get {return services;}
    }

    /// <summary>
    /// Looks for the files of the service that cover startTime to endTime, widened by extraEpochs
    /// samples at both ends, one file per slot of the file's TimeSpan. The status is Success when
    /// at least one observation file is there; the files that are not are flagged MissingFile
    /// and reported through QueryingFileError. A server that does not answer ends the query with
    /// ServerError.
    /// </summary>
    public WebRawDataQuery QueryData(WebRawDataService service, string stationName, DateTime startTime, DateTime endTime, int extraEpochs) {
      TimeSpan extra = TimeSpan.FromMilliseconds((double)extraEpochs * service.Sampling);
      WebRawDataQuery query = new WebRawDataQuery(startTime - extra, endTime + extra);
      Dictionary<string, Dictionary<string, long>> listings = new Dictionary<string, Dictionary<string, long>>();

      query.Status = QueryFiles(service.ObservationFile, stationName, query, query.ObservationFiles, listings);
      if(query.Status == WebRawDataQuery.StatusCode.Success && !service.SingleArchive) {
        WebRawDataQuery.StatusCode status = QueryFiles(service.NavigationFile, stationName, query, query.NavigationFiles, listings);
        if(status != WebRawDataQuery.StatusCode.ServerError && status != WebRawDataQuery.StatusCode.Cancelled && service.GlonassNavigationFile != null) {
          status = QueryFiles(service.GlonassNavigationFile, stationName, query, query.GlonassNavigationFiles, listings);
        }
        if(status == WebRawDataQuery.StatusCode.ServerError || status == WebRawDataQuery.StatusCode.Cancelled) {
          query.Status = status;
        }
      }
      return query;
    }

    private WebRawDataQuery.StatusCode QueryFiles(WebRawDataFile pattern, string stationName, WebRawDataQuery query, List<WebRawDataFile> files, Dictionary<string, Dictionary<string, long>> listings) {
      WebRawDataQuery.StatusCode result = WebRawDataQuery.StatusCode.NotFound;
      // Slots start at multiples of the span counted from midnight, so 60 gives the hourly files
      // and 1440 the daily ones.
      long span = TimeSpan.TicksPerMinute * (pattern.TimeSpan > 0 ? pattern.TimeSpan : 1440);
      for(DateTime slot = new DateTime(query.StartTime.Ticks - query.StartTime.Ticks % span); slot <= query.EndTime; slot = slot.AddTicks(span)) {
        WebRawDataFile file = new WebRawDataFile();
        file.DataFormat = pattern.DataFormat;
        file.TimeSpan = pattern.TimeSpan;
        file.FileCompression = pattern.FileCompression;
        file.RemotePath = WebRawDataFile.Substitute(pattern.RemotePath, stationName, slot);
        file.FileName = WebRawDataFile.Substitute(pattern.FileName, stationName, slot);

        WebRawDataQueryFileStatus status = new WebRawDataQueryFileStatus(file.FileName);
        OnQueryingFile(status);
        if(status.Cancel) {
          return WebRawDataQuery.StatusCode.Cancelled;
        }
        try {
          file.MissingFile = !Probe(file, listings);
        }
        catch(WebException) {
          status = new WebRawDataQueryFileStatus(file.FileName, WebRawDataQueryFileStatus.StatusCode.ServerError);
          OnQueryingFileError(status);
          return status.Cancel ? WebRawDataQuery.StatusCode.Cancelled : WebRawDataQuery.StatusCode.ServerError;
        }
        if(file.MissingFile) {
          status = new WebRawDataQueryFileStatus(file.FileName, WebRawDataQueryFileStatus.StatusCode.MissingFile);
          OnQueryingFileError(status);
          if(status.Cancel) {
            return WebRawDataQuery.StatusCode.Cancelled;
          }
        }
        else {
          result = WebRawDataQuery.StatusCode.Success;
        }
        files.Add(file);
      }
      return result;
    }

    /// <summary>
    /// Tells whether the file is on the server and sets its size (-1 when the server does not
    /// give it). Over FTP one directory listing per folder answers for all its files.
    /// </summary>
    private bool Probe(WebRawDataFile file, Dictionary<string, Dictionary<string, long>> listings) {
      Uri folder = new Uri(new Uri(address), file.RemotePath);
      if(folder.Scheme == Uri.UriSchemeFtp) {
        Dictionary<string, long> listing;
        if(!listings.TryGetValue(folder.AbsoluteUri, out listing)) {
          listing = new Dictionary<string, long>();
          try {
            using(WebResponse response = CreateRequest(folder, WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
            using(StreamReader reader = new StreamReader(response.GetResponseStream())) {
              string line;
              while((line = reader.ReadLine()) != null) {
                // Unix listings give the size fifth and the name last, DOS listings the size
                // third.
                string[] part = line.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                long size;
                if(part.Length >= 9 && long.TryParse(part[4], out size)) {
                  listing[string.Join(" ", part, 8, part.Length - 8)] = size;
                }
                else if(part.Length == 4 && long.TryParse(part[2], out size)) {
                  listing[part[3]] = size;
                }
              }
            }
          }
          catch(WebException e) when (IsMissing(e)) {
          }
          listings[folder.AbsoluteUri] = listing;
        }
        long fileSize;
        if(listing.TryGetValue(file.FileName, out fileSize)) {
          file.FileSize = fileSize;
          return true;
        }
        return false;
      }

      try {
        using(WebResponse response = CreateRequest(new Uri(folder, file.FileName), "HEAD").GetResponse()) {
          file.FileSize = response.ContentLength;
          return true;
        }
      }
      catch(WebException e) when (IsMissing(e)) {
        return false;
      }
    }

    private static bool IsMissing(WebException e) {
      bool missing = false;
      if(e.Response is HttpWebResponse) {
        HttpStatusCode code = ((HttpWebResponse)e.Response).StatusCode;
        missing = code == HttpStatusCode.NotFound || code == HttpStatusCode.Gone;
      }
      else if(e.Response is FtpWebResponse) {
        missing = ((FtpWebResponse)e.Response).StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable;
      }
      if(e.Response != null) {
        e.Response.Close();
      }
      return missing;
    }

    private static WebRequest CreateRequest(Uri uri, string method) {
      WebRequest request = WebRequest.Create(uri);
      request.Method = method;
      request.Timeout = requestTimeout;
      if(request is HttpWebRequest) {
        ((HttpWebRequest)request).ReadWriteTimeout = requestTimeout;
      }
      else if(request is FtpWebRequest) {
        ((FtpWebRequest)request).ReadWriteTimeout = requestTimeout;
        ((FtpWebRequest)request).UseBinary = true;
      }
      return request;
    }

    /// <summary>
    /// Downloads a file found by QueryData to localFile, reporting progress through
    /// DownloadingFile and failures through DownloadingFileError.
    /// </summary>
    internal WebRawDataQuery.StatusCode Download(WebRawDataFile file, string localFile) {
      Uri uri = new Uri(new Uri(new Uri(address), file.RemotePath), file.FileName);
      try {
        using(WebResponse response = CreateRequest(uri, uri.Scheme == Uri.UriSchemeFtp ? WebRequestMethods.Ftp.DownloadFile : "GET").GetResponse())
        using(Stream input = response.GetResponseStream())
        using(FileStream output = File.Create(localFile)) {
          WebProgressReport report = new WebProgressReport(OnDownloadingFile, WebFileDownloadStatus.OperationStep.Downloading, file.FileName, response.ContentLength > 0 ? response.ContentLength : file.FileSize);
          byte[] buffer = new byte[16384];
          long received = 0;
          int count;
          do {
            if(report.Raise(received)) {
              return WebRawDataQuery.StatusCode.Cancelled;
            }
            count = input.Read(buffer, 0, buffer.Length);
            output.Write(buffer, 0, count);
            received += count;
          } while(count > 0);
        }
        return WebRawDataQuery.StatusCode.Success;
      }
      catch(Exception e) when (e is WebException || e is IOException) {
        if(e is WebException && ((WebException)e).Response != null) {
          ((WebException)e).Response.Close();
        }
        OnDownloadingFileError(new WebFileDownloadStatus(WebFileDownloadStatus.OperationStep.Downloading, file.FileName, WebFileDownloadStatus.StatusCode.DownloadFailed));
        return WebRawDataQuery.StatusCode.ServerError;
      }
    }

    internal void OnQueryingFile(WebRawDataQueryFileStatus status) {
      WebRawDataQueryFileEventHandler handler = QueryingFile;
      if(handler != null) handler(status);
    }

    internal void OnQueryingFileError(WebRawDataQueryFileStatus status) {
      WebRawDataQueryFileEventHandler handler = QueryingFileError;
      if(handler != null) handler(status);
    }

    internal void OnDownloadingFile(WebFileDownloadStatus status) {
      WebFileDownloadEventHandler handler = DownloadingFile;
      if(handler != null) handler(status);
    }

    internal void OnDownloadingFileError(WebFileDownloadStatus status) {
      WebFileDownloadEventHandler handler = DownloadingFileError;
      if(handler != null) handler(status);
    }

    internal void OnRenderingFile(WebRawDataRenderFileStatus status) {
      WebRawDataRenderFileEventHandler handler = RenderingFile;
      if(handler != null) handler(status);
    }

    internal void OnRenderingFileError(WebRawDataRenderFileStatus status) {
      WebRawDataRenderFileEventHandler handler = RenderingFileError;
      if(handler != null) handler(status);
    }
  }

  public class WebRawDataServerCollection : List<WebRawDataServer>
  {
    /// <summary>
    /// Returns the server of that name, or null.
    /// </summary>
    public WebRawDataServer GetByName(string name) {
      return Find(delegate(WebRawDataServer server) {return server.Name == name;});
    }
  }
}
