/*
 * Lets the user tick submitted observations, search for nearby reference stations through a
 * WebRawDataManager, tick stations from the results and download their data. Searching and
 * downloading each run on their own BackgroundWorker, which calls into the manager. The manager's
 * progress events are relayed to the UI thread with ReportProgress, and status.Cancel carries a
 * Stop request back to the manager. A private state value, written only by SetStatus, decides what
 * the shared search button does and which controls are usable. Failures from the error events and
 * from the workers are gathered in one list and shown together, and a download that yields output
 * files closes the dialog with OK.
 */
namespace MMO
{
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using WebData;
    using MMO.Properties;

    public class WebRawDataForm : Office2007Form
    {
        /// <summary>
        /// Owns the designer components created with it, such as the image list, and is disposed in
        /// Dispose.
        /// </summary>
        private IContainer components = null;
        private LabelX selectFilesLabel;
        private ListViewEx selectFilesListView;
        private ButtonX searchButton;
        private CheckBoxX searchUpToCountCheckBox;
        private CheckBoxX searchUpToDistanceCheckBox;
        private TableLayoutPanel searchFilterTableLayoutPanel;
        private NumericUpDown searchUpToCountNumericUpDown;
        private NumericUpDown searchUpToDistanceNumericUpDown;
        private LabelX searchUpToCountLabel;
        private LabelX searchUpToDistanceLabel;
        private ListViewEx stationsListView;
        private ColumnHeader stationHeader;
        private ColumnHeader descriptionHeader;
        private ColumnHeader serverHeader;
        private ColumnHeader distanceHeader;
        private ColumnHeader matchingHeader;
        private ButtonX downloadButton;
        private LabelX stationsLabel;
        private LabelX stationsFoundLabel;
        private ProgressBarX progressBar;
        private LabelX statusLabel;
        private BackgroundWorker searchBackgroundWorker;
        private ImageList rawDataImageList;
        private BackgroundWorker downloadBackgroundWorker;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel stationsTableLayoutPanel;
        private ColumnHeader rankColumnHeader;
        private ColumnHeader fileColumnHeader;
        private ColumnHeader siteColumnHeader;
        private ColumnHeader timeColumnHeader;
        private ColumnHeader durationColumnHeader;
        /// <summary>
        /// Supplied by the caller. The form writes its search settings and the Selected flags of
        /// its observations and stations, and reads its results.
        /// </summary>
        private WebRawDataManager manager;
        /// <summary>
        /// Current dialog state. searchButton_Click branches on it, and SetStatus is its only
        /// writer.
        /// </summary>
        private WebRawDataForm.StatusEnum status;

        /// <summary>
        /// Meters per short display unit. FormatStationDistance divides meter distances by it, and
        /// it is used only when a distance rounds to 0 in long units.
        /// </summary>
        private double shortDistanceToMeters = 1;
        private string shortDistanceUnitSymbol = "m";
        /// <summary>
        /// Meters per long display unit. It also scales the distance filter box: SetFilter derives
        /// the box maximum from it, and both distance writers multiply the box value by it.
        /// </summary>
        private double longDistanceToMeters = 1000;
        private string longDistanceUnitSymbol = "km";
        /// <summary>
        /// Filled by the error callbacks and by worker failures. It is exposed through
        /// ErrorMessages and emptied only by ReportErrors.
        /// </summary>
        private List<string> errorMessages = new List<string>();
        private PanelEx panelEx1;

        public WebRawDataForm(WebRawDataManager manager)
        {
            this.InitializeComponent();
            this.manager = manager;
            // The progress callbacks check their worker's IsBusy and do nothing when that worker
            // is not running. The error callbacks always record their message.
            manager.QueryingFile += new WebRawDataQueryFileEventHandler(this.manager_QueryingFile);
            manager.QueryingFileError += new WebRawDataQueryFileEventHandler(this.manager_QueryingFileError);
            manager.FindingStation += new WebRawDataFindStationEventHandler(this.manager_FindingStation);
            manager.DownloadingFile += new WebFileDownloadEventHandler(this.manager_DownloadingFile);
            manager.DownloadingFileError += new WebFileDownloadEventHandler(this.manager_DownloadingFileError);
            manager.RenderingFile += new WebRawDataRenderFileEventHandler(this.manager_RenderingFile);
            manager.RenderingFileError += new WebRawDataRenderFileEventHandler(this.manager_RenderingFileError);
        }

        public double ShortDistanceToMeters { get { return shortDistanceToMeters; } set { shortDistanceToMeters = value; } }
        public string ShortDistanceUnitSymbol { get { return shortDistanceUnitSymbol; } set { shortDistanceUnitSymbol = value; } }
        public double LongDistanceToMeters { get { return longDistanceToMeters; } set { longDistanceToMeters = value; } }
        /// <summary>
        /// The setter also writes the text beside the distance box, so that label follows the unit
        /// used for the filter. The short symbol appears only in formatted distances.
        /// </summary>
        public string LongDistanceUnitSymbol { get { return longDistanceUnitSymbol; } set { searchUpToDistanceLabel.Text = longDistanceUnitSymbol = value; } }
        public List<string> ErrorMessages { get { return errorMessages; } }

