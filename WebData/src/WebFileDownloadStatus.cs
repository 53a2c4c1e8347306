/*
 * Holds a read-only snapshot of one file's download or decompression progress, built either from
 * byte counts or from a failure code. The byte-count constructors all feed the four-argument one,
 * which derives a percentage. The error constructor leaves size and progress at their -1 defaults.
 * Cancel is the only member that can change after construction.
 */
namespace WebData {
  //
  // Represents the status of a single file download
  //
  public class WebFileDownloadStatus
  {
    /// <summary>
    /// The second pair are aliases with the same underlying values, so Download == Downloading and
    /// Decompress == Decompressing.
    /// </summary>
    public enum OperationStep {
      Downloading, Decompressing,
      Download = Downloading, Decompress = Decompressing
    };

    /// <summary>
    /// DecompressionError and DecompressError both equal DecompressionFailed, so a switch cannot
    /// give the aliases separate cases.
    /// </summary>
    public enum StatusCode {
      Successful, Running, DownloadFailed, DecompressionFailed,
      DownloadError = DownloadFailed, DecompressionError = DecompressionFailed, DecompressError = DecompressionFailed
    };

    /// <summary>
    /// Byte-count constructors default to the Downloading step and leave Code at Running.
    /// </summary>
    public WebFileDownloadStatus(string fileName, long fileSize) : this(OperationStep.Downloading, fileName, fileSize, 0) {}

    public WebFileDownloadStatus(string fileName, long fileSize, long bytesReceived) : this(OperationStep.Downloading, fileName, fileSize, bytesReceived) {}

    public WebFileDownloadStatus(OperationStep operation, string fileName, long fileSize)  : this(operation, fileName, fileSize, 0) {}

    public WebFileDownloadStatus(OperationStep operation, string fileName, long fileSize, long bytesReceived)
    {
      currentOperation = operation;
      this.fileName = fileName;
      this.fileSize = fileSize;
      this.bytesReceived = bytesReceived;
      // The multiply is done in long before narrowing, e.g. 512 of 2048 bytes gives 100*512/2048 =
      // 25. A size of 0 or less, or a negative count, yields -1, and a count above the size gives
      // more than 100.
      progressPercentage = fileSize > 0 && bytesReceived >= 0 ? (int) (100L * bytesReceived / fileSize) : -1;
    }

    /// <summary>
    /// Failure snapshots keep FileSize at -1, BytesReceived at 0 and ProgressPercentage at -1. Any
    /// StatusCode is accepted here, including Running.
    /// </summary>
    public WebFileDownloadStatus(OperationStep operation, string fileName, StatusCode error)
    {
      currentOperation = operation;
      code = error;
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

    private string fileName;
    public string FileName {
      get {return fileName;}
    }

    private long fileSize = -1;
    public long FileSize {
      get {return fileSize;}
    }

    private long bytesReceived;
    public long BytesReceived {
      get {return bytesReceived;}
    }

    private int progressPercentage = -1;
    public int ProgressPercentage {
      get {return progressPercentage;}
    }

    private bool cancel;
    public bool Cancel {
      get {return cancel;}
      set {cancel = value;}
    }
  }
}
