namespace MMO
{
    /// <summary>
    /// Stores the raw data file's status regarding the operations (updating, computing).
    /// </summary>
    public class RawDataUpdateShapeFileStatus
    {
        /// <summary>
        /// Represents the different possible steps on shapes update for overloading.
        /// </summary>
        public enum OperationStep {
            /// <summary>
            /// Steps are reported in the order declared: the layer is updated, then vectors are
            /// created.
            /// </summary>
            UpdatingLayer,
            CreatingVectors
        };

        /// <summary>
        /// Represents the possible status during the update of the link's layer because of raw data.
        /// </summary>
        public enum StatusCode
        {
            Successful,
            Running,
            /// <summary>
            /// Backup and restore values let a consumer tell whether the layer could be put back
            /// after a failure during the update.
            /// </summary>
            CannotBackupLayer,
            CannotRestoreLayer,
            CannotCreateVectors,
            CannotCreateLayerPP
        }
        /// <summary>
        /// Immutable status record for a shapefile update driven by one raw data file.
        /// </summary>
        private OperationStep currentOperation;
        private StatusCode code = StatusCode.Running;
        private string shapeFileName = "";
        private string rawDataFileName = "";
        /// <summary>
        /// -1 stands for no progress value and is always used when an error code is given.
        /// </summary>
        private int progressPercentage = -1;

        /// <summary>
        /// UpdateShapeFileStatus constructor.
        /// </summary>
        /// <param name="operation">Current operation.</param>
        /// <param name="shapeFileName">Name of the  shapefile being updated.</param>
        /// <param name="rawDataFileName">Name of the raw data file source of the update.</param>
        /// <param name="progressPercentage">Current operation progress percentage.</param>
        public RawDataUpdateShapeFileStatus(OperationStep operation, string shapeFileName,
            string rawDataFileName, int progressPercentage)
        {
            this.currentOperation = operation;
            // Progress reports are always Running; the other constructor supplies a final or error
            // code.
            this.code = StatusCode.Running;
            this.shapeFileName = shapeFileName;
            this.rawDataFileName = rawDataFileName;
            this.progressPercentage = progressPercentage;
        }

        /// <summary>
        /// UpdateShapeFileStatus constructor.
        /// </summary>
        /// <param name="operation">Current operation.</param>
        /// <param name="shapeFileName">Name of the  shapefile being updated.</param>
        /// <param name="rawDataFileName">Name of the raw data file source of the update.</param>
        /// <param name="error">Error.</param>
        public RawDataUpdateShapeFileStatus(OperationStep operation, string shapeFileName
            , string rawDataFileName, StatusCode error)
        {
            this.currentOperation = operation;
            this.code = error;
            this.shapeFileName = shapeFileName;
            this.rawDataFileName = rawDataFileName;
            // Error statuses carry no progress; consumers should branch on Code before showing
            // ProgressPercentage.
            this.progressPercentage = -1;
        }

        /// <summary>
        /// RawDataUpdateShapeFileStatus's code accessor.
        /// </summary>
        public StatusCode Code
        {
            get { return this.code; }
        }

        /// <summary>
        /// Current operation step.
        /// </summary>
        public OperationStep CurrentOperation
        {
            get { return currentOperation; }
        }

        /// <summary>
        /// RawDataUpdateShapeFileStatus's shapefile name accessor.
        /// </summary>
        public string ShapeFileName
        {
            get { return this.shapeFileName; }
        }

        /// <summary>
        /// RawDataUpdateShapeFileStatus's raw data filename accessor.
        /// </summary>
        public string RawDataFileName
        {
            get { return this.rawDataFileName; }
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
