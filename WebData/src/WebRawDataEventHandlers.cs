namespace WebData {
  //
  // Progress and error reports raised by the servers and the manager. The receiver may set Cancel
  // on the status it is given; the sender reads it back after the call.
  //
  public delegate void WebRawDataQueryFileEventHandler(WebRawDataQueryFileStatus status);

  public delegate void WebRawDataFindStationEventHandler(WebRawDataFindStationStatus status);

  public delegate void WebFileDownloadEventHandler(WebFileDownloadStatus status);

  public delegate void WebRawDataRenderFileEventHandler(WebRawDataRenderFileStatus status);
}
