using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using GNSS;
using MapData;
using WebData;

namespace MMO
{
    //
    // documentation
    //
    /// <summary>
    /// <para>Create a form that can be used to search for and
    /// download web based GPS reference station observation files.
    /// </para>
    /// <para>This form automatically starts a nearby base station
    /// search with a maximum distance of 500 km when created.
    /// </para>
    /// </summary>
    //
    // defintion
    //
    public class WebRawDataDownloadForm : DevComponents.DotNetBar.Office2007Form
    {
        //
        // constants
        //
        private const double maxDistanceAround = 500e3;
        
        //
        // fields
        //
        private BaseReferenceStation baseStation;
        private WebReferenceStationNetwork network;
        /// <summary>
        /// Filled by the error handlers during a download and by a failed search, then shown and
        /// emptied by ReportErrors.
        /// </summary>
        private System.Collections.Generic.List<string> errorMessages =
            new List<string>();
        private Position roverPosition;
        private DateTime startTime;
        private DateTime endTime;
        private int extraEpochs;
        private string targetFolder = "";
        private WebReferenceStationNearbyCollection stationsNearby =
            new WebReferenceStationNearbyCollection();
        /// <summary>
        /// Counts nearby stations that produced at least one successful service, not list rows. One
        /// station can add several rows, one per sampling rate.
        /// </summary>
        private int foundStationCount;
        /// <summary>
        /// -1 means the nearby station list has not been fetched yet. The first SearchNextStation
        /// call fetches it and then examines index 0 in the same call.
        /// </summary>
        private int nextStationIndex = -1;
        private bool searchCancelled;
        private System.ComponentModel.IContainer components;
        DevComponents.DotNetBar.Controls.ListViewEx stationsListView;
        System.Windows.Forms.ColumnHeader stationColumnHeader;
        System.Windows.Forms.ColumnHeader distanceColumnHeader;
        System.Windows.Forms.ColumnHeader samplingColumnHeader;
        System.Windows.Forms.ColumnHeader serverColumnHeader;
        DevComponents.DotNetBar.ButtonX downloadButton;
        DevComponents.DotNetBar.ButtonX cancelButton;
        System.ComponentModel.BackgroundWorker searchBackgroundWorker;
        System.ComponentModel.BackgroundWorker downloadBackgroundWorker;
        DevComponents.DotNetBar.Controls.ProgressBarX progressBar;
        DevComponents.DotNetBar.LabelX statusLabel;
        DevComponents.DotNetBar.LabelX stationsUnitLabel;
        DevComponents.DotNetBar.LabelX limitDistanceUnitLabel;
        System.Windows.Forms.RadioButton limitDistanceRadioButton;
        System.Windows.Forms.RadioButton limitStationsRadioButton;
        System.Windows.Forms.NumericUpDown limitDistanceNumericUpDown;
        System.Windows.Forms.NumericUpDown limitStationsNumericUpDown;
        DevComponents.DotNetBar.LabelX limitSearchLabel;
        System.Windows.Forms.ColumnHeader commentColumnHeader;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        System.Windows.Forms.Panel panel1;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        DevComponents.DotNetBar.LabelX foundStationsLabel;
        DevComponents.DotNetBar.LabelX helpLabel;
        System.Windows.Forms.Panel panel3;

        //
        // constructors and destructors
        //
        /// <summary>
        /// <para>Create a form that can be used to search for and
        /// download web based GPS reference station observation files.
        /// </para>
        /// <para>This form automatically starts a nearby base station
        /// search with a maximum distance of 500 km when created. 
        /// </para>
        /// </summary>
        /// <param name="network">
        /// <para>A <c ype="WebData.WebReferenceStationNetwork">
        /// WebReferenceStationNetwork</c> that provides infomation about
        /// the available web reference stations. 
        /// </para>
        /// <para>This infomation is used to guide the searh for
        /// compatible base stations as well the download process.
        /// </para>
        /// </param>
        /// <param name="roverPosition">
        /// <para>A <c ype="GNSS.Position">Position</c>
        /// for the rover station. </para>
        /// <para>The base station search is centred on this position.</para>
        /// </param>
        /// <param name="startTime">
        /// <para>The start time for the data probing.</para>
        /// </param>
        /// <param name="endTime">
        /// <para>The end time for the data probing.</para>
        /// </param>
        /// <param name="targetFolder">
        /// <para>The folder to store the downloaded data in.</para>
        /// </param>
        public WebRawDataDownloadForm(WebReferenceStationNetwork network,
            Position roverPosition, DateTime startTime, DateTime endTime,
            string targetFolder) :
            this(network, roverPosition, startTime, endTime, 0, targetFolder)
        {
        }

