/*
 * Runs a modal dialog that edits the process-wide SQL Server settings held in DbConnection and
 * proves them before accepting them. Load fills the fields from DbConnection, or from presets when
 * no server is stored yet. Save validates the fields, writes them into DbConnection and calls
 * DbConnection.TestConnection, which also rebuilds the helper library's database configuration. A
 * passing test may open a project window chosen by ProjectStatus.ProjectType and then closes the
 * dialog. A failing test keeps the dialog open for another try. The trusted checkbox decides
 * whether the login fields are required and enabled.
 */
using ERP_Serialize.Globals;
using HelperLib.Configurator;
using HelperLib.Extensions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;

namespace ERP_Serialize
{
    public class DatabaseConfiguration : RadForm
    {
        private RadLabel radLabel2;
        private RadTextBox txtServer;
        private RadLabel lblDatabase;
        private RadTextBox txtDatabase;
        private RadLabel radLabel5;
        private RadTextBox txtDbPassword;
        private RadTextBox txtUserName;
        private RadLabel radLabel6;
        private RadButton btnClose;
        private RadButton btnSave;
        private RadCheckBox chkTrusted;
        private bool isValidCs = false;
        /// <summary>
        /// Defaults to true, so a dialog built with the parameterless constructor opens the project
        /// window after a successful save.
        /// </summary>
        private bool isFromMenu = true;
        private IContainer components = null;

        public DatabaseConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When IsOpenFromMenu is false, a successful save only closes the dialog and opens no
        /// project window.
        /// </summary>
        public DatabaseConfiguration(bool IsOpenFromMenu)
        {
            InitializeComponent();
            isFromMenu = IsOpenFromMenu;
        }

