namespace MMO
{
    /// <summary>
    /// Receives the progress and the errors of raw data import, processing and shape file
    /// updates.
    /// </summary>
    public interface IRawDataManager
    {
        void OnImportFile(RawDataImportFileStatus status);
        void OnImportFileError(RawDataImportFileStatus status);
        void OnProcessFile(RawDataProcessFileStatus status);
        void OnProcessFileError(RawDataProcessFileStatus status);
        void OnUpdateShapeFile(RawDataUpdateShapeFileStatus status);
        void OnUpdateShapeFileError(RawDataUpdateShapeFileStatus status);
    }
}
