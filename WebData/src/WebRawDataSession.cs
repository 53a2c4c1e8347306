using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using GNSS;

namespace WebData {
  //
  // The data of one station to be fetched from one server through one service, over the query's
  // time window
  //
  public class WebRawDataSession
  {
    public WebRawDataSession(string stationName, Position markerPosition, WebRawDataServer server, WebRawDataService service, WebRawDataQuery query)
    {
      this.stationName = stationName;
      this.markerPosition = markerPosition;
      this.server = server;
      this.service = service;
      this.query = query;
    }

    private string stationName;
    private Position markerPosition;

    private WebRawDataServer server;
    public WebRawDataServer Server {
      get {return server;}
    }

    private WebRawDataService service;
    public WebRawDataService Service {
      get {return service;}
    }

    /// <summary>
    /// Replaced when the session is widened to cover another observation.
    /// </summary>
    private WebRawDataQuery query;
    public WebRawDataQuery Query {
      get {return query;}
      set {query = value;}
    }

    /// <summary>
    /// Downloads the query's files, extracts them, restores Compact RINEX, then copies the single
    /// file or merges the slot files into ssssdddf.yyo in targetFolder, with the navigation files
    /// beside it as .yyn and .yyg. The header gets the network's marker position. Progress and
    /// failures go through the server's events; a file that fails is reported and left out.
    /// </summary>
    public WebRawDataQuery.StatusCode GetData(string targetFolder, out string obsFileName) {
      obsFileName = null;
      string tempFolder = Path.Combine(Path.GetTempPath(), "WebData" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(tempFolder);
      try {
        List<string> observations = new List<string>();
        List<string> navigations = new List<string>();
        List<string> glonassNavigations = new List<string>();
        if(!Fetch(query.ObservationFiles, tempFolder, observations) || !Fetch(query.NavigationFiles, tempFolder, navigations) || !Fetch(query.GlonassNavigationFiles, tempFolder, glonassNavigations)) {
          return WebRawDataQuery.StatusCode.Cancelled;
        }
        if(service.SingleArchive) {
          // One archive holds all the files of a slot; navigation files end in n or g.
          navigations.AddRange(observations.FindAll(delegate(string file) {return file.ToLower().EndsWith("n");}));
          glonassNavigations.AddRange(observations.FindAll(delegate(string file) {return file.ToLower().EndsWith("g");}));
          observations.RemoveAll(delegate(string file) {return navigations.Contains(file) || glonassNavigations.Contains(file);});
        }
        if(service.ObservationFile.DataFormat == WebRawDataFile.FormatType.CRINEX) {
          for(int i = observations.Count - 1; i >= 0; i--) {
            try {
              CompactRinex.Decode(observations[i], observations[i] + ".rnx");
              observations[i] += ".rnx";
            }
            catch(Exception) {
              server.OnDownloadingFileError(new WebFileDownloadStatus(WebFileDownloadStatus.OperationStep.Decompressing, Path.GetFileName(observations[i]), WebFileDownloadStatus.StatusCode.DecompressionFailed));
              observations.RemoveAt(i);
            }
          }
        }
        if(observations.Count == 0) {
          return WebRawDataQuery.StatusCode.DataError;
        }

        // Daily files are numbered 0, shorter ones by the letter of their first hour.
        DateTime time = query.StartTime;
        string baseName = Path.Combine(targetFolder, string.Format(CultureInfo.InvariantCulture, "{0}{1:000}{2}.{3:00}", (stationName.ToLower() + "____").Substring(0, 4), time.DayOfYear, service.ObservationFile.TimeSpan >= 1440 ? '0' : (char)('a' + time.Hour), time.Year % 100));
        WebRawDataQuery.StatusCode status = Render(observations, baseName + "o", WebRawDataRenderFileStatus.DataType.Observation);
        if(status != WebRawDataQuery.StatusCode.Success) {
          return status;
        }
        if(Render(navigations, baseName + "n", WebRawDataRenderFileStatus.DataType.Navigation) == WebRawDataQuery.StatusCode.Cancelled || Render(glonassNavigations, baseName + "g", WebRawDataRenderFileStatus.DataType.Navigation) == WebRawDataQuery.StatusCode.Cancelled) {
          return WebRawDataQuery.StatusCode.Cancelled;
        }
        obsFileName = baseName + "o";
        return WebRawDataQuery.StatusCode.Success;
      }
      finally {
        try {
          Directory.Delete(tempFolder, true);
        }
        catch(IOException) {
        }
      }
    }

    /// <summary>
    /// Downloads and extracts the files that are on the server. Returns false when cancelled.
    /// </summary>
    private bool Fetch(List<WebRawDataFile> files, string tempFolder, List<string> extracted) {
      foreach(WebRawDataFile file in files) {
        if(file.MissingFile) {
          continue;
        }
        string folder = Path.Combine(tempFolder, Directory.GetDirectories(tempFolder).Length.ToString());
        Directory.CreateDirectory(folder);
        string localFile = Path.Combine(folder, Path.GetFileName(file.FileName));
        WebRawDataQuery.StatusCode status = server.Download(file, localFile);
        if(status == WebRawDataQuery.StatusCode.Cancelled) {
          return false;
        }
        if(status != WebRawDataQuery.StatusCode.Success) {
          continue;
        }
        try {
          List<string> parts = WebFileDecompression.Decompress(localFile, file.FileCompression, folder, server.OnDownloadingFile);
          if(parts == null) {
            return false;
          }
          extracted.AddRange(parts);
        }
        catch(Exception) {
          server.OnDownloadingFileError(new WebFileDownloadStatus(WebFileDownloadStatus.OperationStep.Decompressing, file.FileName, WebFileDownloadStatus.StatusCode.DecompressionFailed));
        }
      }
      return true;
    }

    /// <summary>
    /// Copies one file or merges several into outputFile. Nothing to render is a success.
    /// </summary>
    private WebRawDataQuery.StatusCode Render(List<string> files, string outputFile, WebRawDataRenderFileStatus.DataType content) {
      if(files.Count == 0) {
        return WebRawDataQuery.StatusCode.Success;
      }
      WebRawDataRenderFileStatus.OperationStep step = files.Count == 1 ? WebRawDataRenderFileStatus.OperationStep.Copying : WebRawDataRenderFileStatus.OperationStep.Merging;
      WebRawDataRenderFileStatus status = new WebRawDataRenderFileStatus(step, content, outputFile);
      server.OnRenderingFile(status);
      if(status.Cancel) {
        return WebRawDataQuery.StatusCode.Cancelled;
      }
      try {
        if(files.Count == 1) {
          File.Copy(files[0], outputFile, true);
        }
        else if(content == WebRawDataRenderFileStatus.DataType.Observation) {
          WebRinexFile.MergeObservations(files, query.StartTime, query.EndTime, outputFile);
        }
        else {
          WebRinexFile.MergeNavigation(files, outputFile);
        }
        if(content == WebRawDataRenderFileStatus.DataType.Observation && !markerPosition.IsUnknownPosition) {
          WebRinexFile.SetApproxPosition(outputFile, markerPosition);
        }
        return WebRawDataQuery.StatusCode.Success;
      }
      catch(Exception) {
        server.OnRenderingFileError(new WebRawDataRenderFileStatus(step, content, outputFile, files.Count == 1 ? WebRawDataRenderFileStatus.StatusCode.CopyFailed : WebRawDataRenderFileStatus.StatusCode.MergeFailed));
        return WebRawDataQuery.StatusCode.DataError;
      }
    }
  }
}
