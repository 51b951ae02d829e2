namespace ERP_Serialize
{
    partial class DeployProjects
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

        private void InitializeComponent()
        {
            this.btnClose = new Telerik.WinControls.UI.RadButton();
            this.btnCreate = new Telerik.WinControls.UI.RadButton();
            this.txtPassword = new Telerik.WinControls.UI.RadTextBox();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.btnOpen = new Telerik.WinControls.UI.RadButton();
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.lbl2 = new Telerik.WinControls.UI.RadLabel();
            this.lbl1 = new Telerik.WinControls.UI.RadLabel();
            this.ddlProjects = new Telerik.WinControls.UI.RadDropDownList();
            this.lblPrjPath = new Telerik.WinControls.UI.RadLabel();
            this.lblFolderPath = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCreate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlProjects)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblPrjPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblFolderPath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnClose.Location = new System.Drawing.Point(269, 155);
            this.btnClose.Name = "btnClose";
            // 
            // 
            // 
            this.btnClose.RootElement.ControlBounds = new System.Drawing.Rectangle(269, 155, 130, 24);
            this.btnClose.Size = new System.Drawing.Size(130, 24);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnCreate
            // 
            this.btnCreate.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnCreate.Location = new System.Drawing.Point(124, 155);
            this.btnCreate.Name = "btnCreate";
            // 
            // 
            // 
            this.btnCreate.RootElement.ControlBounds = new System.Drawing.Rectangle(124, 155, 130, 24);
            this.btnCreate.Size = new System.Drawing.Size(130, 24);
            this.btnCreate.TabIndex = 0;
            this.btnCreate.Text = "Deploy Project";
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(126, 63);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(130, 20);
            this.txtPassword.TabIndex = 5;
            this.txtPassword.TabStop = false;
            this.txtPassword.Text = "1234";
            // 
            // radLabel3
            // 
            this.radLabel3.BackColor = System.Drawing.Color.Transparent;
            this.radLabel3.Location = new System.Drawing.Point(12, 63);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Size = new System.Drawing.Size(88, 18);
            this.radLabel3.TabIndex = 6;
            this.radLabel3.Text = "Password for zip";
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(126, 89);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(130, 24);
            this.btnOpen.TabIndex = 29;
            this.btnOpen.Text = "Get File";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // radLabel1
            // 
            this.radLabel1.BackColor = System.Drawing.Color.Transparent;
            this.radLabel1.Location = new System.Drawing.Point(12, 89);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(100, 18);
            this.radLabel1.TabIndex = 30;
            this.radLabel1.Text = "Other Folder Paths";
            // 
            // lbl2
            // 
            this.lbl2.BackColor = System.Drawing.Color.Transparent;
            this.lbl2.Location = new System.Drawing.Point(12, 116);
            this.lbl2.Name = "lbl2";
            this.lbl2.Size = new System.Drawing.Size(63, 18);
            this.lbl2.TabIndex = 31;
            this.lbl2.Text = "Folder Path";
            // 
            // lbl1
            // 
            this.lbl1.BackColor = System.Drawing.Color.Transparent;
            this.lbl1.Location = new System.Drawing.Point(12, 12);
            this.lbl1.Name = "lbl1";
            this.lbl1.Size = new System.Drawing.Size(92, 18);
            this.lbl1.TabIndex = 34;
            this.lbl1.Text = "Project File Path :";
            // 
            // ddlProjects
            // 
            this.ddlProjects.DropDownAnimationEnabled = true;
            this.ddlProjects.Location = new System.Drawing.Point(125, 36);
            this.ddlProjects.Name = "ddlProjects";
            this.ddlProjects.ShowImageInEditorArea = true;
            this.ddlProjects.Size = new System.Drawing.Size(226, 20);
            this.ddlProjects.TabIndex = 35;
            // 
            // lblPrjPath
            // 
            this.lblPrjPath.BackColor = System.Drawing.Color.Transparent;
            this.lblPrjPath.Location = new System.Drawing.Point(129, 12);
            this.lblPrjPath.Name = "lblPrjPath";
            this.lblPrjPath.Size = new System.Drawing.Size(2, 2);
            this.lblPrjPath.TabIndex = 36;
            // 
            // lblFolderPath
            // 
            this.lblFolderPath.BackColor = System.Drawing.Color.Transparent;
            this.lblFolderPath.Location = new System.Drawing.Point(126, 119);
            this.lblFolderPath.Name = "lblFolderPath";
            this.lblFolderPath.Size = new System.Drawing.Size(2, 2);
            this.lblFolderPath.TabIndex = 37;
            // 
            // DeployProjects
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(510, 204);
            this.Controls.Add(this.lblFolderPath);
            this.Controls.Add(this.lblPrjPath);
            this.Controls.Add(this.ddlProjects);
            this.Controls.Add(this.lbl1);
            this.Controls.Add(this.lbl2);
            this.Controls.Add(this.radLabel1);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.radLabel3);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnCreate);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "DeployProjects";
            // 
            // 
            // 
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Deploy Project";
            this.Load += new System.EventHandler(this.DeployProjects_Load);
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCreate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbl2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ddlProjects)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblPrjPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblFolderPath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Telerik.WinControls.UI.RadButton btnClose;
        private Telerik.WinControls.UI.RadButton btnCreate;
        private Telerik.WinControls.UI.RadTextBox txtPassword;
        private Telerik.WinControls.UI.RadLabel radLabel3;
        private Telerik.WinControls.UI.RadButton btnOpen;
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private Telerik.WinControls.UI.RadLabel lbl2;
        private Telerik.WinControls.UI.RadLabel lbl1;
        private Telerik.WinControls.UI.RadDropDownList ddlProjects;
        private Telerik.WinControls.UI.RadLabel lblPrjPath;
        private Telerik.WinControls.UI.RadLabel lblFolderPath;
    }
}