        /// <summary>
        /// Joins the collected errors with newlines into one message box, and shows nothing when
        /// the list is empty. The list is always cleared afterwards, so errors are never reported
        /// twice.
        /// </summary>
        public void ReportErrors()
        {
            string message = "";

            foreach (string errorMessage in errorMessages)
            {
                // The separator is added only once message holds text, so no newline leads the
                // message and an empty first entry leaves no gap.
                if (!string.IsNullOrEmpty(message))
                {
                    message += "\n";
                }

                message += errorMessage;
            }

            // An empty list, or one holding only empty strings, shows no box.
            if (!string.IsNullOrEmpty(message))
            {
                MessageBoxEx.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            errorMessages.Clear();
        }

        #region Manager events
        /// <summary>
        /// Manager callbacks run on the search worker thread. This one passes the status to the UI
        /// thread through ReportProgress and then hands the cancel request back, so the manager can
        /// stop between files.
        /// </summary>
        private void manager_QueryingFile(WebRawDataQueryFileStatus status)
        {
            if (searchBackgroundWorker.IsBusy)
            {
                // The percentage is always 0 here. The search progress handler ignores it and runs
                // the bar as a marquee.
                searchBackgroundWorker.ReportProgress(0, status);
                // Cancel is read after reporting so that a Stop click made while the search runs
                // reaches the manager at its next callback.
                status.Cancel = searchBackgroundWorker.CancellationPending;
            }
        }

        private void manager_QueryingFileError(WebRawDataQueryFileStatus status)
        {
        }

        /// <summary>
        /// Station Add and Update statuses go to the UI thread, where the search progress handler
        /// creates or edits the list item. Cancel is read back in the same way as for file queries.
        /// </summary>
        private void manager_FindingStation(WebRawDataFindStationStatus status)
        {
            if (searchBackgroundWorker.IsBusy)
            {
                searchBackgroundWorker.ReportProgress(0, status);
                status.Cancel = searchBackgroundWorker.CancellationPending;
            }
        }

        private void manager_DownloadingFile(WebFileDownloadStatus status)
        {
            if (downloadBackgroundWorker.IsBusy)
            {
                // The download percentage goes through the ProgressPercentage argument. A negative
                // value switches the bar to marquee mode in the ProgressChanged handler.
                downloadBackgroundWorker.ReportProgress(status.ProgressPercentage, status);
                status.Cancel = downloadBackgroundWorker.CancellationPending;
            }
        }

        /// <summary>
        /// The error callbacks only collect messages. They are shown together by ReportErrors when
        /// the download completes, and status codes not matched here are ignored.
        /// </summary>
        private void manager_DownloadingFileError(WebFileDownloadStatus status)
        {
            switch (status.Code)
            {
                case WebFileDownloadStatus.StatusCode.DownloadError:
                    errorMessages.Add(string.Format(Resources.FailedToDownloadFile, status.FileName));
                    break;

                case WebFileDownloadStatus.StatusCode.DecompressionError:
                    errorMessages.Add(string.Format(Resources.FailedToDecompressFile, status.FileName));
                    break;
            }
        }

        private void manager_RenderingFile(WebRawDataRenderFileStatus status)
        {
            if (downloadBackgroundWorker.IsBusy)
            {
                // Passes 0 because the render branch of the download progress handler always shows
                // a marquee and reads no percentage.
                downloadBackgroundWorker.ReportProgress(0, status);
                status.Cancel = downloadBackgroundWorker.CancellationPending;
            }
        }

        private void manager_RenderingFileError(WebRawDataRenderFileStatus status)
        {
            switch (status.Code)
            {
                case WebRawDataRenderFileStatus.StatusCode.Error:
                    errorMessages.Add(string.Format(Resources.FailedToMergeDataToFile, status.FileName));
                    break;

                case WebRawDataRenderFileStatus.StatusCode.CopyError:
                    errorMessages.Add(string.Format(Resources.FailedToCopyDataToFile, status.FileName));
                    break;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Moves the dialog between its states and updates only the controls that each state
        /// changes. Settings from earlier states carry over. For example, the search button stays
        /// disabled after Stopping until EndSearch enables it again.
        /// </summary>
        private void SetStatus(WebRawDataForm.StatusEnum status)
        {
            // The field is written before any control changes, so a click handled later sees the
            // new state.
            this.status = status;

            switch (status)
            {
                case WebRawDataForm.StatusEnum.Default:
                    // Files can be ticked again. Searching turns the boxes off so the selection
                    // stays fixed while the manager searches.
                    this.selectFilesListView.CheckBoxes = true;

                    this.searchFilterTableLayoutPanel.Enabled = true;
                    this.searchButton.Text = Resources.Search;
                    // Hiding the panel hides old results, but they stay in stationsListView until
                    // the next Searching state clears them.
                    this.stationsTableLayoutPanel.Visible = false;
                    // The download button is turned off here and in Downloading. Only
                    // stationsListView_ItemChecked turns it on.
                    this.downloadButton.Enabled = false;
                    this.progressBar.Visible = false;
                    break;

                case WebRawDataForm.StatusEnum.Searching:
                    this.selectFilesListView.CheckBoxes = false;

                    this.searchFilterTableLayoutPanel.Enabled = false;
                    this.searchButton.Text = Resources.Stop;
                    this.stationsFoundLabel.Text = Resources.NoStations;
                    this.stationsLabel.Text = Resources.PleaseWaitOrClickStop;
                    this.stationsListView.CheckBoxes = false;
                    // Clearing the items before the search starts keeps list positions equal to
                    // the Index values in the new search's Update statuses.
                    this.stationsListView.Items.Clear();
                    this.stationsTableLayoutPanel.Visible = true;
                    this.progressBar.Visible = true;
                    break;

                case WebRawDataForm.StatusEnum.Stopping:
                    this.searchButton.Enabled = false;
                    this.statusLabel.Text = Resources.Stop;
                    this.stationsLabel.Text = Resources.PleaseWait;
                    break;

                case WebRawDataForm.StatusEnum.EndSearch:
                    // From here the button reads Cancel. It keeps that text while Downloading, so
                    // a click then is handled by the Downloading branch of searchButton_Click.
                    this.searchButton.Text = Resources.Cancel;
                    this.searchButton.Enabled = true;
                    // MatchingStations decides the wording only. The station checkboxes are
                    // enabled either way.
                    if (manager.MatchingStations.Count > 0)
                    {
                        this.statusLabel.Text = Resources.ReadyToDownloadData;
                        this.stationsLabel.Text = Resources.CheckStationsAndClickDownload;
                    }
                    else
                    {
                        this.statusLabel.Text = "";
                        this.stationsLabel.Text = Resources.ClickCancelToPerformAnotherSearch;
                    }
                    // The checkboxes return so that stations can be ticked for download.
                    this.stationsListView.CheckBoxes = true;
                    this.progressBar.Visible = false;
                    break;

                case WebRawDataForm.StatusEnum.Downloading:
                    // Turning the checkboxes off keeps the station selection from changing during
                    // the download.
                    this.stationsListView.CheckBoxes = false;
                    this.downloadButton.Enabled = false;
                    this.progressBar.Visible = true;
                    break;

                case WebRawDataForm.StatusEnum.EndDownload:
                    // This state is held only briefly. downloadBackgroundWorker_RunWorkerCompleted
                    // then either closes the form or sets EndSearch.
                    this.statusLabel.Text = "";
                    this.progressBar.Visible = false;
                    break;
            }
        }

        private void WebRawDataForm_Load(object sender, EventArgs e)
        {
            PopulateSelectFilesListView();
            // The dialog opens with the count filter chosen, and SetFilter pushes the current box
            // values into the manager.
            SetFilter(true);
            SetStatus(StatusEnum.Default);
        }

        /// <summary>
        /// Closing only requests cancellation and does not wait for the workers to finish.
        /// </summary>
        private void WebRawDataForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (searchBackgroundWorker.IsBusy)
            {
                searchBackgroundWorker.CancelAsync();
            }

            if (downloadBackgroundWorker.IsBusy)
            {
                downloadBackgroundWorker.CancelAsync();
            }
        }

        private void PopulateSelectFilesListView()
        {
            // The observation list is sorted before it is numbered. The rank shown is the position
            // after sorting, counting from 1, and the station match column refers to these same
            // ranks.
            manager.SubmittedObservations.Sort();

            // The counter is pre-incremented below, so the first row shows 1.
            int rank = 0;
            foreach (WebRawDataObservation observation in manager.SubmittedObservations)
            {
                // The cells follow the file columns: name, rank, site, local start time and
                // duration. The Rover image marks each row.
                ListViewItem item = new ListViewItem(new string[] { observation.Name, "" + ++rank, observation.Site, observation.StartTime.ToLocalTime().ToString(), observation.TimeSpan.ToString() }, (int)RawDataImageIndex.Rover);
                // The Tag links the row back to its observation for
                // selectFilesListView_ItemChecked.
                item.Tag = observation;
                // The box starts from the observation's own Selected flag.
                item.Checked = observation.Selected;
                foreach (ListViewGroup group in selectFilesListView.Groups)
                {
                    // Items are grouped by local calendar date. The group Tag holds that date, and
                    // the comparison depends on it being a DateTime.
                    if (observation.StartTime.ToLocalTime().Date.CompareTo(group.Tag) == 0)
                    {
                        item.Group = group;
                        break;
                    }
                }
                // Only the first observation of each local date creates a group. Later ones find
                // that group through the Tag comparison.
                if (item.Group == null)
                {
                    // No matching group, create one...
                    item.Group = new ListViewGroup(observation.StartTime.ToLocalTime().Date.ToLongDateString());
                    item.Group.Tag = observation.StartTime.ToLocalTime().Date;
                    selectFilesListView.Groups.Add(item.Group);
                }

                selectFilesListView.Items.Add(item);
            }

            // Groups are shown only when the files span more than one day.
            selectFilesListView.ShowGroups = selectFilesListView.Groups.Count > 1;
            if (selectFilesListView.ShowGroups)
            {
                // Top space seems to disappear when listview is in detail view, add few pixels to correct this
                selectFilesListView.Height += 9;
            }
        }

        private void selectFilesListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // The type test skips rows that carry no observation in their Tag.
            if (e.Item.Tag is WebRawDataObservation)
            {
                WebRawDataObservation webRawDataObservation = (e.Item.Tag as WebRawDataObservation);
                // The flag is written before the SelectedObservations test below, which must see
                // the new value.
                webRawDataObservation.Selected = e.Item.Checked;

                foreach (ListViewItem.ListViewSubItem subItem in e.Item.SubItems)
                {
                    // Unticked rows are greyed in every cell.
                    subItem.ForeColor = e.Item.Checked ? Color.FromKnownColor(KnownColor.WindowText) : Color.FromKnownColor(KnownColor.GrayText);
                }

                // Search is enabled only while at least one observation is selected. MoveNext on
                // the enumerator tests for that without counting.
                searchButton.Enabled = manager.SelectedObservations.GetEnumerator().MoveNext();
            }
        }

        private void AddStationItem(WebRawDataFindStationStatus status)
        {
            // The cells follow StationItemEnum order, which UpdateStationItem relies on when it
            // rewrites the distance and match cells.
            ListViewItem item = new ListViewItem(
            new string[] { 
                status.Name, 
                status.Description, 
                status.ServerName, 
                this.FormatStationDistance(status), 
                this.FormatStationMatchedObservations(status) },
            (int)RawDataImageIndex.Reference);

            // The station in the Tag lets stationsListView_ItemChecked set its Selected flag.
            item.Tag = status.Station;
            this.stationsListView.Items.Add(item);
            // Raising the checked handler directly applies the selected flag and text colour of
            // the new item, because adding an item may not raise ItemChecked.
            this.stationsListView_ItemChecked(null, new ItemCheckedEventArgs(item));
        }

        private void UpdateStationItem(WebRawDataFindStationStatus status)
        {
            // Subitem indexes 3 and 4 are the distance and match columns, in the order the station
            // columns are added. status.Index must match the order in which items were added.
            this.stationsListView.Items[status.Index].SubItems[(int)StationItemEnum.Distance].Text = this.FormatStationDistance(status);
            this.stationsListView.Items[status.Index].SubItems[(int)StationItemEnum.Match].Text = this.FormatStationMatchedObservations(status);
        }

        private string FormatStationDistance(WebRawDataFindStationStatus status)
        {
            // Convert distance to displayed kilometers and meters units
            int distance = (int) (0.5 + status.MinDistance / longDistanceToMeters);
            string unit = longDistanceUnitSymbol;
            int nearestDistance = (int) (0.5 + status.MaxDistance / longDistanceToMeters);
            string nearestUnit = longDistanceUnitSymbol;
            string format = "";
            // Only a value that rounds to 0 long units falls back to the short unit. With the
            // defaults, 499 m stays in meters while 500 m rounds to 1 km.
            if (distance == 0)
            {
                distance = (int) (0.5 + status.MinDistance / shortDistanceToMeters);
                unit = shortDistanceUnitSymbol;
            }
            if (nearestDistance == 0)
            {
                nearestDistance = (int)(0.5 + status.MaxDistance / shortDistanceToMeters);
                nearestUnit = shortDistanceUnitSymbol;
            }
            // Three layouts follow. Equal numbers give one value. The same unit, or a minimum of
            // 0, shows the unit only once after the second value. Otherwise each value carries its
            // own unit. Example: 400 m and 12400 m give the distances 400 m and 12 km in the
            // DistanceToDistance pattern.
            if (distance == nearestDistance)
            {
                // Only one distance to display
                format = "{0} {1}";
            }
            else if (unit == nearestUnit || distance == 0)
            {
                // Same unit for distance and nearestDistance or zero distance, display with a single unit
                format = string.Format(Resources.DistanceToDistance, "{0}", "{2} {3}");
            }
            else
            {
                // Different units, display both
                format = string.Format(Resources.DistanceToDistance, "{0} {1}", "{2} {3}");
            }

            // Placeholders {0} to {3} are distance, unit, nearest distance and nearest unit. The
            // format strings built above pick which of these appear.
            return string.Format(format, distance, unit, nearestDistance, nearestUnit);
        }

        /// <summary>
        /// Returns an empty string when no observations match, "All" when every submitted
        /// observation matches, and otherwise one-based ranks separated by commas, such as "  1,3".
        /// The two leading spaces are part of the text.
        /// </summary>
        private string FormatStationMatchedObservations(WebRawDataFindStationStatus status)
        {
            StringBuilder rankBuilder = new StringBuilder();
            // When no observations match, the builder stays empty and the cell is blank.
            if (status.ObservationIndexes.Count > 0)
            {
                rankBuilder.Append("  ");
                // The test compares counts only. When the index count equals the number of
                // submitted observations, the ranks are replaced by the All text.
                if (status.ObservationIndexes.Count == manager.SubmittedObservations.Count)
                {
                    rankBuilder.Append(Resources.All);
                }
                else
                {
                    // Stored indexes are zero-based, so 1 is added to show ranks. For example,
                    // indexes 0 and 2 print as 1,3.
                    rankBuilder.Append(1 + status.ObservationIndexes[0]);

                    for (int i = 1; i < status.ObservationIndexes.Count; i++)
                    {
                        rankBuilder.Append(",");
                        rankBuilder.Append(1 + status.ObservationIndexes[i]);
                    }
                }
            }

            return rankBuilder.ToString();
        }

        private void stationsListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Rows are tagged in AddStationItem. The same test also covers the direct call that
            // AddStationItem makes with a null sender.
            if (e.Item.Tag is WebRawDataStation)
            {
                (e.Item.Tag as WebRawDataStation).Selected = e.Item.Checked;

                foreach (ListViewItem.ListViewSubItem subItem in e.Item.SubItems)
                {
                    subItem.ForeColor = e.Item.Checked ? Color.FromKnownColor(KnownColor.WindowText) : Color.FromKnownColor(KnownColor.GrayText);
                }

                // Download is enabled only while at least one station is selected.
                downloadButton.Enabled = manager.SelectedStations.GetEnumerator().MoveNext();
            }
        }

