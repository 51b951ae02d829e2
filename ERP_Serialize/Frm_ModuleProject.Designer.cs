namespace ERP_Serialize
{
    partial class Frm_ModuleProject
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            this.txtProjectName = new Telerik.WinControls.UI.RadTextBox();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.gvModuleList = new Telerik.WinControls.UI.RadGridView();
            this.ddlApps = new Telerik.WinControls.UI.RadDropDownList();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.btnSave = new Telerik.WinControls.UI.RadButton();
            this.btnClose = new Telerik.WinControls.UI.RadButton();
            this.lbCS = new System.Windows.Forms.LinkLabel();
            this.lbDeploy = new System.Windows.Forms.LinkLabel();
            this.radLabel4 = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProjectName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvModuleList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvModuleList.MasterTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlApps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radLabel2
            // 
            this.radLabel2.BackColor = System.Drawing.Color.Transparent;
            this.radLabel2.Location = new System.Drawing.Point(12, 39);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new System.Drawing.Size(96, 18);
            this.radLabel2.TabIndex = 3;
            this.radLabel2.Text = "Application Name";
            // 
            // txtProjectName
            // 
            this.txtProjectName.Location = new System.Drawing.Point(134, 12);
            this.txtProjectName.Name = "txtProjectName";
            this.txtProjectName.Size = new System.Drawing.Size(271, 20);
            this.txtProjectName.TabIndex = 18;
            this.txtProjectName.TabStop = false;
            // 
            // radLabel1
            // 
            this.radLabel1.BackColor = System.Drawing.Color.Transparent;
            this.radLabel1.Location = new System.Drawing.Point(12, 12);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(74, 18);
            this.radLabel1.TabIndex = 17;
            this.radLabel1.Text = "Project Name";
            this.radLabel1.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            // 
            // gvModuleList
            // 
            this.gvModuleList.Location = new System.Drawing.Point(134, 73);
            this.gvModuleList.MasterTemplate.AllowDragToGroup = false;
            this.gvModuleList.Name = "gvModuleList";
            this.gvModuleList.ShowGroupPanel = false;
            this.gvModuleList.Size = new System.Drawing.Size(500, 223);
            this.gvModuleList.TabIndex = 19;
            this.gvModuleList.Text = "radGridView1";
            this.gvModuleList.CellBeginEdit += new Telerik.WinControls.UI.GridViewCellCancelEventHandler(this.gvModuleList_CellBeginEdit);
            this.gvModuleList.CellValueChanged += new Telerik.WinControls.UI.GridViewCellEventHandler(this.gvModuleList_CellValueChanged);
            // 
            // ddlApps
            // 
            this.ddlApps.DropDownAnimationEnabled = true;
            this.ddlApps.DropDownStyle = Telerik.WinControls.RadDropDownStyle.DropDownList;
            this.ddlApps.Location = new System.Drawing.Point(134, 39);
            this.ddlApps.Name = "ddlApps";
            this.ddlApps.ShowImageInEditorArea = true;
            this.ddlApps.Size = new System.Drawing.Size(271, 20);
            this.ddlApps.TabIndex = 20;
            this.ddlApps.Text = "radDropDownList1";
            // 
            // radLabel3
            // 
            this.radLabel3.BackColor = System.Drawing.Color.Transparent;
            this.radLabel3.Location = new System.Drawing.Point(12, 73);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Size = new System.Drawing.Size(65, 18);
            this.radLabel3.TabIndex = 21;
            this.radLabel3.Text = "Module List";
            this.radLabel3.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(134, 360);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(130, 24);
            this.btnSave.TabIndex = 22;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(275, 360);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(130, 24);
            this.btnClose.TabIndex = 23;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lbCS
            // 
            this.lbCS.AutoSize = true;
            this.lbCS.Location = new System.Drawing.Point(236, 331);
            this.lbCS.Name = "lbCS";
            this.lbCS.Size = new System.Drawing.Size(174, 13);
            this.lbCS.TabIndex = 31;
            this.lbCS.TabStop = true;
            this.lbCS.Text = "Change Database Configuration";
            this.lbCS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbCS_LinkClicked);
            // 
            // lbDeploy
            // 
            this.lbDeploy.AutoSize = true;
            this.lbDeploy.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lbDeploy.Location = new System.Drawing.Point(135, 331);
            this.lbDeploy.Name = "lbDeploy";
            this.lbDeploy.Size = new System.Drawing.Size(81, 13);
            this.lbDeploy.TabIndex = 30;
            this.lbDeploy.TabStop = true;
            this.lbDeploy.Text = "Deploy Project";
            this.lbDeploy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbDeploy_LinkClicked);
            // 
            // radLabel4
            // 
            this.radLabel4.BackColor = System.Drawing.Color.Transparent;
            this.radLabel4.Location = new System.Drawing.Point(134, 302);
            this.radLabel4.Name = "radLabel4";
            this.radLabel4.Size = new System.Drawing.Size(300, 18);
            this.radLabel4.TabIndex = 32;
            this.radLabel4.Text = "Note - Click [Module Name] column to enter new Modules";
            this.radLabel4.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Frm_ModuleProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(657, 403);
            this.Controls.Add(this.radLabel4);
            this.Controls.Add(this.lbCS);
            this.Controls.Add(this.lbDeploy);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.radLabel3);
            this.Controls.Add(this.ddlApps);
            this.Controls.Add(this.txtProjectName);
            this.Controls.Add(this.radLabel1);
            this.Controls.Add(this.radLabel2);
            this.Controls.Add(this.gvModuleList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Frm_ModuleProject";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Module Project";
            this.Load += new System.EventHandler(this.frm_ModuleProject_Load);
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProjectName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvModuleList.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvModuleList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlApps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Telerik.WinControls.UI.RadLabel radLabel2;
        private Telerik.WinControls.UI.RadTextBox txtProjectName;
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private Telerik.WinControls.UI.RadGridView gvModuleList;
        private Telerik.WinControls.UI.RadDropDownList ddlApps;
        private Telerik.WinControls.UI.RadLabel radLabel3;
        private Telerik.WinControls.UI.RadButton btnSave;
        private Telerik.WinControls.UI.RadButton btnClose;
        private System.Windows.Forms.LinkLabel lbCS;
        private System.Windows.Forms.LinkLabel lbDeploy;
        private Telerik.WinControls.UI.RadLabel radLabel4;
    }
}
