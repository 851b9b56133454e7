namespace MixConfigurator
{
    partial class MainWindow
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Modbus RS485");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Modbus TCP");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("BACnet MSTP");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("BACnet IP");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("USB");
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.newConfigurationButton = new System.Windows.Forms.ToolStripButton();
            this.saveConfigurationButton = new System.Windows.Forms.ToolStripButton();
            this.loadConfigurationButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.configurePortButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.downloadFirmwareButton = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.addModuleButton = new System.Windows.Forms.ToolStripButton();
            this.findModulesButton = new System.Windows.Forms.ToolStripButton();
            this.deviceTreeView = new System.Windows.Forms.TreeView();
            this.bw_BACnetMSTP = new System.ComponentModel.BackgroundWorker();
            this.bw_BACnetIP = new System.ComponentModel.BackgroundWorker();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newConfigurationButton,
            this.saveConfigurationButton,
            this.loadConfigurationButton,
            this.toolStripSeparator1,
            this.configurePortButton,
            this.toolStripButton1,
            this.downloadFirmwareButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1102, 33);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // newConfigurationButton
            // 
            this.newConfigurationButton.Image = ((System.Drawing.Image)(resources.GetObject("newConfigurationButton.Image")));
            this.newConfigurationButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.newConfigurationButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newConfigurationButton.Name = "newConfigurationButton";
            this.newConfigurationButton.Size = new System.Drawing.Size(136, 30);
            this.newConfigurationButton.Text = "New Configuration";
            this.newConfigurationButton.Click += new System.EventHandler(this.newConfigurationButton_Click);
            // 
            // saveConfigurationButton
            // 
            this.saveConfigurationButton.Image = ((System.Drawing.Image)(resources.GetObject("saveConfigurationButton.Image")));
            this.saveConfigurationButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveConfigurationButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveConfigurationButton.Name = "saveConfigurationButton";
            this.saveConfigurationButton.Size = new System.Drawing.Size(134, 30);
            this.saveConfigurationButton.Text = "Save Configuration";
            this.saveConfigurationButton.Click += new System.EventHandler(this.saveConfigurationButton_Click);
            // 
            // loadConfigurationButton
            // 
            this.loadConfigurationButton.Image = ((System.Drawing.Image)(resources.GetObject("loadConfigurationButton.Image")));
            this.loadConfigurationButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.loadConfigurationButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.loadConfigurationButton.Name = "loadConfigurationButton";
            this.loadConfigurationButton.Size = new System.Drawing.Size(144, 30);
            this.loadConfigurationButton.Text = "Load Configuration";
            this.loadConfigurationButton.Click += new System.EventHandler(this.loadConfigurationButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 33);
            // 
            // configurePortButton
            // 
            this.configurePortButton.Image = ((System.Drawing.Image)(resources.GetObject("configurePortButton.Image")));
            this.configurePortButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.configurePortButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.configurePortButton.Name = "configurePortButton";
            this.configurePortButton.Size = new System.Drawing.Size(151, 30);
            this.configurePortButton.Text = "Configure connection";
            this.configurePortButton.Click += new System.EventHandler(this.configurePortButton_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripButton1.Size = new System.Drawing.Size(69, 30);
            this.toolStripButton1.Text = "Contact";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // downloadFirmwareButton
            // 
            this.downloadFirmwareButton.Image = ((System.Drawing.Image)(resources.GetObject("downloadFirmwareButton.Image")));
            this.downloadFirmwareButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.downloadFirmwareButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.downloadFirmwareButton.Name = "downloadFirmwareButton";
            this.downloadFirmwareButton.Size = new System.Drawing.Size(186, 30);
            this.downloadFirmwareButton.Text = "Download newest firmwares";
            this.downloadFirmwareButton.Click += new System.EventHandler(this.downloadFirmwareButton_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 627);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1102, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(228, 16);
            this.toolStripProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 33);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("splitContainer1.Panel2.BackgroundImage")));
            this.splitContainer1.Panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.splitContainer1.Size = new System.Drawing.Size(1102, 594);
            this.splitContainer1.SplitterDistance = 234;
            this.splitContainer1.TabIndex = 3;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            this.splitContainer1.SizeChanged += new System.EventHandler(this.splitContainer1_SizeChanged);
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.toolStrip2);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.AccessibleName = "LeftSide";
            this.splitContainer2.Panel2.Controls.Add(this.deviceTreeView);
            this.splitContainer2.Size = new System.Drawing.Size(234, 594);
            this.splitContainer2.SplitterDistance = 27;
            this.splitContainer2.TabIndex = 0;
            // 
            // toolStrip2
            // 
            this.toolStrip2.AutoSize = false;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addModuleButton,
            this.findModulesButton});
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(234, 31);
            this.toolStrip2.TabIndex = 0;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // addModuleButton
            // 
            this.addModuleButton.Image = ((System.Drawing.Image)(resources.GetObject("addModuleButton.Image")));
            this.addModuleButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.addModuleButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addModuleButton.Name = "addModuleButton";
            this.addModuleButton.Size = new System.Drawing.Size(91, 28);
            this.addModuleButton.Text = "Add Device";
            this.addModuleButton.Click += new System.EventHandler(this.addModuleButton_Click);
            // 
            // findModulesButton
            // 
            this.findModulesButton.Image = ((System.Drawing.Image)(resources.GetObject("findModulesButton.Image")));
            this.findModulesButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.findModulesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.findModulesButton.Name = "findModulesButton";
            this.findModulesButton.Size = new System.Drawing.Size(123, 28);
            this.findModulesButton.Text = "Discover Devices";
            this.findModulesButton.Click += new System.EventHandler(this.findModulesButton_Click);
            // 
            // deviceTreeView
            // 
            this.deviceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceTreeView.Location = new System.Drawing.Point(0, 0);
            this.deviceTreeView.Name = "deviceTreeView";
            treeNode1.Name = "COM";
            treeNode1.Text = "Modbus RS485";
            treeNode2.Name = "TCP";
            treeNode2.Text = "Modbus TCP";
            treeNode3.Name = "BACnetMSTP";
            treeNode3.Text = "BACnet MSTP";
            treeNode4.Name = "BACnetIP";
            treeNode4.Text = "BACnet IP";
            treeNode5.Name = "USB";
            treeNode5.Text = "USB";
            this.deviceTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5});
            this.deviceTreeView.ShowPlusMinus = false;
            this.deviceTreeView.Size = new System.Drawing.Size(234, 563);
            this.deviceTreeView.TabIndex = 0;
            // 
            // bw_BACnetMSTP
            // 
            this.bw_BACnetMSTP.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_BACnetMSTP_DoWork);
            // 
            // bw_BACnetIP
            // 
            this.bw_BACnetIP.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_BACnetIP_DoWork);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1102, 649);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainWindow";
            this.Text = "eldaLio Configurator";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton configurePortButton;
        private System.Windows.Forms.ToolStripButton addModuleButton;
        private System.Windows.Forms.ToolStripButton findModulesButton;
        private System.Windows.Forms.TreeView deviceTreeView;
        public System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripButton downloadFirmwareButton;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton newConfigurationButton;
        private System.Windows.Forms.ToolStripButton saveConfigurationButton;
        private System.Windows.Forms.ToolStripButton loadConfigurationButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.ComponentModel.BackgroundWorker bw_BACnetMSTP;
        private System.ComponentModel.BackgroundWorker bw_BACnetIP;
    }
}
