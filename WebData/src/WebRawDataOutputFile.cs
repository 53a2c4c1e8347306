namespace WebData {
  //
  // An observation file produced by a download, with its navigation files beside it
  //
  public class WebRawDataOutputFile
  {
    public WebRawDataOutputFile(string fileName)
    {
      this.fileName = fileName;
    }

    private string fileName;
    public string FileName {
      get {return fileName;}
    }
  }
}