        private void DatabaseConfiguration_Load(object sender, EventArgs e)
        {
            this.Focus();
            this.CenterToParent();

            // An empty Server is taken to mean nothing has been saved this session, so the fields
            // get preset values. The trusted checkbox is then left unchecked.
            if (DbConnection.Server.ToString() == "")
            {
                txtServer.Text = @"192.168.1.9\SqlExpress";
                txtDatabase.Text = "erp3";
                txtUserName.Text = "sa";
                txtDbPassword.Text = "YOUR_DB_PASSWORD";
            }
            else
            {
                txtServer.Text = DbConnection.Server.ToString();
                txtDatabase.Text = DbConnection.Database.ToString();
                txtUserName.Text = DbConnection.UserName.ToString();
                txtDbPassword.Text = DbConnection.Password.ToString();
                // The ToggleStateChanged handler is wired in InitializeComponent, which runs
                // before Load. Checking the box here therefore fires
                // chkTrusted_ToggleStateChanged, so a stored trusted setting opens with the login
                // fields already disabled.
                chkTrusted.Checked = DbConnection.IsTrusted.C2Bool();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks run in order server, database, then username and password only when not trusted.
        /// Only the first missing field is reported, and it returns without touching DbConnection.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (txtServer.Text.C2Str() == "")
            {
                MessageBox.Show("Enter server name.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (txtDatabase.Text.C2Str() == "")
            {
                MessageBox.Show("Enter database name.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else if (chkTrusted.Checked.C2Bool() == false)
            {
                if (txtUserName.Text.C2Str() == "")
                {
                    MessageBox.Show("Enter database username.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else if (txtDbPassword.Text.C2Str() == "")
                {
                    MessageBox.Show("Enter database password.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Server and Database are stored the same way whether or not the connection is
            // trusted. Only the login pair depends on the checkbox.
            DbConnection.Server = txtServer.Text.C2Str();
            DbConnection.Database = txtDatabase.Text.C2Str();
            // A trusted connection always clears the stored username and password, so reopening
            // the dialog shows them empty.
            if (chkTrusted.Checked == true)
            {
                DbConnection.UserName = "";
                DbConnection.Password = "";
                DbConnection.IsTrusted = true;
            }
            else
            {
                DbConnection.UserName = txtUserName.Text.C2Str();
                DbConnection.Password = txtDbPassword.Text.C2Str();
                DbConnection.IsTrusted = false;
            }

            string msg = "";
            // Every field is written to DbConnection before this test runs, so on failure the
            // failed settings stay in place for the rest of the session.
            bool val = DbConnection.TestConnection(out msg);
            // On failure the dialog stays open with the entered values, so the user can correct a
            // field and press Save again.
            if (val == false)
            {
                MessageBox.Show(msg, "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (ProjectStatus.ProjectType == "Application")
                {
                    // The project window opens only when the dialog came from the menu. Either
                    // way, a successful test closes this dialog. A ProjectType other than the two
                    // below just closes it.
                    if (isFromMenu == true)
                    {
                        Frm_ApplicationProject objFrm = new Frm_ApplicationProject();
                        // ShowDialog blocks, so this dialog stays open behind the project window
                        // until that window is closed.
                        objFrm.ShowDialog();
                    }
                }
                else if (ProjectStatus.ProjectType == "Module")
                {
                    if (isFromMenu == true)
                    {
                        Frm_ModuleProject objFrm = new Frm_ModuleProject();
                        objFrm.ShowDialog();
                    }
                }
                // This runs only after any project window opened above has been closed, because
                // ShowDialog returns only then.
                this.Close();
            }
        }

        /// <summary>
        /// The login fields are disabled but keep their text. Save ignores that text while the box
        /// is checked.
        /// </summary>
        private void chkTrusted_ToggleStateChanged(object sender, StateChangedEventArgs args)
        {
            if (chkTrusted.Checked == true)
            {
                txtDbPassword.Enabled = false;
                txtUserName.Enabled = false;
            }
            else
            {
                txtDbPassword.Enabled = true;
                txtUserName.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only a non-null container is disposed. base.Dispose still runs in every case and
            // disposes the form together with its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the labels, text boxes, buttons and checkbox, places them, and wires the Load,
        /// Click and ToggleStateChanged handlers that the methods above depend on.
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout hold back initialization and layout
        /// until every property is set. The four text boxes have TabStop false, so Tab moves only
        /// among the buttons and the checkbox.
        /// </summary>
        private void InitializeComponent()
        {
            this.radLabel2 = new RadLabel();
            this.txtServer = new RadTextBox();
            this.lblDatabase = new RadLabel();
            this.txtDatabase = new RadTextBox();
            this.radLabel5 = new RadLabel();
            this.txtDbPassword = new RadTextBox();
            this.txtUserName = new RadTextBox();
            this.radLabel6 = new RadLabel();
            this.btnClose = new RadButton();
            this.btnSave = new RadButton();
            this.chkTrusted = new RadCheckBox();
            ((ISupportInitialize)(this.radLabel2)).BeginInit();
            ((ISupportInitialize)(this.txtServer)).BeginInit();
            ((ISupportInitialize)(this.lblDatabase)).BeginInit();
            ((ISupportInitialize)(this.txtDatabase)).BeginInit();
            ((ISupportInitialize)(this.radLabel5)).BeginInit();
            ((ISupportInitialize)(this.txtDbPassword)).BeginInit();
            ((ISupportInitialize)(this.txtUserName)).BeginInit();
            ((ISupportInitialize)(this.radLabel6)).BeginInit();
            ((ISupportInitialize)(this.btnClose)).BeginInit();
            ((ISupportInitialize)(this.btnSave)).BeginInit();
            ((ISupportInitialize)(this.chkTrusted)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radLabel2
            // 
            this.radLabel2.BackColor = Color.Transparent;
            this.radLabel2.Location = new Point(13, 15);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new Size(87, 18);
            this.radLabel2.TabIndex = 3;
            this.radLabel2.Text = "Database Server";
            // 
            // txtServer
            // 
            this.txtServer.Location = new Point(134, 15);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new Size(253, 20);
            this.txtServer.TabIndex = 10;
            this.txtServer.TabStop = false;
            // 
            // lblDatabase
            // 
            this.lblDatabase.BackColor = Color.Transparent;
            this.lblDatabase.Location = new Point(13, 41);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new Size(86, 18);
            this.lblDatabase.TabIndex = 12;
            this.lblDatabase.Text = "Database Name";
            // 
            // txtDatabase
            // 
            this.txtDatabase.Location = new Point(134, 41);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.Size = new Size(253, 20);
            this.txtDatabase.TabIndex = 11;
            this.txtDatabase.TabStop = false;
            // 
            // radLabel5
            // 
            this.radLabel5.BackColor = Color.Transparent;
            this.radLabel5.Location = new Point(13, 121);
            this.radLabel5.Name = "radLabel5";
            this.radLabel5.Size = new Size(103, 18);
            this.radLabel5.TabIndex = 16;
            this.radLabel5.Text = "Database Password";
            // 
            // txtDbPassword
            // 
            this.txtDbPassword.Location = new Point(134, 121);
            this.txtDbPassword.Name = "txtDbPassword";
            this.txtDbPassword.Size = new Size(253, 20);
            this.txtDbPassword.TabIndex = 15;
            this.txtDbPassword.TabStop = false;
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new Point(134, 95);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(253, 20);
            this.txtUserName.TabIndex = 14;
            this.txtUserName.TabStop = false;
            // 
            // radLabel6
            // 
            this.radLabel6.BackColor = Color.Transparent;
            this.radLabel6.Location = new Point(13, 95);
            this.radLabel6.Name = "radLabel6";
            this.radLabel6.Size = new Size(108, 18);
            this.radLabel6.TabIndex = 13;
            this.radLabel6.Text = "Database UserName";
            // 
            // btnClose
            // 
            this.btnClose.Location = new Point(214, 168);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(130, 24);
            this.btnClose.TabIndex = 29;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new Point(73, 168);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(130, 24);
            this.btnSave.TabIndex = 28;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // chkTrusted
            // 
            this.chkTrusted.Location = new Point(134, 69);
            this.chkTrusted.Name = "chkTrusted";
            this.chkTrusted.Size = new Size(129, 18);
            this.chkTrusted.TabIndex = 30;
            this.chkTrusted.Text = "Is Trusted Connection";
            this.chkTrusted.ToggleStateChanged += new StateChangedEventHandler(this.chkTrusted_ToggleStateChanged);
            // 
            // DatabaseConfiguration
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(416, 207);
            this.Controls.Add(this.chkTrusted);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.radLabel5);
            this.Controls.Add(this.txtDbPassword);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.radLabel6);
            this.Controls.Add(this.lblDatabase);
            this.Controls.Add(this.txtDatabase);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.radLabel2);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "DatabaseConfiguration";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Database Configuration";
            this.Load += new EventHandler(this.DatabaseConfiguration_Load);
            ((ISupportInitialize)(this.radLabel2)).EndInit();
            ((ISupportInitialize)(this.txtServer)).EndInit();
            ((ISupportInitialize)(this.lblDatabase)).EndInit();
            ((ISupportInitialize)(this.txtDatabase)).EndInit();
            ((ISupportInitialize)(this.radLabel5)).EndInit();
            ((ISupportInitialize)(this.txtDbPassword)).EndInit();
            ((ISupportInitialize)(this.txtUserName)).EndInit();
            ((ISupportInitialize)(this.radLabel6)).EndInit();
            ((ISupportInitialize)(this.btnClose)).EndInit();
            ((ISupportInitialize)(this.btnSave)).EndInit();
            ((ISupportInitialize)(this.chkTrusted)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
