namespace MMO
{
	/// <summary>
    /// Stores the raw data file's status regarding the operations (loading, computing).
	/// </summary>
    public class RawDataProcessFileStatus
    {
		/// <summary>
		/// Represents the possible status during a raw data integration.
		/// </summary>
        public enum StatusCode { Successful, Running, Failed, NoVectors }
        /// <summary>
        /// Immutable record for one raw data file being processed against a reference file; fields
        /// are only set by the constructors.
        /// </summary>
        private StatusCode code = StatusCode.Running;
        private string fileName = "";
        private string baseFileName = "";
        /// <summary>
        /// -1 means no progress value; the error constructor always uses it.
        /// </summary>
        private int progressPercentage = -1;

        /// <summary>
        /// RawDataStatus constructor.
        /// </summary>
		/// <param name="fileName">Name (complete path) of raw data IDCX file to process.</param>
		/// <param name="baseFileName">Name of the IDCX reference file used for processing.</param>
		/// <param name="progressPercentage">Current operation progress percentage.</param>
        public RawDataProcessFileStatus(string fileName, string baseFileName, int progressPercentage)
		{
            // A progress report is always Running; Failed or NoVectors can only come from the
            // error constructor.
            this.code = StatusCode.Running;
            this.fileName = fileName;
            this.baseFileName = baseFileName;
			this.progressPercentage = progressPercentage;
        }
        
		/// <summary>
		/// RawDataStatus constructor.
		/// </summary>
		/// <param name="fileName">Name (complete path) of raw data IDCX file to process.</param>
		/// <param name="baseFileName">Name of the IDCX reference file used for processing.</param>
        /// <param name="error">Error.</param>
        public RawDataProcessFileStatus(string fileName, string baseFileName, StatusCode error)
        {
            this.code = error;
            this.fileName = fileName;
            this.baseFileName = baseFileName;
            // No progress accompanies an error, so read Code first.
            this.progressPercentage = -1;
        }

        /// <summary>
        /// RawDataStatus's code accessor.
        /// </summary>
        public StatusCode Code
        {
            get { return this.code; }
        }

        /// <summary>
        /// RawDataStatus's filename accessor.
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
        }

        /// <summary>
        /// RawDataStatus's base filename accessor.
        /// </summary>
        public string BaseFileName
        {
            get { return this.baseFileName; }
        }

        /// <summary>
        /// Operation's progress percentage.
        /// </summary>
        public int ProgressPercentage
        {
            get { return this.progressPercentage; }
        }

    }
}
