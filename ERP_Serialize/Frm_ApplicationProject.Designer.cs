namespace ERP_Serialize
{
    partial class Frm_ApplicationProject
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            this.txtProjectName = new Telerik.WinControls.UI.RadTextBox();
            this.lblDatabase = new Telerik.WinControls.UI.RadLabel();
            this.txtAppCode = new Telerik.WinControls.UI.RadTextBox();
            this.txtAppName = new Telerik.WinControls.UI.RadTextBox();
            this.radLabel6 = new Telerik.WinControls.UI.RadLabel();
            this.btnClose = new Telerik.WinControls.UI.RadButton();
            this.btnSave = new Telerik.WinControls.UI.RadButton();
            this.lbDeploy = new System.Windows.Forms.LinkLabel();
            this.lbCS = new System.Windows.Forms.LinkLabel();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.txtDescription = new Telerik.WinControls.UI.RadTextBox();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.txtVersion = new Telerik.WinControls.UI.RadTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProjectName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAppCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAppName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radLabel2
            // 
            this.radLabel2.BackColor = System.Drawing.Color.Transparent;
            this.radLabel2.Location = new System.Drawing.Point(13, 15);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new System.Drawing.Size(74, 18);
            this.radLabel2.TabIndex = 3;
            this.radLabel2.Text = "Project Name";
            this.radLabel2.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
            // 
            // txtProjectName
            // 
            this.txtProjectName.Location = new System.Drawing.Point(134, 15);
            this.txtProjectName.Name = "txtProjectName";
            this.txtProjectName.Size = new System.Drawing.Size(271, 20);
            this.txtProjectName.TabIndex = 10;
            this.txtProjectName.TabStop = false;
            // 
            // lblDatabase
            // 
            this.lblDatabase.BackColor = System.Drawing.Color.Transparent;
            this.lblDatabase.Location = new System.Drawing.Point(13, 41);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(92, 18);
            this.lblDatabase.TabIndex = 12;
            this.lblDatabase.Text = "Application Code";
            // 
            // txtAppCode
            // 
            this.txtAppCode.Location = new System.Drawing.Point(134, 41);
            this.txtAppCode.Name = "txtAppCode";
            this.txtAppCode.Size = new System.Drawing.Size(271, 20);
            this.txtAppCode.TabIndex = 11;
            this.txtAppCode.TabStop = false;
            // 
            // txtAppName
            // 
            this.txtAppName.Location = new System.Drawing.Point(134, 67);
            this.txtAppName.Name = "txtAppName";
            this.txtAppName.Size = new System.Drawing.Size(271, 20);
            this.txtAppName.TabIndex = 14;
            this.txtAppName.TabStop = false;
            // 
            // radLabel6
            // 
            this.radLabel6.BackColor = System.Drawing.Color.Transparent;
            this.radLabel6.Location = new System.Drawing.Point(13, 67);
            this.radLabel6.Name = "radLabel6";
            this.radLabel6.Size = new System.Drawing.Size(96, 18);
            this.radLabel6.TabIndex = 13;
            this.radLabel6.Text = "Application Name";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(222, 215);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(130, 24);
            this.btnClose.TabIndex = 27;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(81, 215);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(130, 24);
            this.btnSave.TabIndex = 26;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // lbDeploy
            // 
            this.lbDeploy.AutoSize = true;
            this.lbDeploy.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lbDeploy.Location = new System.Drawing.Point(131, 180);
            this.lbDeploy.Name = "lbDeploy";
            this.lbDeploy.Size = new System.Drawing.Size(81, 13);
            this.lbDeploy.TabIndex = 28;
            this.lbDeploy.TabStop = true;
            this.lbDeploy.Text = "Deploy Project";
            this.lbDeploy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbDeploy_LinkClicked);
            // 
            // lbCS
            // 
            this.lbCS.AutoSize = true;
            this.lbCS.Location = new System.Drawing.Point(232, 180);
            this.lbCS.Name = "lbCS";
            this.lbCS.Size = new System.Drawing.Size(174, 13);
            this.lbCS.TabIndex = 29;
            this.lbCS.TabStop = true;
            this.lbCS.Text = "Change Database Configuration";
            this.lbCS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbCS_LinkClicked);
            // 
            // radLabel1
            // 
            this.radLabel1.BackColor = System.Drawing.Color.Transparent;
            this.radLabel1.Location = new System.Drawing.Point(13, 118);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(63, 18);
            this.radLabel1.TabIndex = 30;
            this.radLabel1.Text = "Description";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(135, 118);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.RootElement.StretchVertically = true;
            this.txtDescription.Size = new System.Drawing.Size(271, 54);
            this.txtDescription.TabIndex = 31;
            this.txtDescription.TabStop = false;
            // 
            // radLabel3
            // 
            this.radLabel3.BackColor = System.Drawing.Color.Transparent;
            this.radLabel3.Location = new System.Drawing.Point(13, 95);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Size = new System.Drawing.Size(44, 18);
            this.radLabel3.TabIndex = 33;
            this.radLabel3.Text = "Version";
            // 
            // txtVersion
            // 
            this.txtVersion.Location = new System.Drawing.Point(134, 93);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new System.Drawing.Size(90, 20);
            this.txtVersion.TabIndex = 34;
            this.txtVersion.TabStop = false;
            // 
            // Frm_ApplicationProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(432, 258);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.radLabel3);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.radLabel1);
            this.Controls.Add(this.lbCS);
            this.Controls.Add(this.lbDeploy);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtAppName);
            this.Controls.Add(this.radLabel6);
            this.Controls.Add(this.lblDatabase);
            this.Controls.Add(this.txtAppCode);
            this.Controls.Add(this.txtProjectName);
            this.Controls.Add(this.radLabel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Frm_ApplicationProject";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Application Project";
            this.Load += new System.EventHandler(this.frm_ApplicationProject_Load);
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtProjectName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAppCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAppName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Telerik.WinControls.UI.RadLabel radLabel2;
        private Telerik.WinControls.UI.RadTextBox txtProjectName;
        private Telerik.WinControls.UI.RadLabel lblDatabase;
        private Telerik.WinControls.UI.RadTextBox txtAppCode;
        private Telerik.WinControls.UI.RadTextBox txtAppName;
        private Telerik.WinControls.UI.RadLabel radLabel6;
        private Telerik.WinControls.UI.RadButton btnClose;
        private Telerik.WinControls.UI.RadButton btnSave;
        private System.Windows.Forms.LinkLabel lbDeploy;
        private System.Windows.Forms.LinkLabel lbCS;
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private Telerik.WinControls.UI.RadTextBox txtDescription;
        private Telerik.WinControls.UI.RadLabel radLabel3;
        private Telerik.WinControls.UI.RadTextBox txtVersion;
    }
}