        /// <summary>
        /// <para>Create a form that can be used to search for and
        /// download web based GPS reference station observation files.
        /// </para>
        /// <para>This form automatically starts a nearby base station
        /// search with a maximum distance of 500 km when created. 
        /// </para>
        /// </summary>
        /// <param name="network">
        /// <para>A <c ype="WebData.WebReferenceStationNetwork">
        /// WebReferenceStationNetwork</c> that provides infomation about
        /// the available web reference stations. 
        /// </para>
        /// <para>This infomation is used to guide the searh for
        /// compatible base stations as well the download process.
        /// </para>
        /// </param>
        /// <param name="roverPosition">
        /// <para>A <c ype="GNSS.Position">Position</c>
        /// for the rover station. </para>
        /// <para>The base station search is centred on this position.</para>
        /// </param>
        /// <param name="startTime">
        /// <para>The start time for the data probing.</para>
        /// </param>
        /// <param name="endTime">
        /// <para>The end time for the data probing.</para>
        /// </param>
        /// <param name="extraEpochs">
        /// <para>The number of additonal probing epoches appended at
        /// both ends of the data stream.</para>
        /// </param>
        /// <param name="targetFolder">
        /// <para>The folder to store the downloaded data in.</para>
        /// </param>
        public WebRawDataDownloadForm(WebReferenceStationNetwork network,
            Position roverPosition, DateTime startTime, DateTime endTime,
            int extraEpochs, string targetFolder)
        {
            // initialise
            InitializeComponent();
            // Fields must be set after InitializeComponent and before DoSearchAsync, because the
            // background search reads the network, rover position and time window as soon as it
            // starts.
            this.network = network;
            this.roverPosition = roverPosition;
            this.startTime = startTime;
            this.endTime = endTime;
            this.extraEpochs = extraEpochs;
            this.targetFolder = targetFolder;
            DisplayDefaultStatus();
            limitDistanceUnitLabel.Text = GetLongDistanceUserUnitSymbol();
            // The distance limit cannot go past the 500e3 m search radius. For example, if the
            // long unit is kilometres, the maximum becomes 500.
            limitDistanceNumericUpDown.Maximum = DistanceToLongUserUnits(
                maxDistanceAround);

            // start searching
            DoSearchAsync();
        }
       
        //
        // properties
        //
        /// <summary>
        /// Get the selected base reference station.
        /// </summary>
        public BaseReferenceStation BaseStation
        {
            // Null until a download succeeds and the dialog closes with OK.
            get { return baseStation; }
        }

        /// <summary> 
        /// Get the current error messages.
        /// </summary>
        public System.Collections.Generic.List<string> ErrorMessages
        {
            get { return errorMessages; }
        }

