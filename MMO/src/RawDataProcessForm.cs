using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace MMO
{
    /// <summary>
    /// Progress dialog of raw data import and processing. The callers work on the UI thread, so
    /// each progress report repaints the dialog itself; errors are collected and shown together by
    /// ReportErrors.
    /// </summary>
    public class RawDataProcessForm : RunningForm, IRawDataManager
    {
        private List<string> errorMessages = new List<string>();

        /// <summary>
        /// Shows the step text (resource key: the step's name, with {0} the file) and the
        /// percentage, negative for a running bar.
        /// </summary>
        private void ShowProgress(string step, string fileName, int progressPercentage)
        {
            StatusText = string.Format(Properties.Resources.ResourceManager.GetString(step) ?? "{0}", Path.GetFileName(fileName));
            ProgressPercentage = progressPercentage;
            Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// Keeps the message of an error code (resource key: the code's name followed by
        /// "Error", with {0} the file).
        /// </summary>
        private void AddError(object code, string fileName)
        {
            string format = Properties.Resources.ResourceManager.GetString(code + "Error") ?? "{0}: " + code;
            errorMessages.Add(string.Format(format, Path.GetFileName(fileName)));
        }

        public void ReportErrors()
        {
            if (errorMessages.Count > 0)
            {
                MessageBoxEx.Show(string.Join("\n", errorMessages.ToArray()), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            errorMessages.Clear();
        }

        #region IRawDataManager Members

        public void OnImportFile(RawDataImportFileStatus status)
        {
            ShowProgress(status.CurrentOperation + "File", status.FileName, status.ProgressPercentage);
        }

        public void OnImportFileError(RawDataImportFileStatus status)
        {
            AddError(status.Code, status.FileName);
        }

        public void OnProcessFile(RawDataProcessFileStatus status)
        {
            ShowProgress("ProcessingFile", status.FileName, status.ProgressPercentage);
        }

        public void OnProcessFileError(RawDataProcessFileStatus status)
        {
            AddError(status.Code, status.FileName);
        }

        public void OnUpdateShapeFile(RawDataUpdateShapeFileStatus status)
        {
            ShowProgress(status.CurrentOperation.ToString(), status.ShapeFileName, status.ProgressPercentage);
        }

        public void OnUpdateShapeFileError(RawDataUpdateShapeFileStatus status)
        {
            AddError(status.Code, status.ShapeFileName);
        }

        #endregion
    }
}
