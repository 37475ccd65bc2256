/*
 * Lists measurement file records from the shared MeasurementFileDB.InfoList in a bindable list
 * view, filters them by text and sorts them by the clicked column. It acts on the selected rows by
 * passing their paths to OnOpenFileClick, opening matching PDFs, showing a file in Explorer or
 * uploading to cloud storage. Items maps selected row indices to records through
 * displayedInfoList, which btFind_Click rebuilds. A change notification from the database list
 * reruns that filter, so the view follows the data. The sort column and order are static on
 * MeasurmentFileInfo, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using BelnoRo.Logic.Measurement.Results;
using BelnoRo.Core.Helpers;
using BelnoRo.Logic.Preferences;
using BelnoRo.UI.Storage;
using BelnoRo.Core;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Windows;

namespace BelnoRo.UI.Measurements
{
    public partial class MeasurementFileListControl : UserControl
    {
        #region constructor

        public MeasurementFileListControl()
        {
            this.InitializeComponent();

            this.btTestBatchPlugin.Visible = NetworkDetector.RunningAtHome && false;

            // The handler returns early once the control is disposed, since the static list can
            // still raise the event afterwards.
            MeasurementFileDB.InfoList.PropertyChanged += this.InfoList_PropertyChanged;

            // Until btFind_Click first runs, displayedInfoList is null and Items indexes this full
            // list.
            this.measurmentFileInfoBindingSource.DataSource = MeasurementFileDB.InfoList.InfoList;
            this.measurementListView.FullRowSelect = true;
            // Called once with no selection, so every selection-dependent button starts disabled.
            this.measurementListView_SelectedIndexChanged(null, EventArgs.Empty);
        }

        private void InfoList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.IsDisposed) { return; }

            // Reruns the current text filter so the displayed rows and displayedInfoList are
            // rebuilt from the changed data.
            this.btFind_Click(null, EventArgs.Empty);
        }

        #endregion

        #region list view events

        private void measurementListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // A string Tag on the column names the sort key, as with TesterChannel. Otherwise the
            // header text is used.
            var name = (this.measurementListView.Columns[e.Column].Tag as string) ?? this.measurementListView.Columns[e.Column].Text;
            // Clicking the same column again flips the order. A different column starts with
            // SortOrder false.
            if (MeasurmentFileInfo.SortColum == name)
                MeasurmentFileInfo.SortOrder = !MeasurmentFileInfo.SortOrder;
            else
                MeasurmentFileInfo.SortOrder = false;
            MeasurmentFileInfo.SortColum = name;

            MeasurementFileDB.InfoList.Sort();
            this.measurmentFileInfoBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Re-sorts and rebinds whenever visibility changes, so a shown list reflects the current
        /// sort settings.
        /// </summary>
        private void MeasurementFileListControl_VisibleChanged(object sender, EventArgs e)
        {
            MeasurementFileDB.InfoList.Sort();
            this.measurmentFileInfoBindingSource.ResetBindings(false);
        }

        #endregion

        #region selection

        private void measurementListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Open, PDF, upload and test buttons need at least one selected row. Show in folder
            // needs exactly one, because Explorer selects a single path.
            this.btOpenPDF.Enabled = btOpenMeasurement.Enabled = btTestBatchPlugin.Enabled = measurementListView.SelectedItems.Count > 0;
            this.btUpload.Enabled = measurementListView.SelectedItems.Count > 0;
            this.btShowInFolder.Enabled = measurementListView.SelectedItems.Count == 1;
        }

        private void measurementListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.openSelectedMeasurement();
        }

        #endregion

        #region open file buttons

        private void btOpenMeasurement_Click(object sender, EventArgs e)
        {
            this.openSelectedMeasurement();
        }
        private void openSelectedMeasurement()
        {
            if (!this.Items.Any())
                return;

            // Passes the paths of all selected rows. If no callback is attached, nothing happens.
            var itemPaths = this.Items.Select(i => i.FilePath).ToArray();
            this.OnOpenFileClick?.Invoke(itemPaths);
        }

        private void btOpenPDF_Click(object sender, EventArgs e)
        {
            this.openSelectedPDF();
        }

        private void openSelectedPDF()
        {
            if (!this.Items.Any())
                return;

            // The PDF path replaces ".bctdata" with ".pdf", so "a.bctdata" becomes "a.pdf". Each
            // file is opened on its own, so one failure does not stop the rest.
            this.Items.Select(i => i.FilePath.Replace(".bctdata", ".pdf")).ToList().ForEach(f =>
            {
                try
                {
                    Process.Start(f);
                }
                catch (Exception ex)
                {
                    // A Win32 file-not-found error is not logged, but any other failure is. The
                    // message box is shown in both cases.
                    var c = ex as System.ComponentModel.Win32Exception;
                    if (c == null || !c.IsErrorCode(Win32ErrorCodes.ERROR_FILE_NOT_FOUND))
                        Logger.Log(Source.GUI, ex, "Failed to open PDF file");
                    MessageBox.Show("Failed to open the PDF document\r\n\r\nException: " + ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        private void btShowInFolder_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Selected != null)
                {
                    // The /select switch with the quoted path opens the containing folder and
                    // highlights the file.
                    Process.Start("explorer.exe", "/select,\"" + this.Selected.FilePath + "\"");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Source.GUI, ex, "Failed to show the file in explorer");
                MessageBox.Show("Failed to show the file in it's folder\r\n\r\nException: " + ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btUpload_Click(object sender, EventArgs e)
        {
            if (!this.Items.Any())
                return;

            var files = this.Items.ToArray();
            // Passes the manufacturer only when every selected file shares it. "X","X" gives "X",
            // while "X","Y" gives "".
            var manufacturer = files.All(i => i.Manufacturer == files[0].Manufacturer) ? files[0].Manufacturer : "";

            CloudStorageHandler.Upload(this.ParentForm, manufacturer, files.Select(f => f.FilePath).ToArray());
        }

        private void btOpenResultFolder_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Settings.Current.AnalysisResultsFolder);
            }
            catch (Exception ex)
            {
                Logger.Log(Source.GUI, ex, "Failed to open the result folder");
                MessageBox.Show("Failed to open the result folder\r\n\r\nException: " + ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        #endregion

        #region local

        /// <summary>
        /// Holds the exact list bound to the view, so row indices map into it.
        /// </summary>
        private List<MeasurmentFileInfo> displayedInfoList;

        private MeasurmentFileInfo Selected
        {
            get
            {
                // Null when nothing is selected.
                return this.Items.FirstOrDefault();
            }
        }

        private IEnumerable<MeasurmentFileInfo> Items
        {
            get
            {
                // Row index i must point to the same record in the view's data source, which is
                // why btFind_Click sets both lists together.
                return measurementListView.SelectedIndices.Cast<int>().Select(i => this.displayedInfoList != null ? this.displayedInfoList[i] : MeasurementFileDB.InfoList.InfoList[i]);
            }
        }

        #endregion

        #region FindLimitedItems

        private void btFind_Click(object sender, EventArgs e)
        {
            this.measurementListView.BeginUpdate();

            // An empty or whitespace filter keeps every record.
            var filteredInfoList = MeasurementFileDB.InfoList.InfoList.ToList();

            if (!string.IsNullOrWhiteSpace(this.txtFilterText.Text))
            {
                // A record is kept if the text appears in any of the four fields.
                filteredInfoList = MeasurementFileDB.InfoList.InfoList.Where(m =>
                        m.BatterySerial.SafeContains(this.txtFilterText.Text)
                        || m.CustomerName.SafeContains(this.txtFilterText.Text)
                        || m.DealerName.SafeContains(this.txtFilterText.Text)
                        || m.Manufacturer.SafeContains(this.txtFilterText.Text)
                    ).ToList();
            }

            // List.Sort uses the default comparer of MeasurmentFileInfo.
            filteredInfoList.Sort();
            this.measurementListView.DataSource = filteredInfoList;
            // Set right after the DataSource so that Items and the visible rows stay aligned.
            this.displayedInfoList = filteredInfoList;

            this.measurmentFileInfoBindingSource.ResetBindings(false);
            this.Invalidate();
            this.measurementListView.SetDataBinding();
            // BeginUpdate and EndUpdate wrap the rebuild, so the view redraws once.
            this.measurementListView.EndUpdate();
        }

        private void txtFilterText_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as the Find button.
            if (e.KeyCode == Keys.Return)
                this.btFind_Click(null, EventArgs.Empty);
        }
        #endregion

        #region event

        /// <summary>
        /// The owner supplies this callback. It receives the full paths of the selected files.
        /// </summary>
        internal delegate void OpenFileClick(string[] fileList);
        internal OpenFileClick OnOpenFileClick;
        #endregion
        #region batchplugin
        private IAsyncResult _propertyChangeUpdate;
        private void btTestBatchPlugin_Click(object sender, EventArgs e)
        {
        }
        #endregion
    }

}