        /// <summary>
        /// Shows current error messages in a messagebox.
        /// </summary>
        public void ReportErrors()
        {
            // Messages are joined with newlines, and no box is shown when the list is empty.
            string errMsg ="";
            foreach (string msg in errorMessages)
            {
                if (!string.IsNullOrEmpty(errMsg))
                {
                    errMsg = errMsg + "\n";
                }
                errMsg = errMsg + msg;
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                DevComponents.DotNetBar.MessageBoxEx.Show(
                    errMsg, this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The list is cleared even when nothing was shown.
            errorMessages.Clear();
        }

        //
        // methods
        //
        private WebRawDataStationCollection SearchNextStation()
        {
            // implementation notes
            // start with nearby stations search if not done already
            // continue with search of first station not yet searched
            // find all available sampling rates and download status codes
            // query all available services
            // add a station for each method we found
            // if all the stations has been be searched, return null to stop

            // initialise
            WebRawDataStationCollection searchResult =
                new WebRawDataStationCollection();

            // do we need to search for nearby base stations?
            if (nextStationIndex == -1)
            {
                // do the search
                stationsNearby = network.GetStationsNearby(
                    roverPosition, maxDistanceAround);

                // lets move on
                nextStationIndex++;
            }

            // check next station
            if (nextStationIndex < stationsNearby.Count)
            {
                // get the base reference station that is nearby
                WebReferenceStationNearby station =
                    stationsNearby[nextStationIndex];

                // search all its servers
                foreach (string serverName in station.ServerNameList)
                {
                    // find the server
                    WebRawDataServer dataServer =
                        network.Servers.GetByName(serverName);

                    // did we find the server?
                    if (dataServer != null)
                    {
                        // assign event handler so we can track progress; removed first, so a
                        // server searched for several stations reports each query once
                        dataServer.QueryingFile -=
                            new WebRawDataQueryFileEventHandler(OnQueryingFile);
                        dataServer.QueryingFile +=
                            new WebRawDataQueryFileEventHandler(OnQueryingFile);

                        // Query errors are not handled here. A failed query simply adds no result
                        // for that service.
                        dataServer.QueryingFileError -=
                            new WebRawDataQueryFileEventHandler(OnQueryingFileError);
                        dataServer.QueryingFileError +=
                            new WebRawDataQueryFileEventHandler(OnQueryingFileError);

                        // preferred sampling first
                        dataServer.Services.Sort();

                        // query all the services
                        foreach (WebRawDataService service in
                            dataServer.Services)
                        {
                            // check if we have allready added a data station
                            // with this sampling
                            bool hasAllready = false;
                            // Duplicate sampling rates are only checked within this station's
                            // result, so the same rate from another station is still listed.
                            foreach (WebRawDataStation oneOfTheAdded
                                in searchResult)
                            {
                                if (oneOfTheAdded.Session.Service.Sampling ==
                                    service.Sampling)
                                {
                                    hasAllready = true;
                                    break;
                                }
                            }

                            // can we skip the query?
                            if (!hasAllready)
                            {
                                // query this station with this service
                                WebRawDataQuery query = dataServer.QueryData(
                                    service, station.Name,
                                    startTime, endTime, extraEpochs);

                                // did we get an error while acessing the server?
                                if (query.Status == WebRawDataQuery.StatusCode.
                                        ServerError)
                                {
                                    // nothing to be gained by searching this
                                    // server any longer, we probably lost
                                    // contact with the server temporally;
                                    // the next search goes on with the next station
                                    nextStationIndex++;
                                    return null;
                                }
                                // did we find the data?
                                else if (query.Status == WebRawDataQuery.StatusCode.
                                    Success)
                                {
                                    // add this to the search result
                                    searchResult.Add(
                                        new WebRawDataStation(station,
                                            dataServer, service, query));
                                }
                            }
                        }
                    }
                }
            }

            // did we find any new station?
            if (searchResult.Count > 0)
            {
                // A station whose servers are all unknown or have no data leaves the count
                // unchanged but is still passed over.
                foundStationCount++;
            }

            // lets move on
            nextStationIndex++;

            // This may be an empty collection. The completion handler then adds no rows and
            // decides whether to continue.
            return searchResult;
        }

        /// <summary>
        /// Download raw observation data from the supplied station.
        /// </summary>
        /// <param name="station">A station we know has data.</param>
        /// <returns>
        /// A BaseReferenceStation that can be used to create a BaseStation
        /// object for applications that need one.
        /// </returns>
        private BaseReferenceStation DownloadData(WebRawDataStation station)
        {
            // implementation notes
            // assign download event handler callback
            // try to download to file with the stations download method
            // return a base reference station if we succeed with the download

            // assign event handler so we can track progress
            station.Session.Server.DownloadingFile -=
                new WebFileDownloadEventHandler(OnDownloadingFile);
            station.Session.Server.DownloadingFile +=
                new WebFileDownloadEventHandler(OnDownloadingFile);
            // These handlers feed progress and collect errors into errorMessages while the worker
            // thread runs. Each is removed first, so another attempt on the same server does not
            // add it twice.
            station.Session.Server.DownloadingFileError -=
                new WebFileDownloadEventHandler(OnDownloadingFileError);
            station.Session.Server.DownloadingFileError +=
                new WebFileDownloadEventHandler(OnDownloadingFileError);
            station.Session.Server.RenderingFile -=
                new WebRawDataRenderFileEventHandler(OnRenderingFile);
            station.Session.Server.RenderingFile +=
                new WebRawDataRenderFileEventHandler(OnRenderingFile);
            station.Session.Server.RenderingFileError -=
                new WebRawDataRenderFileEventHandler(OnRenderingFileError);
            station.Session.Server.RenderingFileError +=
                new WebRawDataRenderFileEventHandler(OnRenderingFileError);

            string fileName;
            if (station.Session.GetData(targetFolder, out fileName) ==
                WebRawDataQuery.StatusCode.Success)
            {
                // get the position of the base
                Position position = station.GetPosition();

                // Compensate for station height if necessary
                if (station.HeightToARP != 0)
                {
                    // Add milimeters to position
                    double x = position.x;
                    double y = position.y;
                    double z = position.z;
                    double lat = 0;
                    double lon = 0;
                    double hei = 0;
                    MainForm.coordSystem.WgsToLgh(x, y, z, ref lat, ref lon, ref hei);
                    hei -= station.HeightToARP;
                    // If the back-conversion fails, the position is kept unadjusted.
                    if (MainForm.coordSystem.LghToWgs(lat, lon, hei, ref x, ref y, ref z))
                    {
                        position = new Position(x, y, z);
                    }
                }

                // A null result from the failure path leaves the dialog open for another choice.
                return new BaseReferenceStation(fileName, position);
            }
            else
            {
                return null;
            }            
        }

        /// <summary>
        /// Check if the form is ready to start a new search.
        /// </summary>
        /// <returns>Returns true if search is allowed, false otherwise.
        /// </returns>
        private bool CanSearch()
        {
            // Only one search runs at a time. Each completed search decides whether to start the
            // next one.
            if (searchBackgroundWorker.IsBusy)
            {
                return false;
            }

            // Once the form is closing, a completed search must not start another.
            if (searchCancelled)
            {
                return false;
            }

            // This is also false before the first search, when the list is empty and the index is
            // -1. As a result, ValueChanged events raised inside InitializeComponent start no
            // search.
            if (nextStationIndex >=
                stationsNearby.Count)
            {
                return false;
            }

            // by number of stations
            if (limitStationsRadioButton.Checked)
            {
                // The default limit of 3 means searching stops after three stations with data.
                return foundStationCount < limitStationsNumericUpDown.Value;
            }

            // by distance
            return DistanceToLongUserUnits(stationsNearby[nextStationIndex].Distance) <=
                limitDistanceNumericUpDown.Value;
        }

        /// <summary>
        /// Check if the form is ready to start a new download.
        /// </summary>
        /// <returns>Returns true if download is allowed, false otherwise.
        /// </returns>
        private bool CanDownload()
        {
            if (downloadBackgroundWorker.IsBusy)
            {
                return false;
            }

            // Without a found station, no row can be downloaded.
            if (foundStationCount < 1)
            {
                return false;
            }

            // MultiSelect is off, so a selection is either one row or none.
            return stationsListView.SelectedItems.Count == 1;
        }

        /// <summary>
        /// Starts a search for the next station.
        /// </summary>
        private void DoSearchAsync()
        {
            // start searching
            if (!searchBackgroundWorker.IsBusy)
            {
                searchBackgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Starts dowload of data from the selected station.
        /// </summary>
        private void DoDownloadAsync()
        {
            // abort if we are busy
            if (downloadBackgroundWorker.IsBusy)
            {
                return;
            }

            // retrive the station selected by the user
            if (stationsListView.SelectedItems.Count == 1)
            {
                WebRawDataStation station =
                    stationsListView.SelectedItems[0].Tag as
                    WebRawDataStation;
                if (station != null)
                {
                    // The button stays disabled until the download completion handler recomputes
                    // CanDownload.
                    downloadButton.Enabled = false;
                    // The station object travels as the worker argument, so DoWork never touches
                    // the list view.
                    downloadBackgroundWorker.RunWorkerAsync(station);
                }
            }
        }

        /// <summary>
        /// This runs on the UI thread from RunWorkerCompleted and adds one row per station and
        /// sampling rate.
        /// </summary>
        private void DisplaySearchResult(WebRawDataStationCollection dataStations)
        {
            // check all added
            foreach (WebRawDataStation station in dataStations)
            {
                // get the station/distance mapping
                WebReferenceStationNearby nearByStation =
                    (WebReferenceStationNearby) station.GetComponent(
                    typeof(WebReferenceStationNearby));

                // distance in long units
                int distance = DistanceToLongUserUnits(nearByStation.Distance);
                // The long-unit distance is truncated to an int. Anything under one long unit
                // becomes 0 and is shown in short units instead. For example, 0.8 km shows as 800
                // m.
                string distanceSymbol = GetLongDistanceUserUnitSymbol();

                // if distance is too short show it in short units instead
                if (distance == 0)
                {
                    distance = DistanceToShortUserUnits(nearByStation.Distance);
                    distanceSymbol = GetShortDistanceUserUnitSymbol();
                }

                // compose an item for the data sample
                ListViewItem stationItem = new ListViewItem(
                    new string[] {
                    station.Name, // station
                    String.Format("{0:0} {1}", distance, distanceSymbol), // distance
                    String.Format("{0} {1}",
                        station.Session.Service.Sampling / 1000,
                        Properties.Resources.SecondSymbol), // sampling
                    station.Session.Server.Name, //server
                    station.Comment // comment
                    });
                stationItem.Tag = station;
                stationsListView.Items.Add(stationItem);

                // The first row is selected once so Download is available without a click. Later
                // rows leave the selection alone.
                if (stationsListView.SelectedIndices.Count == 0)
                {
                    // Always selct first station.
                    stationsListView.SelectedIndices.Add(0);
                }

                // display result summary
                if (foundStationCount == 0)
                {
                    foundStationsLabel.Text = Properties.Resources.NoStations;
                }
                else if (foundStationCount == 1)
                {
                    foundStationsLabel.Text = Properties.Resources.FoundOneStation;
                }
                else
                {
                    foundStationsLabel.Text =
                        String.Format(Properties.Resources.FoundStationsFormat,
                        foundStationCount);
                }

                // update search settings
                limitStationsNumericUpDown.Maximum = stationsNearby.Count;
                // Raising Minimum above the current Value also raises Value, so the user cannot
                // ask for fewer stations than already found. That change fires ValueChanged, which
                // checks CanSearch.
                limitStationsNumericUpDown.Minimum = foundStationCount;
                // The distance limit cannot drop below the distance of the latest listed station.
                limitDistanceNumericUpDown.Minimum = DistanceToLongUserUnits(
                    nearByStation.Distance);
            }
        }

        private void DisplayDefaultStatus()
        {
            // only display progress if doing something in the background
            if (foundStationCount > 0)
            {
                // Called after any background work ends. It also hides the progress bar.
                statusLabel.Text = Properties.Resources.ReadyToDownloadData;
            }
            else
            {
                statusLabel.Text = Properties.Resources.NoDataAvailable;
            }
            progressBar.Visible = false;
        }

        private int DistanceToLongUserUnits(double distance)
        {
            // Casting to int truncates toward zero, so fractions of a unit are dropped in both the
            // display and the limit checks.
            return (int)Map.MetersToLongDistUnits(distance);
        }

        private int DistanceToShortUserUnits(double distance)
        {
            return (int)Map.MetersToShortDistUnits(distance);
        }

        private string GetLongDistanceUserUnitSymbol()
        {
            return Map.GetLongDistUnitName();
        }

        private string GetShortDistanceUserUnitSymbol()
        {
            return Map.GetShortDistUnitName();
        }

        #region WebServer events
        /// <summary>
        /// The same server object raises query events for both workers. These events are ignored
        /// while a download runs, so search progress is not shown over it.
        /// </summary>
        public void OnQueryingFile(WebRawDataQueryFileStatus status)
        {
            // display progress
            if (downloadBackgroundWorker.IsBusy)
            {
                // no progress display when download is busy
                return;
            }

            if (searchBackgroundWorker.IsBusy)
            {
                // The handler runs on the worker thread, so UI updates go through ReportProgress.
                // Setting Cancel passes a closing form's cancel request on to the running query.
                searchBackgroundWorker.ReportProgress(0, status);
                status.Cancel = searchBackgroundWorker.CancellationPending;
            }
        }

        public void OnQueryingFileError(WebRawDataQueryFileStatus status)
        {
            // no error handling here, will be deal with at searching for a file
        }

        /// <summary>
        /// Only download progress is shown here. The percentage may be negative when the size is
        /// unknown.
        /// </summary>
        public void OnDownloadingFile(WebFileDownloadStatus status)
        {
            // display progress
            if (downloadBackgroundWorker.IsBusy)
            {
                // only progress display when download is busy
                downloadBackgroundWorker.ReportProgress(
                    status.ProgressPercentage, status);
                // Cancellation requested by FormClosing reaches the file transfer through this
                // flag.
                status.Cancel = downloadBackgroundWorker.CancellationPending;
            }
        }

        /// <summary>
        /// Other status codes add nothing to the error list.
        /// </summary>
        public void OnDownloadingFileError(WebFileDownloadStatus status)
        {
            // manage possible untracked errors
            switch (status.Code)
            {
                case WebFileDownloadStatus.StatusCode.DownloadError:
                    // report error
                    errorMessages.Add(String.Format(Properties.Resources.
                        FailedToDownloadFile, status.FileName));
                    break;
                case WebFileDownloadStatus.StatusCode.DecompressError:
                    // report error
                    errorMessages.Add(String.Format(Properties.Resources.
                        FailedToDecompressFile, status.FileName));
                    break;
            }
        }
        
        public void OnRenderingFile(WebRawDataRenderFileStatus status)
        {
            // display progress
            if (downloadBackgroundWorker.IsBusy)
            {
                // only progress display when download is busy
                downloadBackgroundWorker.ReportProgress(
                    0, status);
                // The render step gets the same cancel request as the download step.
                status.Cancel = downloadBackgroundWorker.CancellationPending;
            }
        }

        public void OnRenderingFileError(WebRawDataRenderFileStatus status)
        {
            // manage possible untracked errors
            switch (status.Code)
            {
                case WebRawDataRenderFileStatus.StatusCode.MergeError:
                    // report error
                    errorMessages.Add(String.Format(Properties.Resources.
                        FailedToMergeDataToFile, status.FileName));
                    break;
                case WebRawDataRenderFileStatus.StatusCode.CopyError:
                    // report error
                    errorMessages.Add(String.Format(Properties.Resources.
                        FailedToCopyDataToFile, status.FileName));
                    break;
            }
        }
        #endregion

        #region Event handlers
        private void searchBackgroundWorker_DoWork(object sender,
            DoWorkEventArgs e)
        {
            // do the background search
            try
            {
                e.Result = SearchNextStation();
            }
            catch (Exception ex)
            {
                // After an exception, Result stays null, so nothing is displayed. The station is
                // passed over (or, before the list was fetched, the search ends), the error is
                // shown by the completion handler, which still decides whether to search again.
                Trace.TraceError(ex.Message);
                errorMessages.Add(ex.Message);
                nextStationIndex++;
            }
        }

        private void searchBackgroundWorker_ProgressChanged(object sender,
            ProgressChangedEventArgs e)
        {
            // Only query status objects are expected. Anything else is ignored.
            if (e.UserState is WebRawDataQueryFileStatus)
            {
                // display progress
                WebRawDataQueryFileStatus status =
                    e.UserState as WebRawDataQueryFileStatus;
                statusLabel.Text =
                    String.Format(Properties.Resources.SearchingForFileFormat,
                    status.FileName);
                progressBar.Visible = true;
                // The progress type is reset only when it differs, avoiding a restart of the
                // marquee on every file.
                if (progressBar.ProgressType !=
                    DevComponents.DotNetBar.eProgressItemType.Marquee)
                {
                    progressBar.ProgressType =
                        DevComponents.DotNetBar.eProgressItemType.Marquee;
                }
            }
        }

        private void searchBackgroundWorker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // Did we find something?
            if (e.Result is WebRawDataStationCollection)
            {
                DisplaySearchResult(e.Result as WebRawDataStationCollection);
            }
            ReportErrors();

            // Searches chain one after another here until a limit, the end of the list, or
            // cancellation stops them.
            if (CanSearch())
            {
                DoSearchAsync();
            }
            else
            {
                DisplayDefaultStatus();
            }
        }
        
        private void downloadBackgroundWorker_DoWork(object sender,
            DoWorkEventArgs e)
        {
            // do the background download
            if (e.Argument is WebRawDataStation)
            {
                // The result is null when GetData fails, and the completion handler then keeps the
                // dialog open.
                e.Result =
                    DownloadData(e.Argument as WebRawDataStation);
            }
        }

        private void downloadBackgroundWorker_ProgressChanged(object sender,
            ProgressChangedEventArgs e)
        {
            if (e.UserState is WebFileDownloadStatus)
            {
                // display progress
                WebFileDownloadStatus status =
                    e.UserState as WebFileDownloadStatus;
                switch (status.CurrentOperation)
                {
                    case WebFileDownloadStatus.OperationStep.Download:
                        statusLabel.Text = String.Format(
                            Properties.Resources.DownloadingFileFormat,
                            status.FileName);
                        break;
                    case WebFileDownloadStatus.OperationStep.Decompress:
                        statusLabel.Text = String.Format(
                            Properties.Resources.DecompressingFileFomat,
                            Path.GetFileName(status.FileName));
                        break;
                }
                progressBar.Visible = true;
                // A negative percentage means the size is unknown, so a marquee is shown instead
                // of a value.
                if (e.ProgressPercentage >= 0)
                {
                    progressBar.ProgressType =
                        DevComponents.DotNetBar.eProgressItemType.Standard;
                    progressBar.Value = e.ProgressPercentage;

                }
                else
                {
                    progressBar.ProgressType =
                        DevComponents.DotNetBar.eProgressItemType.Marquee;
                }
            }
            else if (e.UserState is WebRawDataRenderFileStatus)
            {
                // display progress
                WebRawDataRenderFileStatus status =
                    e.UserState as WebRawDataRenderFileStatus;
                switch (status.CurrentOperation)
                {
                    case WebRawDataRenderFileStatus.OperationStep.Merge:
                        statusLabel.Text = String.Format(status.FileContent ==
                            WebRawDataRenderFileStatus.DataType.ObservationData ?
                        Properties.Resources.MergingObservationData :
                        Properties.Resources.MergingNavigationData,
                        Path.GetFileName(status.FileName));
                        break;
                    case WebRawDataRenderFileStatus.OperationStep.Copy:
                        statusLabel.Text = String.Format(status.FileContent ==
                            WebRawDataRenderFileStatus.DataType.ObservationData ?
                        Properties.Resources.CopyingObservationFile :
                        Properties.Resources.CopyingNavigationFile,
                        Path.GetFileName(status.FileName));
                        break;
                }
                // Render steps give no percentage, so only a marquee is shown.
                progressBar.Visible = true;
                // not much we can do to track progress yet
                progressBar.ProgressType =
                    DevComponents.DotNetBar.eProgressItemType.Marquee;
            }
        }

        private void downloadBackgroundWorker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // Did we download some data?
            if (e.Result is BaseReferenceStation)
            {
                // retrieve the base station object
                baseStation = e.Result as BaseReferenceStation;

                // return success to caller
                this.DialogResult = DialogResult.OK;
                // Closing raises FormClosing, which cancels any search that is still running.
                this.Close();
            }

            // Even after a successful close, the status update and any collected error messages
            // still run.
            downloadButton.Enabled = CanDownload();
            DisplayDefaultStatus();
            // Errors from a failed download are shown here, and the list is cleared for the next
            // attempt.
            ReportErrors();
        }

        private void downloadButton_Click(object sender, EventArgs e)
        {
            DoDownloadAsync();
        }

        private void WebRawDataDownloadForm_FormClosing(object sender,
            FormClosingEventArgs e)
        {
            if (searchBackgroundWorker.IsBusy)
            {
                // The flag is set before CancelAsync so the completion handler's CanSearch does
                // not chain a new search.
                searchCancelled = true;
                searchBackgroundWorker.CancelAsync();
            }

            if (downloadBackgroundWorker.IsBusy)
            {
                // The cancel request reaches the server through the Cancel flag set in the
                // progress handlers.
                downloadBackgroundWorker.CancelAsync();
            }
        }
        private void limitStationsNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // A raised limit resumes a search that stopped at the old limit.
            if (CanSearch())
            {
                DoSearchAsync();
            }
        }

        private void limitDistanceNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (CanSearch())
            {
                DoSearchAsync();
            }
        }
        