        private void SetFilter(bool byCount)
        {
            // Setting Checked can raise CheckedChanged, which also writes SearchFilter and the
            // enabled state of both boxes. The last line repeats the filter so it is set even when
            // the value did not change.
            searchUpToCountCheckBox.Checked = byCount;
            // The upper limit of the distance box is the manager's maximum search distance
            // expressed in whole long units and truncated. It is set from LongDistanceToMeters, so
            // that unit must be assigned before the form loads.
            searchUpToDistanceNumericUpDown.Maximum = (int) (WebRawDataManager.maxDistanceToStation / this.LongDistanceToMeters);
            // The box values shown at start are copied into the manager here, so the manager
            // starts with them even if the user never edits the boxes.
            manager.SearchCount = (int)searchUpToCountNumericUpDown.Value;
            // Half a long unit is added before scaling so the stored search radius covers every
            // station whose rounded display equals the chosen value. Example: 10 km is stored as
            // 10500 m. The same formula appears in the distance ValueChanged handler, and the two
            // must stay in step.
            manager.SearchDistance = (0.5 + (double)searchUpToDistanceNumericUpDown.Value) * longDistanceToMeters;
            manager.SearchFilter = searchUpToCountCheckBox.Checked ? WebRawDataManager.SearchFilterEnum.CountFilter : WebRawDataManager.SearchFilterEnum.DistanceFilter;
        }

