namespace MMO
{
    /// <summary>
    /// Stores the raw data file's status regarding the operations (copying, converting, loading).
    /// </summary>
    public class RawDataImportFileStatus
    {
        /// <summary>
        /// Immutable progress/error record for one raw data file during import; every value is
        /// fixed at construction.
        /// </summary>
        private RawDataFile.FileFormatType sourceFileFormat;

        /// <summary>
        /// Represents the different possible steps of an integration to a map.
        /// </summary>
        public enum OperationStep { Checking, Copying, Converting, Loading };

        /// <summary>
        /// Represents the possible status during a raw data integration.
        /// </summary>
        public enum StatusCode { Successful, Running, NotSupported, UnknownFormat,
                                 /// <summary>
                                 /// Only Running means the step is still in progress; Successful
                                 /// and the Missing/Cannot values are final states for the file.
                                 /// </summary>
                                 MissingCrwFile, MissingAFile, CannotCopyFile, CannotConvertFile, CannotOpenFile, CannotGetPosition}
        /// <summary>
        /// These defaults are always replaced by the constructors.
        /// </summary>
        private OperationStep currentOperation = OperationStep.Copying;
        private StatusCode code = StatusCode.Running;
        private string fileName = "";
        /// <summary>
        /// -1 means no progress value is available; the error constructor always sets it.
        /// </summary>
        private int progressPercentage = -1;


        /// <summary>
        /// RawDataStatus constructor.
        /// </summary>
        /// <param name="operation">Current operation.</param>
        /// <param name="sourceFormat">Raw data source file's format.</param>
        /// <param name="fileName">Raw data source file name.</param>
        public RawDataImportFileStatus(OperationStep operation, RawDataFile.FileFormatType sourceFormat
            , string fileName)
            : this(operation, sourceFormat, fileName, -1)
        {
        }

        /// <summary>
        /// RawDataStatus constructor.
        /// </summary>
        /// <param name="operation">Current operation.</param>
        /// <param name="sourceFormat">Raw data source file's format.</param>
        /// <param name="fileName">Raw data source file name.</param>
        /// <param name="progressPercentage">Current operation's progress percentage.</param>
        public RawDataImportFileStatus(OperationStep operation, RawDataFile.FileFormatType sourceFormat
            , string fileName, int progressPercentage)
        {
            // A status built with a progress value is always Running; an error is reported only
            // through the other constructor.
            this.currentOperation = operation;
            this.code = StatusCode.Running;
            this.sourceFileFormat = sourceFormat;
            this.fileName = fileName;
            this.progressPercentage = progressPercentage;
        }

        /// <summary>
        /// RawDataStatus constructor.
        /// </summary>
        /// <param name="operation">Current operation.</param>
        /// <param name="sourceFormat">Raw data source file's format.</param>
        /// <param name="fileName">Raw data source file name.</param>
        /// <param name="error">Error code.</param>
        public RawDataImportFileStatus(OperationStep operation, RawDataFile.FileFormatType sourceFormat
            , string fileName, StatusCode error)
        {
            this.currentOperation = operation;
            this.code = error;
            this.sourceFileFormat = sourceFormat;
            this.fileName = fileName;
            // Errors carry no progress, so consumers should check Code before reading
            // ProgressPercentage.
            this.progressPercentage = -1;
        }



        /// <summary>
        /// Current operation step.
        /// </summary>
        public OperationStep CurrentOperation
        {
            get { return currentOperation; }
        }

        /// <summary>
        /// RawDataStatus's code read accessor.
        /// </summary>
        public StatusCode Code
        {
            get { return code; }
        }

        /// <summary>
        /// RawDataStatus's sourceFormat read accessor.
        /// </summary>
        public RawDataFile.FileFormatType SourceFileFormat
        {
            get { return sourceFileFormat; }
        }

        /// <summary>
        /// RawDataStatus's fileName read accessor.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// Operation's progress percentage.
        /// </summary>
        public int ProgressPercentage
        {
            get { return progressPercentage; }
        }
    }
}