        private void limitStationsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            limitStationsNumericUpDown.Enabled = limitStationsRadioButton.Checked;
            // CheckedChanged fires for both radio buttons, so only the newly checked one starts a
            // search.
            if (limitStationsRadioButton.Checked && CanSearch())
            {
                DoSearchAsync();
            }
        }

        private void limitDistanceRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            limitDistanceNumericUpDown.Enabled = limitDistanceRadioButton.Checked;
            if (limitDistanceRadioButton.Checked && CanSearch())
            {
                DoSearchAsync();
            }
        }
        #endregion

        private void stationsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Download is allowed only with exactly one row selected and no download running.
            downloadButton.Enabled = CanDownload();
        }

        #region LoadForm

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The servers outlive the form, so its handlers are removed from each of them.
                foreach (WebRawDataServer server in network.Servers)
                {
                    server.QueryingFile -= OnQueryingFile;
                    server.QueryingFileError -= OnQueryingFileError;
                    server.DownloadingFile -= OnDownloadingFile;
                    server.DownloadingFileError -= OnDownloadingFileError;
                    server.RenderingFile -= OnRenderingFile;
                    server.RenderingFileError -= OnRenderingFileError;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebRawDataDownloadForm));
            this.stationsListView = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.stationColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.distanceColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.samplingColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.serverColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.commentColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.downloadButton = new DevComponents.DotNetBar.ButtonX();
            this.cancelButton = new DevComponents.DotNetBar.ButtonX();
            this.searchBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.downloadBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new DevComponents.DotNetBar.Controls.ProgressBarX();
            this.statusLabel = new DevComponents.DotNetBar.LabelX();
            this.stationsUnitLabel = new DevComponents.DotNetBar.LabelX();
            this.limitDistanceUnitLabel = new DevComponents.DotNetBar.LabelX();
            this.limitDistanceRadioButton = new System.Windows.Forms.RadioButton();
            this.limitStationsRadioButton = new System.Windows.Forms.RadioButton();
            this.limitDistanceNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.limitStationsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.limitSearchLabel = new DevComponents.DotNetBar.LabelX();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.helpLabel = new DevComponents.DotNetBar.LabelX();
            this.foundStationsLabel = new DevComponents.DotNetBar.LabelX();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.limitDistanceNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.limitStationsNumericUpDown)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // stationsListView
            // 
            resources.ApplyResources(this.stationsListView, "stationsListView");
            this.stationsListView.Border.Class = "ListViewBorder";
            this.stationsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.stationColumnHeader,
            this.distanceColumnHeader,
            this.samplingColumnHeader,
            this.serverColumnHeader,
            this.commentColumnHeader});
            this.stationsListView.FullRowSelect = true;
            this.stationsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.stationsListView.MultiSelect = false;
            this.stationsListView.Name = "stationsListView";
            this.stationsListView.UseCompatibleStateImageBehavior = false;
            this.stationsListView.View = System.Windows.Forms.View.Details;
            this.stationsListView.SelectedIndexChanged += new System.EventHandler(this.stationsListView_SelectedIndexChanged);
            // 
            // stationColumnHeader
            // 
            resources.ApplyResources(this.stationColumnHeader, "stationColumnHeader");
            // 
            // distanceColumnHeader
            // 
            resources.ApplyResources(this.distanceColumnHeader, "distanceColumnHeader");
            // 
            // samplingColumnHeader
            // 
            resources.ApplyResources(this.samplingColumnHeader, "samplingColumnHeader");
            // 
            // serverColumnHeader
            // 
            resources.ApplyResources(this.serverColumnHeader, "serverColumnHeader");
            // 
            // commentColumnHeader
            // 
            resources.ApplyResources(this.commentColumnHeader, "commentColumnHeader");
            // 
            // downloadButton
            // 
            this.downloadButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.downloadButton, "downloadButton");
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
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
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // stationsUnitLabel
            // 
            resources.ApplyResources(this.stationsUnitLabel, "stationsUnitLabel");
            this.stationsUnitLabel.Name = "stationsUnitLabel";
            // 
            // limitDistanceUnitLabel
            // 
            resources.ApplyResources(this.limitDistanceUnitLabel, "limitDistanceUnitLabel");
            this.limitDistanceUnitLabel.Name = "limitDistanceUnitLabel";
            // 
            // limitDistanceRadioButton
            // 
            resources.ApplyResources(this.limitDistanceRadioButton, "limitDistanceRadioButton");
            this.limitDistanceRadioButton.Name = "limitDistanceRadioButton";
            this.limitDistanceRadioButton.TabStop = true;
            this.limitDistanceRadioButton.UseVisualStyleBackColor = true;
            this.limitDistanceRadioButton.CheckedChanged += new System.EventHandler(this.limitDistanceRadioButton_CheckedChanged);
            // 
            // limitStationsRadioButton
            // 
            resources.ApplyResources(this.limitStationsRadioButton, "limitStationsRadioButton");
            this.limitStationsRadioButton.Checked = true;
            this.limitStationsRadioButton.Name = "limitStationsRadioButton";
            this.limitStationsRadioButton.TabStop = true;
            this.limitStationsRadioButton.UseVisualStyleBackColor = true;
            this.limitStationsRadioButton.CheckedChanged += new System.EventHandler(this.limitStationsRadioButton_CheckedChanged);
            // 
            // limitDistanceNumericUpDown
            // 
            resources.ApplyResources(this.limitDistanceNumericUpDown, "limitDistanceNumericUpDown");
            this.limitDistanceNumericUpDown.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.limitDistanceNumericUpDown.Name = "limitDistanceNumericUpDown";
            this.limitDistanceNumericUpDown.ValueChanged += new System.EventHandler(this.limitDistanceNumericUpDown_ValueChanged);
            // 
            // limitStationsNumericUpDown
            // 
            resources.ApplyResources(this.limitStationsNumericUpDown, "limitStationsNumericUpDown");
            this.limitStationsNumericUpDown.Name = "limitStationsNumericUpDown";
            this.limitStationsNumericUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.limitStationsNumericUpDown.ValueChanged += new System.EventHandler(this.limitStationsNumericUpDown_ValueChanged);
            // 
            // limitSearchLabel
            // 
            resources.ApplyResources(this.limitSearchLabel, "limitSearchLabel");
            this.limitSearchLabel.Name = "limitSearchLabel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.helpLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.foundStationsLabel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // helpLabel
            // 
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.Name = "helpLabel";
            // 
            // foundStationsLabel
            // 
            resources.ApplyResources(this.foundStationsLabel, "foundStationsLabel");
            this.foundStationsLabel.Name = "foundStationsLabel";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel3, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.limitDistanceRadioButton);
            this.panel1.Controls.Add(this.limitDistanceUnitLabel);
            this.panel1.Controls.Add(this.limitStationsRadioButton);
            this.panel1.Controls.Add(this.limitDistanceNumericUpDown);
            this.panel1.Controls.Add(this.stationsUnitLabel);
            this.panel1.Controls.Add(this.limitStationsNumericUpDown);
            this.panel1.Name = "panel1";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.limitSearchLabel);
            this.panel3.Name = "panel3";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.cancelButton, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.downloadButton, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // WebRawDataDownloadForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.stationsListView);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WebRawDataDownloadForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WebRawDataDownloadForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.limitDistanceNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.limitStationsNumericUpDown)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
