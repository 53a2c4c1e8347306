/*
 * Holds a snapshot of one merge or copy step for an observation or navigation file, optionally
 * with a failure code. Everything except Cancel is fixed at construction.
 */
namespace WebData {
  //
  // Description of the status of a single file copy operation
  //
  public class WebRawDataRenderFileStatus
  {
    /// <summary>
    /// Render and Merge are aliases of Merging, and Copy is an alias of Copying.
    /// </summary>
    public enum OperationStep {
      Merging, Copying,
      Render = Merging, Merge = Merging, Copy = Copying
    };

    /// <summary>
    /// Error equals MergeFailed, so a CopyFailed status does not compare equal to Error.
    /// </summary>
    public enum StatusCode {
      Successful, Running, MergeFailed, CopyFailed,
      Error = MergeFailed, MergeError = MergeFailed, CopyError = CopyFailed
    };

    public enum DataType {
      Observation, Navigation,
      Observations = Observation, ObservationData = Observation
    }

    /// <summary>
    /// Without an explicit code, the status stays Running.
    /// </summary>
    public WebRawDataRenderFileStatus(OperationStep operation, DataType content, string fileName)
    {
      currentOperation = operation;
      fileContent = content;
      this.fileName = fileName;
    }

    public WebRawDataRenderFileStatus(OperationStep operation, DataType content, string fileName, StatusCode error)
    {
      currentOperation = operation;
      code = error;
      fileContent = content;
      this.fileName = fileName;
    }


    private OperationStep currentOperation;
    public OperationStep CurrentOperation {
      get {return currentOperation;}
    }

    private StatusCode code = StatusCode.Running;
    public StatusCode Code {
      get {return code;}
    }

    private DataType fileContent;
    public DataType FileContent {
      get {return fileContent;}
    }

    private string fileName = "";
    public string FileName {
      get {return fileName;}
    }

    private bool cancel;
    public bool Cancel {
      get {return cancel;}
      set {cancel = value;}
    }
  }
}
