/*
 * Lets the user create or edit a module project: it pairs one application from
 * tbl_meta_application with a grid of modules, writes those modules into tbl_meta_modules, and
 * saves the project as an XML .prj file. A non-empty path puts the form in edit mode. On Load,
 * LoadApplication reads the file for the saved application and fills the dropdown, then
 * DtModuleList reads the same file again to fill the grid rows. Connection settings come from
 * Globals.DbConnection, and HCfg.CreateDBConfiguration is called before each MSDataTier is
 * created. Save checks the input, builds one SQL batch and the XML text, runs the batch, and
 * writes the file only when the batch succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;

using HelperLib;
using HelperLib.Conversion;
using HelperLib.Extensions;
using ERP_Serialize;


namespace ERP_Serialize
{
    public partial class Frm_ModuleProject : RadForm
    {

        #region Variables

        /// <summary>
        /// Filled in LoadApplication with each Module node's ID, in file order. It stays null when
        /// there is no path or the file lists no modules.
        /// </summary>
        string[] ModuleIDs = null;
        /// <summary>
        /// Empty means a new project. Non-empty means edit mode: the name is locked, the deploy and
        /// database links are shown, and Save overwrites this file without asking where to save.
        /// </summary>
        string filePath = "";
        /// <summary>
        /// Reset to true and recomputed over every grid row on each Save.
        /// </summary>
        bool isValidVersion = true;
        /// <summary>
        /// Anchored pattern for exactly three dot-separated digit groups. "1.2.10" matches, while
        /// "1.2", "v1.2.3" and "1.2.3-beta" do not.
        /// </summary>
        Regex versionRegex = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+$");

        #endregion

        #region Constants

        #endregion

        #region Constructors

        public Frm_ModuleProject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Used to open an existing project file. The path is only stored here and is read when the
        /// form loads.
        /// </summary>
        public Frm_ModuleProject(string path)
        {
            InitializeComponent();
            filePath = path;
        }

        #endregion

        #region Form Event

        /// <summary>
        /// Mode setup runs first, then the dropdown, then the grid, because both loaders branch on
        /// filePath.
        /// </summary>
        private void frm_ModuleProject_Load(object sender, EventArgs e)
        {
            this.Focus();
            this.CenterToParent();
            if (filePath != "")
            {
                // GetFileName drops the folder, and Replace removes ".prj" wherever it appears, so
                // "C:\p\Sales.prj" gives "Sales". The box is disabled so the name stays tied to
                // the file being edited.
                txtProjectName.Text = Path.GetFileName(filePath).Replace(".prj", "");
                txtProjectName.Enabled = false;
                lbDeploy.Visible = true;
                lbCS.Visible = true;
            }
            else
            {
                lbDeploy.Visible = false;
                lbCS.Visible = false;
            }

            // If the connection test fails, LoadApplication shows an error and returns with the
            // dropdown empty, but the grid below is still bound.
            LoadApplication();

            // The column names set up in DtModuleList are looked up by string here and again in
            // btnSave_Click, so renaming a column means changing it in all three places.
            gvModuleList.DataSource = DtModuleList();
            gvModuleList.Columns["ID"].Width = 120;
            gvModuleList.Columns["Module Name"].Width = 150;
            gvModuleList.Columns["Module Version"].Width = 100;
            gvModuleList.Columns["Description"].Width = 150;


            gvModuleList.Columns["ID"].AllowResize = false;
            gvModuleList.Columns["Module Name"].AllowResize = false;
            gvModuleList.Columns["Description"].AllowResize = false;
            gvModuleList.Columns["Module Version"].AllowResize = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the saved application and module IDs from the file, when there is one. It then
        /// tests the database connection and fills ddlApps from tbl_meta_application, preselecting
        /// the saved application or, for a new project, the first row.
        /// </summary>
        private void LoadApplication()
        {

            string conString = "";
            string selApp = "";

            if (filePath != "")
            {
                var doc = new XmlDocument();
                // A missing or malformed file makes Load throw, and nothing in this method catches
                // it.
                doc.Load(filePath);
                XmlNode app =
                           doc.SelectSingleNode("//Application");
                selApp = app.Attr("ID");

                // The double slashes match Module elements at any depth under any Modules element,
                // in document order.
                XmlNodeList moduls =
                    doc.SelectNodes("//Modules//Module");
                if (moduls.Count > 0)
                {
                    ModuleIDs = new string[moduls.Count];
                    for (int i = 0; i < moduls.Count; i++)
                    {
                        ModuleIDs[i] = moduls[i].Attr("ID");
                    }
                }
            }

            string dbConnStr = "";
            if (Globals.DbConnection.IsTrusted)
            {
                dbConnStr += "Trusted_Connection=yes";
            }
            else
            {
                dbConnStr += "Uid=" + Globals.DbConnection.UserName + ";Pwd=" + Globals.DbConnection.Password + "";
            }

            // Built in the same way as the string used in btnSave_Click, but with different key
            // casing.
            conString = "Server=" + Globals.DbConnection.Server + ";Database=" + Globals.DbConnection.Database + ";" + dbConnStr;

            string ErrorMsg = "";
            // The test runs against Globals.DbConnection itself, not against conString.
            bool isValid = Globals.DbConnection.TestConnection(out ErrorMsg);
            if (!isValid)
            {
                MessageBox.Show(ErrorMsg, "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {

                // The configuration is created before the data tier, the same order btnSave_Click
                // uses before it executes.
                HelperLib.Configurator.HCfg.CreateDBConfiguration(conString);
                HelperLib.DAL.MSDataTier sqldt = new HelperLib.DAL.MSDataTier();
                string query = "select * from tbl_meta_application ";
                // The query takes no parameters, so an empty dictionary is passed.
                DataTable dtApps = sqldt.GetDataTable(query, new Dictionary<string, object>());
                if (dtApps != null)
                {
                    ddlApps.Items.Clear();
                    RadListDataItem item = null;
                    for (int i = 0; i < dtApps.Rows.Count; i++)
                    {
                        // Text, Value and Tag hold appname, application_pid and appcode. Save
                        // writes them to the Application element's Name, ID (spaces removed) and
                        // Code attributes.
                        item = new RadListDataItem();
                        item.Text = dtApps.Rows[i]["appname"].C2Str();
                        item.Value = dtApps.Rows[i]["application_pid"].C2Str();
                        item.Tag = dtApps.Rows[i]["appcode"].C2Str();
                        ddlApps.Items.Add(item);
                    }

                    // In edit mode the application saved in the file is reselected. Otherwise the
                    // first table row is chosen, and with no rows nothing is selected, which Save
                    // then rejects.
                    if (selApp != "")
                        ddlApps.SelectedValue = selApp;
                    else
                    {
                        if (dtApps.Rows.Count > 0)
                            ddlApps.SelectedValue = dtApps.Rows[0]["application_pid"].C2Str();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a four-column table with one row per Module node in file order. For a new
        /// project the table is empty, so the user adds rows in the grid. Those rows have no ID
        /// until Save derives one.
        /// </summary>
        private DataTable DtModuleList()
        {
            DataTable dtModules = new DataTable();
            dtModules.Columns.Add("ID");
            dtModules.Columns.Add("Module Name");
            dtModules.Columns.Add("Module Version");
            dtModules.Columns.Add("Description");

            if (filePath != "")
            {
                var doc = new XmlDocument();
                doc.Load(filePath);
                XmlNodeList moduls =
                    doc.SelectNodes("//Modules//Module");
                if (moduls.Count > 0)
                {
                    for (int i = 0; i < moduls.Count; i++)
                    {
                        DataRow dr = dtModules.NewRow();
                        dr["ID"] = moduls[i].Attr("ID");
                        dr["Module Name"] = moduls[i].Attr("Name");
                        dr["Module Version"] = moduls[i].Attr("Version");
                        dr["Description"] = moduls[i].Attr("Description");

                        dtModules.Rows.Add(dr);
                    }
                }
            }

            return dtModules;
        }

        /// <summary>
        /// Doubles every single quote so the value fits inside a quoted SQL literal: "O'Brien"
        /// becomes "O''Brien". A null value becomes "".
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        #endregion

        #region Event

        /// <summary>
        /// The checks run in order (versions, project name, selected application) and only the
        /// first failure is reported. Passing all three leads to building the SQL batch and the
        /// XML, running the batch, and writing the file.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            string server = "";
            string database = "";
            string user = "";
            string password = "";
            bool trusted = false;

            // Save is refused while any module in the grid has a version that fails the check.
            isValidVersion = true;
            // The results are ANDed, so a single bad row fails the whole save, while an empty grid
            // leaves it true.
            foreach (DataRow module in ((DataTable)gvModuleList.DataSource).Rows)
                isValidVersion &= versionRegex.IsMatch(module["Module Version"].C2Str());
            if (!isValidVersion)
            {
                MessageBox.Show("Not a valid version text in any of the module.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (txtProjectName.Text.C2Str() == "")
            {
                MessageBox.Show("Enter Project Name.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (ddlApps.SelectedItem == null)
            {
                MessageBox.Show("Please select application.", "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                RadListDataItem item = ddlApps.SelectedItem;
                string ModulXML = "";
                string query = "";
                DataTable dtModules = (DataTable)gvModuleList.DataSource;
                if (dtModules != null)
                {
                    // @modCnt is declared once at the start of the batch and reassigned for each
                    // row, so every row adds its own count followed by an insert or update.
                    query = " declare @modCnt int ";
                    for (int i = 0; i < dtModules.Rows.Count; i++)
                    {
                        if (dtModules.Rows[i]["ID"].C2Str() == "")
                        {
                            // A new row has no ID yet, so one is built as "Module_" plus the name
                            // with spaces removed. For example, "Sales Orders" becomes
                            // "Module_SalesOrders". The insert below builds the same value, so the
                            // file and the table row share one module_pid.
                            ModulXML += @"<Module Name='" + ValueConverter.XmlEncode(dtModules.Rows[i]["Module Name"].C2Str(), true) + "' ID='Module_" + ValueConverter.XmlEncode(dtModules.Rows[i]["Module Name"].C2Str().Replace(" ", ""), true)
                                        + "' Version='" + ValueConverter.XmlEncode(dtModules.Rows[i]["Module Version"].C2Str(), true) + "' Description='" + ValueConverter.XmlEncode(dtModules.Rows[i]["Description"].C2Str(), true) + "' /> " + Environment.NewLine;
                        }
                        else
                        {
                            // An existing module keeps the ID it already has in the file.
                            ModulXML += @"<Module Name='" + ValueConverter.XmlEncode(dtModules.Rows[i]["Module Name"].C2Str(), true) + "' ID='" + ValueConverter.XmlEncode(dtModules.Rows[i]["ID"].C2Str(), true) + "' Version='" + ValueConverter.XmlEncode(dtModules.Rows[i]["Module Version"].C2Str(), true) + "' Description='" + ValueConverter.XmlEncode(dtModules.Rows[i]["Description"].C2Str(), true) + "' /> " + Environment.NewLine;
                        }

                        if (dtModules.Rows[i]["ID"].C2Str() == "")
                        {
                            // The insert runs only when the count is zero, so saving the same new
                            // module twice does not add a second row. A row that already has this
                            // derived pid is left unchanged.
                            query += " set @modCnt = (select count(*) from tbl_meta_modules where module_pid = 'Module_" + SqlText(dtModules.Rows[i]["Module Name"].C2Str().Replace(" ", "")) + "')   ";
                            // application_fid is the selected item's Value with spaces removed,
                            // the same text written as the Application ID in the XML.
                            query += @" if @modCnt = 0 begin insert into tbl_meta_modules(module_pid,application_fid,modulename, ModuleDescription, systemdefined, isolated ) values('Module_" + SqlText(dtModules.Rows[i]["Module Name"].C2Str().Replace(" ", "")) + @"',
                                '" + SqlText(item.Value.C2Str().Replace(" ", "")) + "', '" + SqlText(dtModules.Rows[i]["Module Name"].C2Str()) + "',  '" + SqlText(dtModules.Rows[i]["Description"].C2Str()) + @"',  1, 1)  end  ";
                        }
                        else
                        {
                            // For a module that already has an ID, a missing row is inserted
                            // without a description. An existing row gets its name and its
                            // description updated.
                            query += " set @modCnt = (select count(*) from tbl_meta_modules where module_pid = '" + SqlText(dtModules.Rows[i]["ID"].C2Str()) + "')   ";
                            query += @" if @modCnt = 0 begin insert into tbl_meta_modules(module_pid,application_fid,modulename, systemdefined, isolated ) values('" + SqlText(dtModules.Rows[i]["ID"].C2Str()) + @"',
                                '" + SqlText(item.Value.C2Str().Replace(" ", "")) + "', '" + SqlText(dtModules.Rows[i]["Module Name"].C2Str()) + @"', 1, 1)  end 
                                else update tbl_meta_modules set modulename ='" + SqlText(dtModules.Rows[i]["Module Name"].C2Str()) + "',  ModuleDescription ='" + SqlText(dtModules.Rows[i]["Description"].C2Str()) + @"'  where module_pid = '" + SqlText(dtModules.Rows[i]["ID"].C2Str()) + "'  ";

                        }
                    }
                }


                string conString = "";


                // The connection values are copied once so the XML and the connection string below
                // use the same values.
                server = Globals.DbConnection.Server;
                database = Globals.DbConnection.Database;
                user = Globals.DbConnection.UserName;
                password = Globals.DbConnection.Password;
                trusted = Globals.DbConnection.IsTrusted;

                string xmlData = "";

                // Resulting shape: Project containing Application (with Modules and its Module
                // children) followed by a sibling Connection element.
                xmlData = "<Project Version='1.0' Name='" + ValueConverter.XmlEncode(txtProjectName.Text.C2Str(), true) + "' Type='Modules'>" + Environment.NewLine;
                xmlData += "<Application Name='" + ValueConverter.XmlEncode(item.Text.C2Str(), true) + "' Code='" + ValueConverter.XmlEncode(item.Tag.C2Str(), true) + "' ID='" + ValueConverter.XmlEncode(item.Value.C2Str().Replace(" ", ""), true) + "'>" + Environment.NewLine;
                xmlData += @"<Modules>";
                xmlData += ModulXML;
                xmlData += @"</Modules>" + Environment.NewLine;
                xmlData += "</Application>" + Environment.NewLine;
                // With a trusted connection, Uid and Pwd are written empty. Otherwise the user
                // name and password are stored in the file as XML-encoded attribute text.
                if (Globals.DbConnection.IsTrusted)
                {
                    xmlData += "<Connection Server='" + ValueConverter.XmlEncode(server, true) + @"' Database='" + ValueConverter.XmlEncode(database, true) + "'"
                    + @" Uid='' Pwd='' Trusted= 'Yes'  />" + Environment.NewLine;
                    conString = @"server =" + server + @";database=" + database + ";Trusted_Connection=yes";
                }
                else
                {
                    xmlData += "<Connection Server='" + ValueConverter.XmlEncode(server, true) + @"' Database='" + ValueConverter.XmlEncode(database, true) + "'"
                    + @" Uid='" + ValueConverter.XmlEncode(user, true) + "' Pwd='" + ValueConverter.XmlEncode(password, true) + @"' Trusted= 'No'  />" + Environment.NewLine;
                    conString = @"server =" + server + @";database=" + database + ";uid=" + user + ";pwd=" + password + "";
                }

                xmlData += "</Project>";
                // The data tier is pointed at this connection before the batch runs.
                HelperLib.Configurator.HCfg.CreateDBConfiguration(conString);
                HelperLib.DAL.MSDataTier sqldt = new HelperLib.DAL.MSDataTier();
                // All statements run as one Execute call. Only a true result leads to writing the
                // file and closing the form. On false the form stays open and no message is shown
                // here.
                bool result = sqldt.Execute(query);
                if (result)
                {
                    if (filePath != "")
                    {
                        // The old file is deleted first because FileMode.CreateNew throws when the
                        // file already exists.
                        if (File.Exists(filePath))
                            File.Delete(filePath);

                        using (Stream stream = File.Open(filePath, FileMode.CreateNew))
                        {
                            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream))
                            {
                                // StreamWriter over a stream writes UTF-8 by default, and the text
                                // has no XML declaration.
                                writer.Write(xmlData);

                            }
                        }

                    }
                    else
                    {
                        // For a new project the location comes from the dialog, which offers the
                        // project name as the file name. If the user cancels, nothing is written,
                        // yet the form still closes after the database rows were already saved.
                        SaveFileDialog dlgSave = new SaveFileDialog();
                        dlgSave.FileName = txtProjectName.Text.C2Str();
                        dlgSave.AddExtension = true;
                        dlgSave.DefaultExt = ".prj";
                        dlgSave.Filter = "Project Files(*.prj)|*.prj";

                        if (dlgSave.ShowDialog() == DialogResult.OK)
                        {
                            if (File.Exists(dlgSave.FileName))
                                File.Delete(dlgSave.FileName);
                            using (Stream stream = File.Open(dlgSave.FileName, FileMode.CreateNew))
                            {
                                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(stream))
                                {
                                    writer.Write(xmlData);

                                }
                            }
                        }
                    }

                    this.Close();
                }
            }
        }


        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The link is only visible in edit mode, so filePath here is the open project's file.
        /// </summary>
        private void lbDeploy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (DeployProjects dep = new DeployProjects(filePath))
                dep.ShowDialog();
        }

        private void lbCS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (DatabaseConfiguration db = new DatabaseConfiguration(false))
                db.ShowDialog();
        }

        /// <summary>
        /// Cancelling edits in the ID column keeps IDs limited to those read from the file or
        /// derived at save.
        /// </summary>
        private void gvModuleList_CellBeginEdit(object sender, GridViewCellCancelEventArgs e)
        {
            if (e.Column.FieldName.C2Str().ToLower() == "id")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only warns about a bad version. The value stays in the cell, and btnSave_Click rechecks
        /// every row and refuses to save.
        /// </summary>
        private void gvModuleList_CellValueChanged(object sender, GridViewCellEventArgs e)
        {

            // The column name is lowercased before comparing, so the match ignores case.
            if (e.Column.FieldName.C2Str().ToLower() == "module version")
            {
                if (!versionRegex.IsMatch(e.Value.C2Str()))
                {
                    MessageBox.Show("Please enter valid version text.", "Version", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }


        #endregion

    }
}
