namespace WebData {
  //
  // Represents the status of the search for a single remote file
  //
  public class WebRawDataQueryFileStatus
  {
    public enum StatusCode {
      Successful, Running, MissingFile, ServerError
    };

    public WebRawDataQueryFileStatus(string fileName)
    {
      this.fileName = fileName;
    }

    /// <summary>
    /// Use this constructor to report an outcome: the file is missing, or the server did not
    /// answer.
    /// </summary>
    public WebRawDataQueryFileStatus(string fileName, StatusCode error)
    {
      this.fileName = fileName;
      code = error;
    }

    private StatusCode code = StatusCode.Running;
    public StatusCode Code {
      get {return code;}
    }

    private string fileName;
    public string FileName {
      get {return fileName;}
    }

    /// <summary>
    /// This is set by the receiver of a progress report to ask that the search stop.
    /// </summary>
    private bool cancel;
    public bool Cancel {
      get {return cancel;}
      set {cancel = value;}
    }
  }
}
