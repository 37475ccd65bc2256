namespace BelnoRo.UI.Measurements
{
    partial class MeasurementFileListControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementFileListControl));
            this.measurmentFileInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.btOpenMeasurement = new System.Windows.Forms.Button();
            this.btOpenPDF = new System.Windows.Forms.Button();
            this.btOpenResultFolder = new System.Windows.Forms.Button();
            this.btShowInFolder = new System.Windows.Forms.Button();
            this.btUpload = new System.Windows.Forms.Button();
            this.uploadImageFile = new System.Windows.Forms.ImageList(this.components);
            this.measurementListView = new BindableListView();
            this.TesterChannel = new System.Windows.Forms.ColumnHeader();
            this.lbFilterResults = new System.Windows.Forms.Label();
            this.txtFilterText = new System.Windows.Forms.TextBox();
            this.btFind = new System.Windows.Forms.Button();
            this.btTestBatchPlugin = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.measurmentFileInfoBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // measurmentFileInfoBindingSource
            // 
            this.measurmentFileInfoBindingSource.DataSource = typeof(BelnoRo.Logic.Measurement.Results.MeasurmentFileInfo);
            // 
            // btOpenMeasurement
            // 
            this.btOpenMeasurement.Image = global::BelnoRo.Properties.Resources.OpenSelectedItemHS;
            resources.ApplyResources(this.btOpenMeasurement, "btOpenMeasurement");
            this.btOpenMeasurement.Name = "btOpenMeasurement";
            this.btOpenMeasurement.UseVisualStyleBackColor = true;
            this.btOpenMeasurement.Click += new System.EventHandler(this.btOpenMeasurement_Click);
            // 
            // btOpenPDF
            // 
            this.btOpenPDF.Image = global::BelnoRo.Properties.Resources.pdf;
            resources.ApplyResources(this.btOpenPDF, "btOpenPDF");
            this.btOpenPDF.Name = "btOpenPDF";
            this.btOpenPDF.UseVisualStyleBackColor = true;
            this.btOpenPDF.Click += new System.EventHandler(this.btOpenPDF_Click);
            // 
            // btOpenResultFolder
            // 
            resources.ApplyResources(this.btOpenResultFolder, "btOpenResultFolder");
            this.btOpenResultFolder.Image = global::BelnoRo.Properties.Resources.Find_VS;
            this.btOpenResultFolder.Name = "btOpenResultFolder";
            this.btOpenResultFolder.UseVisualStyleBackColor = true;
            this.btOpenResultFolder.Click += new System.EventHandler(this.btOpenResultFolder_Click);
            // 
            // btShowInFolder
            // 
            this.btShowInFolder.Image = global::BelnoRo.Properties.Resources.SelDocumentHS;
            resources.ApplyResources(this.btShowInFolder, "btShowInFolder");
            this.btShowInFolder.Name = "btShowInFolder";
            this.btShowInFolder.UseVisualStyleBackColor = true;
            this.btShowInFolder.Click += new System.EventHandler(this.btShowInFolder_Click);
            // 
            // btUpload
            // 
            resources.ApplyResources(this.btUpload, "btUpload");
            this.btUpload.ImageList = this.uploadImageFile;
            this.btUpload.Name = "btUpload";
            this.btUpload.UseVisualStyleBackColor = true;
            this.btUpload.Click += new System.EventHandler(this.btUpload_Click);
            // 
            // uploadImageFile
            // 
            this.uploadImageFile.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("uploadImageFile.ImageStream")));
            this.uploadImageFile.TransparentColor = System.Drawing.Color.Transparent;
            this.uploadImageFile.Images.SetKeyName(0, "Network_ConnectTo.png");
            // 
            // measurementListView
            // 
            resources.ApplyResources(this.measurementListView, "measurementListView");
            this.measurementListView.DataMember = null;
            this.measurementListView.DataSource = this.measurmentFileInfoBindingSource;
            this.measurementListView.Name = "measurementListView";
            this.measurementListView.UseCompatibleStateImageBehavior = false;
            this.measurementListView.View = System.Windows.Forms.View.Details;
            this.measurementListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.measurementListView_ColumnClick);
            this.measurementListView.SelectedIndexChanged += new System.EventHandler(this.measurementListView_SelectedIndexChanged);
            this.measurementListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.measurementListView_MouseDoubleClick);
            // 
            // TesterChannel
            // 
            resources.ApplyResources(this.TesterChannel, "TesterChannel");
            this.TesterChannel.Tag = "TesterChannel";
            // 
            // lbFilterResults
            // 
            resources.ApplyResources(this.lbFilterResults, "lbFilterResults");
            this.lbFilterResults.Name = "lbFilterResults";
            // 
            // txtFilterText
            // 
            resources.ApplyResources(this.txtFilterText, "txtFilterText");
            this.txtFilterText.Name = "txtFilterText";
            this.txtFilterText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFilterText_KeyDown);
            // 
            // btFind
            // 
            this.btFind.Image = global::BelnoRo.Properties.Resources.Find_VS;
            resources.ApplyResources(this.btFind, "btFind");
            this.btFind.Name = "btFind";
            this.btFind.UseVisualStyleBackColor = true;
            this.btFind.Click += new System.EventHandler(this.btFind_Click);
            // 
            // btTestBatchPlugin
            // 
            resources.ApplyResources(this.btTestBatchPlugin, "btTestBatchPlugin");
            this.btTestBatchPlugin.Name = "btTestBatchPlugin";
            this.btTestBatchPlugin.UseVisualStyleBackColor = true;
            this.btTestBatchPlugin.Click += new System.EventHandler(this.btTestBatchPlugin_Click);
            // 
            // MeasurementFileListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btTestBatchPlugin);
            this.Controls.Add(this.btFind);
            this.Controls.Add(this.txtFilterText);
            this.Controls.Add(this.lbFilterResults);
            this.Controls.Add(this.btUpload);
            this.Controls.Add(this.btShowInFolder);
            this.Controls.Add(this.btOpenResultFolder);
            this.Controls.Add(this.btOpenPDF);
            this.Controls.Add(this.btOpenMeasurement);
            this.Controls.Add(this.measurementListView);
            this.Name = "MeasurementFileListControl";
            this.VisibleChanged += new System.EventHandler(this.MeasurementFileListControl_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.measurmentFileInfoBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private BindableListView measurementListView;
        private System.Windows.Forms.BindingSource measurmentFileInfoBindingSource;
        private System.Windows.Forms.Button btOpenMeasurement;
        private System.Windows.Forms.Button btOpenPDF;
        private System.Windows.Forms.Button btOpenResultFolder;
        private System.Windows.Forms.Button btShowInFolder;
        private System.Windows.Forms.Button btUpload;
        private System.Windows.Forms.ImageList uploadImageFile;
        private System.Windows.Forms.ColumnHeader TesterChannel;
        private System.Windows.Forms.Label lbFilterResults;
        private System.Windows.Forms.TextBox txtFilterText;
        private System.Windows.Forms.Button btFind;
        private System.Windows.Forms.Button btTestBatchPlugin;
    }
}
