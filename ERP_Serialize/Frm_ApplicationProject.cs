/*
 * Lets a user create or edit an application project kept as an XML .prj file and registers that
 * application in the database. The mode depends on whether a file path reached the constructor.
 * With a path, the load handler fills the fields from the file and locks the project name and
 * application code. Without one, the fields start empty and the deploy and connection links are
 * hidden. On save, the fields are validated, the project XML and a connection string are built
 * from the fields and Globals.DbConnection, and the application row is inserted or updated; only
 * when that succeeds is the XML written to disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HelperLib;
using System.IO;
using System.Configuration;
using System.Xml;
using HelperLib.Extensions;
using HelperLib.Data;
using ERP_Serialize;
using HelperLib.DAL;
using HelperLib.Configurator;
using HelperLib.Conversion;
using System.Text.RegularExpressions;
using Telerik.WinControls.UI;


namespace ERP_Serialize
{
    public partial class Frm_ApplicationProject : RadForm
    {
        /// <summary>
        /// Path of the .prj file being edited. An empty string means a new project, and the load,
        /// save and deploy handlers all branch on that.
        /// </summary>
        private string filePath = "";

        public Frm_ApplicationProject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the form in edit mode for the given project file; the file itself is read only
        /// when the form loads.
        /// </summary>
        public Frm_ApplicationProject( string path)
        {
            InitializeComponent();
            this.filePath = path;
        }

        private void frm_ApplicationProject_Load(object sender, EventArgs e)
        {
            this.Focus();
            this.CenterToParent();

            if (filePath != "")
            {
                // The project name is taken from the file name without ".prj", so "Sales.prj"
                // shows "Sales". The box is disabled because saving in edit mode writes back to
                // this same path.
                txtProjectName.Text = Path.GetFileName(filePath).Replace(".prj", "");
                txtProjectName.Enabled = false ;

                XmlDocument _Doc = new XmlDocument();
                _Doc.Load(filePath);

                XmlNode _ProjectNode = _Doc.SelectSingleNode("Project");
                string ProjectType = ValueConverter.Attr(_ProjectNode, "Type");

                // "//Application" selects the first Application element anywhere in the document,
                // so the Project root does not need to be its direct parent.
                XmlNode ApplicationNode = _Doc.SelectSingleNode("//Application");
                string AppID = ValueConverter.Attr(ApplicationNode, "ID");

                txtAppName.Text = ValueConverter.Attr(ApplicationNode, "Name");
                txtAppCode.Text = ValueConverter.Attr(ApplicationNode, "Code");
                txtDescription.Text = ValueConverter.Attr(ApplicationNode, "Description");
                txtVersion.Text = ValueConverter.Attr(ApplicationNode, "Version");
                // The code is locked because, in edit mode, the update statement on save changes
                // only the name and description, so a new code would never reach the database.
                txtAppCode.Enabled = false;

                // Both links are shown only in edit mode, since the deploy dialog is opened with
                // filePath.
                lbDeploy.Visible = true;
                lbCS.Visible = true;
            }
            else
            {
                lbDeploy.Visible = false;
                lbCS.Visible = false;

            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure with a message, so nothing is
        /// read, queried or written unless every required field has a value and the version is well
        /// formed.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (txtProjectName.Text.C2Str() == "")
            {
                MessageBox.Show("Enter Project Name.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (txtAppCode.Text.C2Str() == "")
            {
                MessageBox.Show("Enter Application Code.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (txtAppName.Text.C2Str() == "")
            {
                MessageBox.Show("Enter Application Name.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if(txtVersion.Text.C2Str() =="")
            {
                MessageBox.Show("Enter Application Version.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Regex rgVersion = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+$");
               
            if (!rgVersion .IsMatch( txtVersion.Text.C2Str()  ))
            {
                MessageBox.Show("Please enter valid version text.", "Version", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }



            #region Get Application & Database Info

            string AppID = "";
            string AppCode = "";
            string AppName = "";
            string AppDesc = "";
            string AppVersion = "";

            // In edit mode the ID and code come from the file, so they stay as first saved, while
            // the name, description and version are taken from the text boxes.
            if (filePath != "")
            {
                XmlDocument _doc = new XmlDocument();
                _doc.Load(filePath);
                XmlNode ApplicationNode = _doc.SelectSingleNode("//Application");
                AppID = ValueConverter.Attr(ApplicationNode, "ID");
                AppCode = ValueConverter.Attr(ApplicationNode, "Code");
                AppName = ValueConverter.Attr(ApplicationNode, "Name");
                AppDesc = ValueConverter.Attr(ApplicationNode, "Description");
                AppDesc = ValueConverter.Attr(ApplicationNode, "Version");

                if (AppName != txtAppName.Text.C2Str())
                {
                    AppName = txtAppName.Text.C2Str();
                }

                if (AppDesc != txtDescription.Text)
                {
                    AppDesc = txtDescription.Text;
                }

                if (AppVersion != txtVersion.Text)
                {
                    AppVersion = txtVersion.Text;
                }
            }
            else
            {
                // A new ID is built from the application name with spaces removed, so "Sales
                // Order" gives "App_SalesOrder".
                AppID = "App_" + txtAppName.Text.C2Str().Replace(" ", "");
                AppCode = txtAppCode.Text.C2Str();
                AppName = txtAppName.Text.C2Str();
                AppDesc = txtDescription.Text;
                AppVersion = txtVersion.Text;
            }
            #endregion

            #region Create Project Configuration

            string dataString = "";
            string cstring = "";


            // Each value passes through XmlEncode before it goes inside a single-quoted attribute.
            // The Project element's own Version is always '1.0', whatever the application version,
            // and Modules is written empty.
            dataString = "<Project Version='1.0' Name='" + ValueConverter.XmlEncode(txtProjectName.Text.C2Str(), true) + "' Type='Application'>" + Environment.NewLine;
            dataString += "<Application Name='" + ValueConverter.XmlEncode(AppName, true) + "' Code='" + ValueConverter.XmlEncode(AppCode, true) + "' ID='" + ValueConverter.XmlEncode(AppID, true) + "' Version='" + ValueConverter.XmlEncode(AppVersion, true) + "' Description='" + ValueConverter.XmlEncode(AppDesc, true) + "'>" + Environment.NewLine;
            dataString += "<Modules></Modules>" + Environment.NewLine;
            dataString += " </Application> " + Environment.NewLine;


            // Trusted mode writes empty Uid and Pwd and uses Trusted_Connection. Otherwise the
            // user name and password are written into both the file's Connection element and
            // cstring.
            if (Globals.DbConnection.IsTrusted == true)
            {
                dataString += "<Connection Server='" + ValueConverter.XmlEncode(Globals.DbConnection.Server, true) + "' Database='" + ValueConverter.XmlEncode(Globals.DbConnection.Database, true) + "' Uid='' Pwd='' Trusted= 'Yes'  />" + Environment.NewLine;
                cstring = "Server=" + Globals.DbConnection.Server + ";Database=" + Globals.DbConnection.Database + ";Trusted_Connection=yes";
            }
            else
            {
                dataString += "<Connection Server='" + ValueConverter.XmlEncode(Globals.DbConnection.Server, true) + "' Database='" + ValueConverter.XmlEncode(Globals.DbConnection.Database, true) + "' Uid='" + ValueConverter.XmlEncode(Globals.DbConnection.UserName, true) + "' Pwd='" + ValueConverter.XmlEncode(Globals.DbConnection.Password, true) + "' Trusted= 'No'  />" + Environment.NewLine;
                cstring = "Server=" + Globals.DbConnection.Server + ";Database=" + Globals.DbConnection.Database + ";Uid=" + Globals.DbConnection.UserName + ";Pwd=" + Globals.DbConnection.Password;
            }

            dataString += "</Project>";

            // The configuration is created from cstring before MSDataTier is constructed, so the
            // queries below run against the same connection that is recorded in the file.
            HCfg.CreateDBConfiguration(cstring, HelperLib.Data.DatabaseEngine.SqlServer);
            MSDataTier obj = new MSDataTier();

            string query = " select appcode from tbl_meta_application where appcode = '" + AppCode.C2StrDBSafe() + "' ";
            string existingCode = (string)obj.GetValue(query, new Dictionary<string, object>());

            // The duplicate-code check blocks only new projects. A null or empty result means no
            // row has this appcode.
            if (filePath == "")
            {
                if (existingCode != "" && existingCode != null)
                {
                    MessageBox.Show("Application Code already exists, Please enter other application code.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }



            // The batch inserts a row with systemdefined = 1 when no row has this application_pid.
            // Otherwise it updates only appname and AppDescription on that row.
            string saveApp = @" declare @appCnt int;
                            set @appCnt = (select count(*) from tbl_meta_application where application_pid = '" + AppID.C2StrDBSafe() + @"' ) 
                            if @appCnt = 0 begin
                            insert into tbl_meta_application (application_pid, appcode, appname, AppDescription, systemdefined) 
                            values('" + AppID.C2StrDBSafe() + "', '" + AppCode.C2StrDBSafe() + "', '" + AppName.C2StrDBSafe() + "', '" + AppDesc.C2StrDBSafe () + @"',  1)  end 
                            else update tbl_meta_application set appname = '" + AppName.C2StrDBSafe() + "', AppDescription= '" + AppDesc.C2StrDBSafe() + "'  where application_pid = '" + AppID.C2StrDBSafe() + "' ";

            bool result = obj.Execute(saveApp);

            // The file is written and the form closed only when Execute returns true; on false the
            // form stays open and shows no message.
            if (result == true)
            {
                if (filePath != "")
                {
                    // The existing file is deleted first because FileMode.CreateNew throws when
                    // the target file already exists.
                    if (System.IO.File.Exists(filePath))
                        System.IO.File.Delete(filePath);
                    using (Stream file = File.Open(filePath, FileMode.CreateNew))
                    using (StreamWriter sw = new StreamWriter(file))
                        sw.Write(dataString);
                }
                else
                {
                    // For a new project the user picks the location. Cancelling this dialog leaves
                    // the database row saved and no file written, and the form still closes.
                    SaveFileDialog save = new SaveFileDialog();
                    save.FileName = txtProjectName.Text.C2Str();
                    save.AddExtension = true;
                    save.DefaultExt = ".prj";
                    save.Filter = "Project Files(*.prj)|*.prj";

                    if (save.ShowDialog() == DialogResult.OK)
                    {
                        if (System.IO.File.Exists(save.FileName))
                            System.IO.File.Delete(save.FileName);
                        using (Stream file = File.Open(save.FileName, FileMode.CreateNew))
                        using (StreamWriter sw = new StreamWriter(file))
                            sw.Write(dataString);
                    }
                }

                this.Close();
            }

            #endregion
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the deploy dialog modally for the current project file and disposes it when
        /// closed; the link is visible only in edit mode.
        /// </summary>
        private void lbDeploy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (DeployProjects dep = new DeployProjects(filePath))
                dep.ShowDialog();
        }

        /// <summary>
        /// Opens the database configuration dialog modally, passing false, and disposes it
        /// afterwards.
        /// </summary>
        private void lbCS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (DatabaseConfiguration dbConfig = new DatabaseConfiguration(false ))
                dbConfig.ShowDialog();
        }

    }
}
