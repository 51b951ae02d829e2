/*
 * Builds a deployable ".thr" package from a project definition file. When the form loads with a
 * path, SetDetailsProject reads the project XML, copies its connection settings into
 * Globals.DbConnection and tests them. If the application is a system-defined row in the database,
 * it stores the project type and fills ddlProjects with the application or with its matching
 * isolated modules. Deploying calls ZipProject, which reuses those global settings to run the
 * batch from GetProjectSql. It writes Thread.inf and an encrypted AppInfo.meta into a folder under
 * Plugins, zips that folder (plus any file picked with btnOpen) through CreateZip and
 * CompressFolder, and copies the archive where the user chooses. Fields path, _projecttype and
 * otherFilePath carry state between these steps, so loading must happen before deploying.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using ERP_Serialize.Globals;
using HelperLib.Conversion;
using HelperLib.Configurator;
using System.Xml;
using HelperLib.Data.FilterCollections;
using HelperLib.Extensions;
using HelperLib.DAL;
using HelperLib.Data;
using ICSharpCode.SharpZipLib.Zip;

namespace ERP_Serialize
{
    public partial class DeployProjects : RadForm
    {
        /// <summary>
        /// Project XML file path; an empty string means no project was given, and both deploy and
        /// load then skip their work.
        /// </summary>
        private String path = "";
        /// <summary>
        /// Optional extra file chosen through btnOpen; CreateZip copies it into the package folder
        /// when it is not empty.
        /// </summary>
        private String otherFilePath = "";
        private String threadFilePath = "";
        /// <summary>
        /// Set only by SetDetailsProject after the application is found in the database; while it
        /// stays empty, btnCreate reaches neither branch and reports an error.
        /// </summary>
        String _projecttype = "";
        public DeployProjects()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Used when the caller already knows the project file; the path is stored here and read
        /// when the Load event fires.
        /// </summary>
        public DeployProjects(String fpath)
        {
            InitializeComponent();
            this.path = fpath;
        }
        private void DeployProjects_Load(object sender, EventArgs e)
        {

            this.CenterToParent();
            // The zip password box is read-only for the user, so CreateZip always receives the
            // text set at design time.
            txtPassword.Enabled = false;
            this.Focus();
            // Without a path the dropdown stays empty and the global connection settings are left
            // untouched.
            if (this.path != "")
                this.SetDetailsProject();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            if (this.path != "")
            {
                Boolean deployed = false; 
                // Any type other than "application" or "modules" leaves deployed false and reports
                // an error.
                if(_projecttype.ToLower()=="application"){
                    RadListDataItem item = ddlProjects.SelectedItem;
                    // For an application item, Value holds the application ID and Tag holds the
                    // version, as filled in SetDetailsProject; no module ID is passed.
                    deployed = ZipProject(item.Text.C2Str(), _projecttype, item.Value.C2Str(), "", item.Tag.C2Str());   
                }else if(_projecttype.ToLower()=="modules"){
                    RadListDataItem item = ddlProjects.SelectedItem;
                    // Module items carry "applicationID|version" in Tag, so ids[0] is the
                    // application ID and ids[1] the version; a Tag without a '|' makes ids[1]
                    // throw. With no module listed nothing is selected and deployed stays false.
                    if (item != null)
                    {
                        String[] ids =item.Tag.C2Str().Split('|');
                        deployed = ZipProject(item.Text.C2Str(), _projecttype, ids[0], item.Value.C2Str(), ids[1]);   
                    }
                }

                if (deployed)
                {
                    MessageBox.Show("Successfully done project deployment.", "Success Message",
                       MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                }
                else
                    MessageBox.Show("Error in project deployment.", "Error Message",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show("Please select project file", "Alert Message",
                       MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Returns true only when the data was read, the package was written and the user confirmed
        /// a save location; every other outcome returns false and btnCreate shows an error.
        /// </summary>
        private bool ZipProject(string projectName, string projectType, string appID, string modID, string veresion)
        {
            if (this.path != "")
            {
                String conString = "";
                // Rebuilt from Globals.DbConnection, which SetDetailsProject filled from the
                // project XML; trusted mode drops the user name and password.
                conString = "server=" + Globals.DbConnection.Server + "; database=" + Globals.DbConnection.Database + ";";
                if (Globals.DbConnection.IsTrusted)
                    conString += "Trusted_Connection=yes";
                else
                    conString = conString + "uid=" + Globals.DbConnection.UserName + "; pwd=" + Globals.DbConnection.Password + ";";


                // The database configuration is registered before the MSDataTier is created, in
                // the same order SetDetailsProject uses.
                HCfg.CreateDBConfiguration(conString, DatabaseEngine.SqlServer);
                MSDataTier dt = new MSDataTier();
                String qry = this.GetProjectSql(projectType, appID, modID);
                // Runs the whole multi-statement batch in one call, so the DataSet holds one table
                // per select in GetProjectSql.
                DataSet ds = dt.GetDataSet(qry, new Dictionary<string, object>());
                if (ds != null)
                {
                    try
                    {
                        String threadInfText = "";
                        String threadFileFolderPath = "";
                        if (projectType.ToLower() == "application")
                        {
                            // The work folder is named from the project name and ID, for example
                            // "Sales {A1}" under the startup folder's Plugins directory; module
                            // packages use the module ID instead.
                            threadFileFolderPath = Application.StartupPath + "\\Plugins\\" + projectName + " {" + appID + "}";
                            threadInfText = "<Thread Type='Application'>" + Environment.NewLine;
                            // Every attribute value passes through XmlEncode, so a quote or angle
                            // bracket in a name or version cannot break the markup.
                            threadInfText += "<Application ID= '" + ValueConverter.XmlEncode(appID, true) + "' Version='" + ValueConverter.XmlEncode(veresion, true) + "' Name='" + ValueConverter.XmlEncode(projectName, true) + "'></Application>" + Environment.NewLine;
                            threadInfText += "<Module></Module>" + Environment.NewLine;
                            threadInfText += "</Thread>";
                        }
                        else if (projectType.ToLower() == "modules")
                        {
                            threadFileFolderPath = Application.StartupPath + "\\Plugins\\" + projectName + " {" + modID + "}";
                            threadInfText = "<Thread Type='Module'>" + Environment.NewLine;
                            // A module package names its parent application by ID only; version
                            // and name go on the Module element.
                            threadInfText += "<Application ID= '" + ValueConverter.XmlEncode(appID, true) + "'></Application>" + Environment.NewLine;
                            threadInfText += "<Module ID='" + ValueConverter.XmlEncode(modID, true) + "' Version='" + ValueConverter.XmlEncode(veresion, true) + "' Name='" + ValueConverter.XmlEncode(projectName, true) + "'></Module>" + Environment.NewLine;
                            threadInfText += "</Thread>";
                        }
                        // CreateDirectory also succeeds when the folder already exists, so a
                        // repeated deploy reuses it.
                        Directory.CreateDirectory(threadFileFolderPath);
                        String threadInfPath = threadFileFolderPath + "\\Thread.inf";
                        // The old file must go first because FileMode.CreateNew throws when the
                        // target already exists.
                        if (File.Exists(threadInfPath))
                            File.Delete(threadInfPath);
                        using (FileStream fs = File.Open(threadInfPath, FileMode.CreateNew))
                            using (StreamWriter sw = new StreamWriter(fs))
                                sw.Write(threadInfText);
                        
                        String appInfoFilePath = threadFileFolderPath + "\\AppInfo.xml";
                        // WriteSchema stores the table schemas alongside the rows, so whatever
                        // reads the package can rebuild typed tables.
                        ds.WriteXml(appInfoFilePath, XmlWriteMode.WriteSchema);
                        String encriptedFilePath = threadFileFolderPath + "\\AppInfo.meta";
                        ValueConverter.EncryptFile(appInfoFilePath, encriptedFilePath, AppManager.Salt, AppManager.Pwd);
                        // The plain XML is removed after encryption so that only AppInfo.meta ends
                        // up in the archive.
                        File.Delete(appInfoFilePath);

                        // The temporary archive sits beside the work folder, e.g. "Plugins\Sales
                        // {A1}.thr", so it is not packed into itself.
                        String tempThreadFilePath = threadFileFolderPath + ".thr";
                        CreateZip(tempThreadFilePath, txtPassword.Text, threadFileFolderPath);
                        SaveFileDialog fdDialog = new SaveFileDialog();
                        fdDialog.AddExtension = true;
                        fdDialog.DefaultExt = ".thr";
                        fdDialog.Filter = "Thread Files(*.thr)|*.thr";
                        fdDialog.FileName = projectName + ".thr";
                        // Cancelling returns false before the work folder is removed, and
                        // btnCreate then reports a deployment error.
                        if (fdDialog.ShowDialog() == DialogResult.OK)
                            threadFilePath = fdDialog.FileName;
                        else return false;
                        // Overwrite is allowed, so choosing an existing .thr file replaces it.
                        File.Copy(tempThreadFilePath, threadFilePath, true);
                        Directory.Delete(threadFileFolderPath, true);
                        return true;
                    }
                    catch
                    {
                        // Any file, encryption or zip failure inside this block turns into a false
                        // result instead of an exception.
                        return false;
                    }
                }
                else return false;
            }
            else return false;
        }

        /// <summary>
        /// Zips every file under folderName into outPathname, with entry names relative to that
        /// folder and an optional password.
        /// </summary>
        public void CreateZip(string outPathname, string password, string folderName)
        {

            FileStream fsOut = File.Create(outPathname);
            ZipOutputStream zipStream = new ZipOutputStream(fsOut);

            zipStream.SetLevel(9); //0-9, 9 being the highest level of compression

            // An empty password leaves the archive unencrypted.
            if (password != "")        // optional. Null is the same as not setting.
                zipStream.Password = password;

            // Length of the root path plus one for the separator, so entry names start after it;
            // e.g. folderName "C:\P\X" gives 7, and "C:\P\X\sub\a.txt" becomes entry "sub\a.txt".
            int folderOffset = folderName.Length + (folderName.EndsWith("\\") ? 0 : 1);

            // The extra file is copied into the package folder before compression so it is packed
            // with the generated files.
            if (otherFilePath != "")
            {
                try
                {
                    String fileName = System.IO.Path.GetFileName(otherFilePath);
                    String sourcePath = System.IO.Path.GetDirectoryName(otherFilePath);
                    String sourceFolderName = folderName;

                    String sourceFile = System.IO.Path.Combine(sourcePath, fileName);
                    String destFile = System.IO.Path.Combine(sourceFolderName, fileName);
                    System.IO.File.Copy(sourceFile, destFile, true);
                }
                catch { }
            }

            CompressFolder(folderName, zipStream, folderOffset);

            // Making the zip stream own the file stream lets the single Close also close fsOut and
            // finish the archive.
            zipStream.IsStreamOwner = true;
            zipStream.Close();
        }


        /// <summary>
        /// Adds the files of this folder first, then recurses into each subfolder, always with the
        /// root's offset so nested entries keep their relative paths.
        /// </summary>
        private void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
        {

            string[] files = Directory.GetFiles(path);

            foreach (string filename in files)
            {

                FileInfo fi = new FileInfo(filename);

                string entryName = filename.Substring(folderOffset); // Makes the name in zip based on the folder
                // After CleanName, "sub\a.txt" is stored as "sub/a.txt".
                entryName = ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction
                ZipEntry newEntry = new ZipEntry(entryName);
                newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity

                // To permit the zip to be unpacked by built-in extractor in WinXP and Server2003, WinZip 8, Java, and other older code,
                // you need to do one of the following: Specify UseZip64.Off, or set the Size.
                // If the file may be bigger than 4GB, or you do not need WinXP built-in compatibility, you do not need either,
                // but the zip will be in Zip64 format which not all utilities can understand.
                newEntry.Size = fi.Length;

                zipStream.PutNextEntry(newEntry);

                // Zip the file in buffered chunks
                // the "using" will close the stream even if an exception occurs
                byte[] buffer = new byte[4096];
                using (FileStream streamReader = File.OpenRead(filename))
                {
                    // Streams the file through the 4096-byte buffer instead of reading it into
                    // memory whole.
                    ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                zipStream.CloseEntry();
            }
            // Recursion ends at folders with no subdirectories.
            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset);
            }
        }

        /// <summary>
        /// Only records the chosen file; nothing is copied until a deploy runs CreateZip.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog fdDialog = new OpenFileDialog();
            if (fdDialog.ShowDialog() == DialogResult.OK)
            {
                lblFolderPath.Text = fdDialog.FileName;
                otherFilePath = fdDialog.FileName;
            }
        }

        /// <summary>
        /// Reads the root Project element's Type and the first Connection element, loads matching
        /// database rows, and fills ddlProjects with what can be deployed.
        /// </summary>
        private void SetDetailsProject()
        {
            lblPrjPath.Text = this.path;
            String con = "";
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlNode node = document.SelectSingleNode("Project");
            String projectType = node.Attr("Type");

            XmlNode connectionNode = document.SelectSingleNode("//Connection");
            con = "server=" + connectionNode.Attr("Server") + ";database=" + connectionNode.Attr("Database");
            // Globals are updated before the connection test, so TestConnection checks exactly
            // these settings, and ZipProject later builds its connection string from them.
            Globals.DbConnection.Server = connectionNode.Attr("Server");
            Globals.DbConnection.Database = connectionNode.Attr("Database");


            // The Trusted flag chooses between integrated login, which clears stored credentials,
            // and the Uid/Pwd attributes.
            if (connectionNode.Attr("Trusted").C2Bool() == true)
            {
                con += ";Trusted_Connection=yes;";
                Globals.DbConnection.UserName = "";
                Globals.DbConnection.Password = "";
                Globals.DbConnection.IsTrusted = true;
            }
            else
            {
                con += ";uid=" + connectionNode.Attr("Uid") + ";pwd=" + connectionNode.Attr("Pwd");
                Globals.DbConnection.UserName = connectionNode.Attr("Uid");
                Globals.DbConnection.Password = connectionNode.Attr("Pwd");
                Globals.DbConnection.IsTrusted = false;
            }
            string msg = "";
            Boolean isValid = Globals.DbConnection.TestConnection(out msg);
            if (isValid)
            {
                HCfg.CreateDBConfiguration(con, DatabaseEngine.SqlServer);
                MSDataTier dt = new MSDataTier();
                XmlNode appNode = document.SelectSingleNode("//Application");
                // The application must exist and be system-defined; otherwise the dropdown is not
                // touched and _projecttype keeps its previous value.
                String getAppQry = " select * from tbl_meta_application where application_pid ='" + SqlText(appNode.Attr("ID")) + "' and isnull(systemdefined, 0) =1 ;";
                DataTable dtApp = dt.GetDataTable(getAppQry, new Dictionary<string, object>());
                if (dtApp != null && dtApp.Rows.Count > 0)
                {
                    _projecttype = projectType;
                    if (projectType.ToLower() == "application")
                    {
                        ddlProjects.Items.Clear();

                        RadListDataItem item = null;
                        item = new RadListDataItem();
                        item.Text = appNode.Attr("Name");
                        item.Value = appNode.Attr("ID");
                        // Tag carries the version that btnCreate later passes to ZipProject.
                        item.Tag = appNode.Attr("Version");

                        ddlProjects.Items.Add(item);
                        // Selecting by value makes the single application item the current one.
                        ddlProjects.SelectedValue = appNode.Attr("ID");

                    }
                    else if (projectType.ToLower() == "modules")
                    {
                        // Only system-defined modules marked isolated are candidates for a module
                        // package.
                        String getModQry = " select * from tbl_meta_modules where application_fid ='" + SqlText(appNode.Attr("ID")) + "' and isnull(systemdefined, 0) =1 and isnull(isolated, 0) =1 ;";
                        DataTable dtMods = dt.GetDataTable(getModQry, new Dictionary<string, object>());
                        // Modules come from the XML; each is kept only when a row with the same
                        // module_pid is among the modules just loaded.
                        XmlNodeList list = document.SelectNodes("//Application//Modules//Module");
                        if (list.Count > 0)
                        {
                            RadListDataItem item = null;
                            for (int i = 0; i < list.Count; i++)
                            {
                                DataRow dr = dtMods.SelectSingle("module_pid ='" + SqlText(list[i].Attr("ID")) + "'");
                                if (dr != null)
                                {
                                    item = new RadListDataItem();
                                    item.Text = list[i].Attr("Name");
                                    item.Value = list[i].Attr("ID");
                                    // Tag packs the application ID and module version as "A1|3" so
                                    // btnCreate can split them apart again.
                                    item.Tag = appNode.Attr("ID") + "|" + list[i].Attr("Version");
                                    ddlProjects.Items.Add(item);
                                }
                            }
                            // If no listed module passed the database check, the list is empty and
                            // nothing is selected.
                            if (ddlProjects.Items.Count > 0)
                                ddlProjects.SelectedIndex = 0;
                        }

                    }
                }
                else
                {
                    MessageBox.Show("Application not found.", "Alert Message",
                           MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Database configuration is not valid", "Alert Message",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted SQL string literal, e.g. O'Brien
        /// becomes O''Brien; null is returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds one batch of selects, each preceded by a "--[table]" comment line and each adding
        /// a constant tblprops_pid column that names that table's key column.
        /// </summary>
        private string GetProjectSql(string prjType, string appID, string modID)
        {
            appID = SqlText(appID);
            modID = SqlText(modID);
            String qry = "";
            String condition = "";
            // Application mode filters rows by OwnerApplication and includes only non-isolated
            // modules; module mode filters by OwnerModule and returns just the one isolated
            // module.
            if (prjType.ToLower() == "application")
            {
                condition = " OwnerApplication = '" + appID + "' ";
                qry = @"--[tbl_meta_application]
                        select *,'application_pid' as tblprops_pid from tbl_meta_application where application_pid = '" + appID + "' and isnull(systemdefined, 0) = 1 ; ";
                qry += @"--[tbl_meta_modules]
                        select *,'module_pid' as tblprops_pid from tbl_meta_modules 
                        where application_fid = '" + appID + @"'  
                        and isnull(systemdefined, 0) = 1   and isnull(isolated, 0) = 0 ; ";
            }
            else
            {
                condition = " OwnerModule = '" + modID + "' ";
                // In module mode the application row is fetched without the systemdefined check.
                qry = @"--[tbl_meta_application]
                        select *,'application_pid' as tblprops_pid from tbl_meta_application where application_pid = '" + appID + @"' ; ";
                qry += @"--[tbl_meta_modules]
                        select *,'module_pid' as tblprops_pid from tbl_meta_modules 
                        where module_pid ='" + modID + @"'  and isnull(systemdefined, 0) = 1  and isnull(isolated, 0) = 1 ; ";
            }

            qry += @" --[tbl_meta_entities]
                        select  *,'entity_pid' as tblprops_pid from tbl_meta_entities 
                           where " + condition + @"  
                        and isnull(systemdefined, 0) = 1    and isnull(IsDeleted, 0) =0;";
            qry += @" --[tbl_meta_fieldinfo]
                        select *,'FieldInfo_Pid' as tblprops_pid from tbl_meta_fieldinfo
                        where " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            // This table is filtered only by owner, with no systemdefined or IsDeleted check.
            qry += @" --[tbl_meta_fieldinfo_changes]
                        select *,'FieldInfoChanges_Pid' as tblprops_pid from tbl_meta_fieldinfo_changes
                        where " + condition  ;
            qry += @" --[tbl_meta_entityrelations]
                        select *,'EntityRelation_Pid' as tblprops_pid from tbl_meta_entityrelations
                        where " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            qry += @" --[tbl_meta_layout]
                        select *,'Layout_Pid' as tblprops_pid from tbl_meta_layout  
                        where  " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            qry += @" --[tbl_meta_reports]
                        select *,'Report_Pid' as tblprops_pid from tbl_meta_reports  
                        where  " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
              qry += @" --[tbl_CORE_Workflows]
                        select *,'Workflow_Pid' as tblprops_pid from tbl_CORE_Workflows  
                        where  " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            qry += @" --[tbl_CORE_WorkflowScenarios]
                        select *,'WFScenario_Pid' as tblprops_pid from tbl_CORE_WorkflowScenarios  
                        where  " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;"; 
            qry += @" --[tbl_core_reportfolders]
                        select *,'ReportFolder_Pid' as tblprops_pid from tbl_core_reportfolders  
                        where " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            qry += @"--[tbl_meta_menusystem] 
                        select *,'Menu_Pid' as tblprops_pid from tbl_meta_menusystem  
                        where " + condition + @"  
                            and isnull(tbl_meta_menusystem.systemdefined, 0) = 1 ;";
            qry += @" --[tbl_meta_actionbuttons]
                        select *,'ActionButton_Pid' as tblprops_pid from tbl_meta_actionbuttons  
                        where  " + condition + @"  
                            and isnull(systemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            // Predefined lists have no owner filter of their own; they are chosen through the
            // owner of their values in tbl_meta_predefinedlistvalues.
            qry += @" --[tbl_meta_predefinedlist]
                        select *,'PredDefList_Pid' as tblprops_pid from tbl_meta_predefinedlist  
                        where PredDefList_Pid in(select PredDefList_fid from tbl_meta_predefinedlistvalues where " + condition + @"  
                            and isnull(systemdefined, 0) = 1 );";
            qry += @" --[tbl_meta_predefinedlistvalues]
                        select *,'PredDefListValue_Pid' as tblprops_pid from tbl_meta_predefinedlistvalues  
                        where " + condition + @"  
                            and isnull(systemdefined, 0) = 1 ;";
            qry += @" --[tbl_sys_permissionlist]
                        select *,'Permission_Pid' as tblprops_pid from tbl_sys_permissionlist  
                        where  " + condition + @"  
                            and isnull(systemdefined, 0) = 1 ;";
            // Resources use the issystemdefined column rather than systemdefined.
            qry += @" --[tbl_core_resources]
                        select *,'Resources_Pid' as tblprops_pid from tbl_core_resources  
                        where  " + condition + @"  
                            and isnull(issystemdefined, 0) = 1   and isnull(IsDeleted, 0) =0;";
            
            return qry;
        }
    }
}