        private void searchUpToCountNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Each change of the count box goes straight to the manager.
            manager.SearchCount = (int)searchUpToCountNumericUpDown.Value;
        }

        private void searchUpToDistanceNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // This uses the same half-unit rule as SetFilter. With kilometers, a box value of 3
            // stores 3500 m.
            manager.SearchDistance = (0.5 + (double)searchUpToDistanceNumericUpDown.Value) * longDistanceToMeters;
        }

        private void searchUpToCountCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only the count box has this handler, so the filter and which number box is usable
            // follow its Checked state alone.
            manager.SearchFilter = searchUpToCountCheckBox.Checked ? WebRawDataManager.SearchFilterEnum.CountFilter : WebRawDataManager.SearchFilterEnum.DistanceFilter;

            this.searchUpToCountNumericUpDown.Enabled = searchUpToCountCheckBox.Checked;
            this.searchUpToDistanceNumericUpDown.Enabled = !searchUpToCountCheckBox.Checked;
        }

        /// <summary>
        /// This one button acts as Search, Stop or Cancel depending on the current state. In the
        /// Stopping state, clicks are ignored until the worker finishes.
        /// </summary>
        private void searchButton_Click(object sender, EventArgs e)
        {
            // Default and EndDownload fall to the default branch, which starts a search.
            switch (status)
            {
                case WebRawDataForm.StatusEnum.Searching:
                    // The state changes before CancelAsync, so a repeated click lands in the
                    // ignored Stopping branch. The worker keeps running until the manager sees
                    // status.Cancel.
                    SetStatus(WebRawDataForm.StatusEnum.Stopping);
                    if (searchBackgroundWorker.IsBusy)
                    {
                        searchBackgroundWorker.CancelAsync();
                    }
                    break;

                case WebRawDataForm.StatusEnum.Stopping:
                    break;

                case WebRawDataForm.StatusEnum.EndSearch:
                    // Going back to Default hides the results and lets the files and filters be
                    // changed for another search.
                    SetStatus(WebRawDataForm.StatusEnum.Default);
                    break;

                case WebRawDataForm.StatusEnum.Downloading:
                    // The state returns to Default before the download worker has actually
                    // stopped. The worker's completion handler later sets the final state.
                    SetStatus(WebRawDataForm.StatusEnum.Default);
                    if (downloadBackgroundWorker.IsBusy)
                    {
                        downloadBackgroundWorker.CancelAsync();
                    }
                    break;

                default:
                    // The IsBusy check keeps a second search from starting while a cancelled
                    // search is still finishing.
                    if (!searchBackgroundWorker.IsBusy)
                    {
                        SetStatus(WebRawDataForm.StatusEnum.Searching);
                        searchBackgroundWorker.RunWorkerAsync();
                    }

                    break;
            }
        }

        private void downloadButton_Click(object sender, EventArgs e)
        {
            // The IsBusy test keeps a second download from starting while one is running.
            if (!downloadBackgroundWorker.IsBusy)
            {
                // Downloading is set before the worker starts, so the station boxes and the
                // download button are off before the first progress report.
                SetStatus(WebRawDataForm.StatusEnum.Downloading);
                downloadBackgroundWorker.RunWorkerAsync();
            }  
        }
        #endregion

        #region Background worker events
        private void searchBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on a worker thread, and the manager's events fire from here. An exception
            // thrown by Search reaches the completed handler as e.Error. Cancellation depends on
            // the manager reading status.Cancel, since DoWork never sets e.Cancel.
            manager.Search();
        }

        private void searchBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This runs on the UI thread. Query statuses update the status line and station
            // statuses edit the list.
            if (e.UserState is WebRawDataQueryFileStatus)
            {
                WebRawDataQueryFileStatus status = e.UserState as WebRawDataQueryFileStatus;
                statusLabel.Text = string.Format(Resources.SearchingForFileFormat, status.FileName);
                progressBar.Visible = true;
                // The progress type is changed only when it differs, so frequent updates do not
                // reset the marquee.
                if (progressBar.ProgressType != eProgressItemType.Marquee) progressBar.ProgressType = eProgressItemType.Marquee;
            }
            else if (e.UserState is WebRawDataFindStationStatus)
            {
                WebRawDataFindStationStatus status = e.UserState as WebRawDataFindStationStatus;
                switch (status.Action)
                {
                    case WebRawDataFindStationStatus.ActionEnum.Add:
                        // Count is the number of stations found so far, and Add always appends to
                        // the end of the list.
                        stationsFoundLabel.Text = status.Count == 1 ? Resources.FoundOneStation : string.Format(Resources.FoundStationsFormat, status.Count);
                        this.AddStationItem(status);
                        break;

                    case WebRawDataFindStationStatus.ActionEnum.Update:
                        this.UpdateStationItem(status);
                        break;
                }
            }
        }

        /// <summary>
        /// The search ends in EndSearch whether it finished, failed or was cancelled; a failure is
        /// shown.
        /// </summary>
        private void searchBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Setting EndSearch first means the dialog is already in its final state when the
            // modal error box appears.
            SetStatus(StatusEnum.EndSearch);
            if (e.Error != null)
            {
                errorMessages.Add(e.Error.Message);
                ReportErrors();
            }
        }

        private void downloadBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // As with the search, an exception thrown here comes back as e.Error, and cancellation
            // depends on the manager reading status.Cancel.
            this.manager.Download();
        }

        private void downloadBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is WebFileDownloadStatus)
            {
                WebFileDownloadStatus status = e.UserState as WebFileDownloadStatus;
                // Operations not matched here keep the previous label text, but the bar is still
                // updated below.
                switch (status.CurrentOperation)
                {
                    case WebFileDownloadStatus.OperationStep.Download:
                        statusLabel.Text = string.Format(Resources.DownloadingFileFormat, status.FileName);
                        break;

                    case WebFileDownloadStatus.OperationStep.Decompress:
                        statusLabel.Text = string.Format(Resources.DecompressingFileFomat, Path.GetFileName(status.FileName));
                        break;
                }
                progressBar.Visible = true;
                if (e.ProgressPercentage < 0)
                {
                    progressBar.ProgressType = eProgressItemType.Marquee;
                }
                else
                {
                    // A value of 0 or more switches the bar back to Normal, so a report that
                    // follows a marquee phase shows the percentage again.
                    progressBar.ProgressType = eProgressItemType.Normal;
                    progressBar.Value = e.ProgressPercentage;
                }
            }
            else if (e.UserState is WebRawDataRenderFileStatus)
            {
                WebRawDataRenderFileStatus status = e.UserState as WebRawDataRenderFileStatus;
                switch (status.CurrentOperation)
                {
                    case WebRawDataRenderFileStatus.OperationStep.Render:
                        // The wording depends on FileContent, either observation data or
                        // navigation data. Only the file name is shown, not its path.
                        statusLabel.Text = string.Format(status.FileContent == WebRawDataRenderFileStatus.DataType.Observations ? Resources.MergingObservationData : Resources.MergingNavigationData, Path.GetFileName(status.FileName));
                        break;

                    case WebRawDataRenderFileStatus.OperationStep.Copy:
                        statusLabel.Text = string.Format(status.FileContent == WebRawDataRenderFileStatus.DataType.Observations ? Resources.CopyingObservationFile : Resources.CopyingNavigationFile, Path.GetFileName(status.FileName));
                        break;
                }
                progressBar.Visible = true;
                // Render progress carries no percentage, so the bar always runs as a marquee here.
                progressBar.ProgressType = eProgressItemType.Marquee;
            }
        }

        /// <summary>
        /// When the download produces output files the dialog closes with OK. Otherwise it returns
        /// to EndSearch so the user can pick other stations. Errors are shown before either path.
        /// </summary>
        private void downloadBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetStatus(StatusEnum.EndDownload);
            if (e.Error != null)
                errorMessages.Add(e.Error.Message);
            // This is called even without a worker error, because the download callbacks may have
            // queued messages.
            ReportErrors();

            // The manager's OutputFiles decides the result, not e.Error. A download with some
            // failures still closes with OK if OutputFiles holds any entry.
            if (manager.OutputFiles.Count > 0)
            {
                // Setting DialogResult before Close lets the code that called ShowDialog see OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                SetStatus(StatusEnum.EndSearch);
            }
        }
        #endregion

        #region Disposal
        /// <summary>
        /// Only the designer container is disposed here, and base.Dispose handles the child
        /// controls. The manager and the form's subscriptions to its events are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Creates the controls, applies localized text and layout from the form's resources, and
        /// wires the control, worker and form event handlers. Both workers are set to report
        /// progress and support cancellation, which ReportProgress and CancelAsync need. The image
        /// list keys index 0 as reference.png and index 1 as mobile.png, matching
        /// RawDataImageIndex. The count box starts at 3 and the distance box at 10, each with a
        /// minimum of 1.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebRawDataForm));
            this.selectFilesLabel = new DevComponents.DotNetBar.LabelX();
            this.selectFilesListView = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.fileColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.rankColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.siteColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.timeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.durationColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.rawDataImageList = new System.Windows.Forms.ImageList(this.components);
            this.searchButton = new DevComponents.DotNetBar.ButtonX();
            this.searchFilterTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.searchUpToCountCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.searchUpToDistanceCheckBox = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.searchUpToCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.searchUpToDistanceNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.searchUpToCountLabel = new DevComponents.DotNetBar.LabelX();
            this.searchUpToDistanceLabel = new DevComponents.DotNetBar.LabelX();
            this.stationsListView = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.stationHeader = new System.Windows.Forms.ColumnHeader();
            this.descriptionHeader = new System.Windows.Forms.ColumnHeader();
            this.serverHeader = new System.Windows.Forms.ColumnHeader();
            this.distanceHeader = new System.Windows.Forms.ColumnHeader();
            this.matchingHeader = new System.Windows.Forms.ColumnHeader();
            this.downloadButton = new DevComponents.DotNetBar.ButtonX();
            this.stationsLabel = new DevComponents.DotNetBar.LabelX();
            this.stationsFoundLabel = new DevComponents.DotNetBar.LabelX();
            this.progressBar = new DevComponents.DotNetBar.Controls.ProgressBarX();
            this.statusLabel = new DevComponents.DotNetBar.LabelX();
            this.searchBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.downloadBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.stationsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.searchFilterTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchUpToCountNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchUpToDistanceNumericUpDown)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.stationsTableLayoutPanel.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // selectFilesLabel
            // 
            resources.ApplyResources(this.selectFilesLabel, "selectFilesLabel");
            this.tableLayoutPanel1.SetColumnSpan(this.selectFilesLabel, 2);
            this.selectFilesLabel.Name = "selectFilesLabel";
            // 
            // selectFilesListView
            // 
            this.selectFilesListView.AllowColumnReorder = true;
            this.selectFilesListView.Border.Class = "ListViewBorder";
            this.selectFilesListView.CheckBoxes = true;
            this.selectFilesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileColumnHeader,
            this.rankColumnHeader,
            this.siteColumnHeader,
            this.timeColumnHeader,
            this.durationColumnHeader});
            this.tableLayoutPanel1.SetColumnSpan(this.selectFilesListView, 2);
            resources.ApplyResources(this.selectFilesListView, "selectFilesListView");
            this.selectFilesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.selectFilesListView.Name = "selectFilesListView";
            this.selectFilesListView.ShowItemToolTips = true;
            this.selectFilesListView.SmallImageList = this.rawDataImageList;
            this.selectFilesListView.UseCompatibleStateImageBehavior = false;
            this.selectFilesListView.View = System.Windows.Forms.View.Details;
            this.selectFilesListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.selectFilesListView_ItemChecked);
            // 
            // fileColumnHeader
            // 
            resources.ApplyResources(this.fileColumnHeader, "fileColumnHeader");
            // 
            // rankColumnHeader
            // 
            resources.ApplyResources(this.rankColumnHeader, "rankColumnHeader");
            // 
            // siteColumnHeader
            // 
            resources.ApplyResources(this.siteColumnHeader, "siteColumnHeader");
            // 
            // timeColumnHeader
            // 
            resources.ApplyResources(this.timeColumnHeader, "timeColumnHeader");
            // 
            // durationColumnHeader
            // 
            resources.ApplyResources(this.durationColumnHeader, "durationColumnHeader");
            // 
            // rawDataImageList
            // 
            this.rawDataImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("rawDataImageList.ImageStream")));
            this.rawDataImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.rawDataImageList.Images.SetKeyName(0, "reference.png");
            this.rawDataImageList.Images.SetKeyName(1, "mobile.png");
            // 
            // searchButton
            // 
            this.searchButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.Name = "searchButton";
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // searchFilterTableLayoutPanel
            // 
            resources.ApplyResources(this.searchFilterTableLayoutPanel, "searchFilterTableLayoutPanel");
            this.searchFilterTableLayoutPanel.Controls.Add(this.searchUpToCountCheckBox, 0, 0);
            this.searchFilterTableLayoutPanel.Controls.Add(this.searchUpToDistanceCheckBox, 0, 1);
            this.searchFilterTableLayoutPanel.Controls.Add(this.searchUpToCountNumericUpDown, 1, 0);
            this.searchFilterTableLayoutPanel.Controls.Add(this.searchUpToDistanceNumericUpDown, 1, 1);
            this.searchFilterTableLayoutPanel.Controls.Add(this.searchUpToCountLabel, 2, 0);
            this.searchFilterTableLayoutPanel.Controls.Add(this.searchUpToDistanceLabel, 2, 1);
            this.searchFilterTableLayoutPanel.Name = "searchFilterTableLayoutPanel";
            // 
            // searchUpToCountCheckBox
            // 
            this.searchUpToCountCheckBox.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            resources.ApplyResources(this.searchUpToCountCheckBox, "searchUpToCountCheckBox");
            this.searchUpToCountCheckBox.Name = "searchUpToCountCheckBox";
            this.searchUpToCountCheckBox.CheckedChanged += new System.EventHandler(this.searchUpToCountCheckBox_CheckedChanged);
            // 
            // searchUpToDistanceCheckBox
            // 
            this.searchUpToDistanceCheckBox.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            resources.ApplyResources(this.searchUpToDistanceCheckBox, "searchUpToDistanceCheckBox");
            this.searchUpToDistanceCheckBox.Name = "searchUpToDistanceCheckBox";
            // 
            // searchUpToCountNumericUpDown
            // 
            resources.ApplyResources(this.searchUpToCountNumericUpDown, "searchUpToCountNumericUpDown");
            this.searchUpToCountNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.searchUpToCountNumericUpDown.Name = "searchUpToCountNumericUpDown";
            this.searchUpToCountNumericUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.searchUpToCountNumericUpDown.ValueChanged += new System.EventHandler(this.searchUpToCountNumericUpDown_ValueChanged);
            // 
            // searchUpToDistanceNumericUpDown
            // 
            resources.ApplyResources(this.searchUpToDistanceNumericUpDown, "searchUpToDistanceNumericUpDown");
            this.searchUpToDistanceNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.searchUpToDistanceNumericUpDown.Name = "searchUpToDistanceNumericUpDown";
            this.searchUpToDistanceNumericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.searchUpToDistanceNumericUpDown.ValueChanged += new System.EventHandler(this.searchUpToDistanceNumericUpDown_ValueChanged);
            // 
            // searchUpToCountLabel
            // 
            resources.ApplyResources(this.searchUpToCountLabel, "searchUpToCountLabel");
            this.searchUpToCountLabel.Name = "searchUpToCountLabel";
            // 
            // searchUpToDistanceLabel
            // 
            resources.ApplyResources(this.searchUpToDistanceLabel, "searchUpToDistanceLabel");
            this.searchUpToDistanceLabel.Name = "searchUpToDistanceLabel";
            // 
            // stationsListView
            // 
            this.stationsListView.AllowColumnReorder = true;
            this.stationsListView.Border.Class = "ListViewBorder";
            this.stationsListView.CheckBoxes = true;
            this.stationsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.stationHeader,
            this.descriptionHeader,
            this.serverHeader,
            this.distanceHeader,
            this.matchingHeader});
            this.stationsTableLayoutPanel.SetColumnSpan(this.stationsListView, 2);
            resources.ApplyResources(this.stationsListView, "stationsListView");
            this.stationsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.stationsListView.Name = "stationsListView";
            this.stationsListView.ShowItemToolTips = true;
            this.stationsListView.SmallImageList = this.rawDataImageList;
            this.stationsListView.UseCompatibleStateImageBehavior = false;
            this.stationsListView.View = System.Windows.Forms.View.Details;
            this.stationsListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.stationsListView_ItemChecked);
            // 
            // stationHeader
            // 
            resources.ApplyResources(this.stationHeader, "stationHeader");
            // 
            // descriptionHeader
            // 
            resources.ApplyResources(this.descriptionHeader, "descriptionHeader");
            // 
            // serverHeader
            // 
            resources.ApplyResources(this.serverHeader, "serverHeader");
            // 
            // distanceHeader
            // 
            resources.ApplyResources(this.distanceHeader, "distanceHeader");
            // 
            // matchingHeader
            // 
            resources.ApplyResources(this.matchingHeader, "matchingHeader");
            // 
            // downloadButton
            // 
            this.downloadButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.downloadButton, "downloadButton");
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            // 
            // stationsLabel
            // 
            resources.ApplyResources(this.stationsLabel, "stationsLabel");
            this.stationsTableLayoutPanel.SetColumnSpan(this.stationsLabel, 2);
            this.stationsLabel.Name = "stationsLabel";
            // 
            // stationsFoundLabel
            // 
            this.stationsTableLayoutPanel.SetColumnSpan(this.stationsFoundLabel, 2);
            resources.ApplyResources(this.stationsFoundLabel, "stationsFoundLabel");
            this.stationsFoundLabel.Name = "stationsFoundLabel";
            // 
            // progressBar
            // 
            this.stationsTableLayoutPanel.SetColumnSpan(this.progressBar, 2);
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // statusLabel
            // 
            this.stationsTableLayoutPanel.SetColumnSpan(this.statusLabel, 2);
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // searchBackgroundWorker
            // 
            this.searchBackgroundWorker.WorkerReportsProgress = true;
            this.searchBackgroundWorker.WorkerSupportsCancellation = true;
            this.searchBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.searchBackgroundWorker_DoWork);
            this.searchBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.searchBackgroundWorker_RunWorkerCompleted);
            this.searchBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.searchBackgroundWorker_ProgressChanged);
            // 
            // downloadBackgroundWorker
            // 
            this.downloadBackgroundWorker.WorkerReportsProgress = true;
            this.downloadBackgroundWorker.WorkerSupportsCancellation = true;
            this.downloadBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.downloadBackgroundWorker_DoWork);
            this.downloadBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.downloadBackgroundWorker_RunWorkerCompleted);
            this.downloadBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.downloadBackgroundWorker_ProgressChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.stationsTableLayoutPanel, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.selectFilesLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.searchFilterTableLayoutPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.searchButton, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.selectFilesListView, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // stationsTableLayoutPanel
            // 
            resources.ApplyResources(this.stationsTableLayoutPanel, "stationsTableLayoutPanel");
            this.tableLayoutPanel1.SetColumnSpan(this.stationsTableLayoutPanel, 2);
            this.stationsTableLayoutPanel.Controls.Add(this.statusLabel, 0, 0);
            this.stationsTableLayoutPanel.Controls.Add(this.progressBar, 0, 1);
            this.stationsTableLayoutPanel.Controls.Add(this.downloadButton, 1, 5);
            this.stationsTableLayoutPanel.Controls.Add(this.stationsListView, 0, 4);
            this.stationsTableLayoutPanel.Controls.Add(this.stationsLabel, 0, 3);
            this.stationsTableLayoutPanel.Controls.Add(this.stationsFoundLabel, 0, 2);
            this.stationsTableLayoutPanel.Name = "stationsTableLayoutPanel";
            // 
            // panelEx1
            // 
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.panelEx1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.panelEx1, "panelEx1");
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx1.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx1.Style.GradientAngle = 90;
            // 
            // WebRawDataForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelEx1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebRawDataForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.WebRawDataForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WebRawDataForm_FormClosing);
            this.searchFilterTableLayoutPanel.ResumeLayout(false);
            this.searchFilterTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchUpToCountNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.searchUpToDistanceNumericUpDown)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.stationsTableLayoutPanel.ResumeLayout(false);
            this.stationsTableLayoutPanel.PerformLayout();
            this.panelEx1.ResumeLayout(false);
            this.panelEx1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion


        /// <summary>
        /// The values are indexes into rawDataImageList and must match the order in which its
        /// images are stored.
        /// </summary>
        private enum RawDataImageIndex
        {
            /// <summary>
            /// Index 0, the image used for station rows.
            /// </summary>
            Reference,
            /// <summary>
            /// Index 1, the image used for the observation rows in the file list.
            /// </summary>
            Rover
        }

        /// <summary>
        /// Positions of the cells in a station row. They match the column order of stationsListView
        /// and the cell array built in AddStationItem.
        /// </summary>
        private enum StationItemEnum
        {
            Name,
            Comment,
            Server,
            /// <summary>
            /// Subitem 3, which UpdateStationItem rewrites with the formatted distance range.
            /// </summary>
            Distance,
            /// <summary>
            /// Subitem 4, which UpdateStationItem rewrites with the matched ranks.
            /// </summary>
            Match
        }

        /// <summary>
        /// Default, Searching, Stopping and EndSearch are the search cycle. Downloading and
        /// EndDownload follow EndSearch.
        /// </summary>
        private enum StatusEnum
        {
            /// <summary>
            /// Starting state: file boxes and filters can be changed, and results are hidden.
            /// </summary>
            Default,
            /// <summary>
            /// A search worker is running and the button reads Stop.
            /// </summary>
            Searching,
            /// <summary>
            /// Cancellation has been requested, and the button stays off until the search worker
            /// completes.
            /// </summary>
            Stopping,
            /// <summary>
            /// Results are shown and can be ticked, and the button reads Cancel.
            /// </summary>
            EndSearch,
            /// <summary>
            /// The download worker is running, and the station boxes and the download button are
            /// off.
            /// </summary>
            Downloading,
            /// <summary>
            /// Set briefly when the download worker completes, before the form closes or returns to
            /// EndSearch.
            /// </summary>
            EndDownload
        }
    }
}
