/*
 * UI-driven integration tests for the project menu: each test opens the main window, clicks
 * through its menus and answers the dialogs that follow, then checks the rows written to the erp3
 * database and the project, thread and metadata files written to disk. The answers are chained on
 * a Ui script in the order the forms, message boxes and file dialogs are expected to appear, and
 * Run starts the menu command that sets them off. Helpers here seed application rows, write
 * project files by hand and fill the connection dialog. Each test gets its own temp folder and
 * main window, both removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BackEnd.Tests.SqlServer;
using ERP_Serialize;
using ERP_Serialize.Globals;
using HelperLib.Conversion;
using HelperLib.DAL;
using ICSharpCode.SharpZipLib.Zip;
using Telerik.WinControls.UI;
using Xunit;

namespace BackEnd.Tests.ERP
{
    /// <summary>
    /// Sharing the SqlServer collection gives every test the same server fixture, and xUnit runs
    /// tests in one collection one after another, so the shared database and the static connection
    /// settings are never used by two tests at once.
    /// </summary>
    [Collection("SqlServer")]
    public class ProgramJobTests : IDisposable
    {
        /// <summary>
        /// Supplies the server name and the connection string used both by the UI under test and by
        /// the direct database checks.
        /// </summary>
        private readonly SqlServerFixture server;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder; the "N"
        /// format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each test gets its own main window, which Menu searches for its single RadMenu.
        /// </summary>
        private readonly MdiMain main = new MdiMain();

        /// <summary>
        /// The folder must exist before tests or ProjectFile write into it, and the main window is
        /// shown before any menu item is clicked.
        /// </summary>
        public ProgramJobTests(SqlServerFixture server)
        {
            this.server = server;
            Directory.CreateDirectory(dir);
            main.Show();
        }

        /// <summary>
        /// The recursive delete removes every .prj, .thr, .txt, .meta and .xml file a test left in
        /// the folder.
        /// </summary>
        public void Dispose()
        {
            main.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A new data tier on each call, always against erp3, so checks read what the UI committed
        /// rather than any state held by the forms.
        /// </summary>
        private MSDataTier Db()
        {
            return new MSDataTier(server.ConnectionString("erp3"));
        }

        /// <summary>
        /// Walks the menu one level per text. Single throws when an entry is missing or appears
        /// twice, so a renamed menu fails the test at once instead of clicking the wrong item.
        /// </summary>
        private void Menu(params string[] path)
        {
            ToolStripItemCollection items = main.Controls.OfType<RadMenu>().Single().Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            item.PerformClick();
        }

        /// <summary>
        /// Sets Text directly instead of typing, so key handlers on the control do not run; only
        /// what the form reads on save is exercised.
        /// </summary>
        private static void Set(Control form, string name, string text)
        {
            Ui.Find<Control>(form, name).Text = text;
        }

        private static void Click(Control form, string name)
        {
            Ui.Find<Button>(form, name).PerformClick();
        }

        /// <summary>
        /// LinkLabel has no public click method, so the protected OnLinkClicked is called through
        /// reflection with the first link, which raises the form's LinkClicked handlers.
        /// </summary>
        private static void ClickLink(Control form, string name)
        {
            var link = Ui.Find<LinkLabel>(form, name);
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        /// <summary>
        /// Returns a handler that fills and saves the connection dialog. The defaults are the
        /// fixture's valid login; a wrong password or a missing database makes the save report the
        /// server's error instead.
        /// </summary>
        private Action<DatabaseConfiguration> Connect(string database = "erp3", string password = SqlServerFixture.Password, string user = SqlServerFixture.User)
        {
            return dc =>
            {
                Set(dc, "txtServer", server.Server);
                Set(dc, "txtDatabase", database);
                Set(dc, "txtUserName", user);
                Set(dc, "txtDbPassword", password);
                Click(dc, "btnSave");
            };
        }

        /// <summary>
        /// Seeds a system-defined application; for code "STK" the name is "Name of STK" and the
        /// description "about STK". Execute's result is asserted, so a failed insert stops the test
        /// before any UI runs.
        /// </summary>
        private void AddApplication(string id, string code)
        {
            Assert.True(Db().Execute("insert into tbl_meta_application (application_pid, appcode, appname, AppDescription, systemdefined) values (@id, @code, @name, @about, 1)",
                new Dictionary<string, object> { ["@id"] = id, ["@code"] = code, ["@name"] = "Name of " + code, ["@about"] = "about " + code }));
        }

        /// <summary>
        /// Writes dir/name.prj by joining strings, so nothing is escaped and callers pass XML that
        /// is already escaped. The application fragment must contain "&lt;Modules/&gt;", which is
        /// swapped for the module list; passing a bad password gives a project whose connection
        /// fails on load.
        /// </summary>
        private string ProjectFile(string name, string type, string application, string modules, string password = SqlServerFixture.Password)
        {
            string path = Path.Combine(dir, name + ".prj");
            File.WriteAllText(path, "<Project Version='1.0' Name='" + name + "' Type='" + type + "'>" + application.Replace("<Modules/>", "<Modules>" + modules + "</Modules>")
                + "<Connection Server='" + server.Server + "' Database='erp3' Uid='" + SqlServerFixture.User + "' Pwd='" + password + "' Trusted= 'No'  /></Project>");
            return path;
        }

        [Fact]
        public void DatabaseConfigurationChecksSavesAndTests()
        {
            // Each empty field is checked in turn: every save that fails produces one message, and
            // the next handler fixes that field and clears the next one.
            var run = new Ui()
                .On<DatabaseConfiguration>(dc => { Set(dc, "txtServer", ""); Click(dc, "btnSave"); }).Message()
                .On<DatabaseConfiguration>(dc => { Set(dc, "txtServer", server.Server); Set(dc, "txtDatabase", ""); Click(dc, "btnSave"); }).Message()
                .On<DatabaseConfiguration>(dc => { Set(dc, "txtDatabase", "erp3"); Set(dc, "txtUserName", ""); Click(dc, "btnSave"); }).Message()
                .On<DatabaseConfiguration>(dc => { Set(dc, "txtUserName", "sa"); Set(dc, "txtDbPassword", ""); Click(dc, "btnSave"); }).Message()
                .On<DatabaseConfiguration>(dc =>
                {
                    // Ticking Trusted must disable the user name box; the save that follows is not
                    // a field prompt, as checked on message index 4.
                    Ui.Find<RadCheckBox>(dc, "chkTrusted").Checked = true;
                    Assert.False(Ui.Find<RadTextBox>(dc, "txtUserName").Enabled);
                    Click(dc, "btnSave");
                }).Message()
                .On<DatabaseConfiguration>(dc => { Ui.Find<RadCheckBox>(dc, "chkTrusted").Checked = false; Connect(password: "wrong")(dc); }).Message()
                .On<DatabaseConfiguration>(Connect(database: "nodb")).Message()
                .On<DatabaseConfiguration>(Connect())
                .On<Frm_ApplicationProject>(f => f.Close());
            // Clears the stored server so that the New Project command shows the connection dialog
            // first, as the first handler expects.
            DbConnection.Server = "";
            run.Run(() => Menu("Project", "New Project", "Application Project"));

            // The first four messages must be exactly the field prompts, in field order: server,
            // database, user, password.
            Assert.Equal(new[] { "Enter server name.", "Enter database name.", "Enter database username.", "Enter database password." }, run.Messages.Take(4));
            Assert.DoesNotContain("Enter", run.Messages[4]);
            Assert.StartsWith("Login failed for user 'sa'.", run.Messages[5]);
            Assert.StartsWith("Cannot open database \"nodb\" requested by the login.", run.Messages[6]);
            // Only the last Connect succeeds, so the static connection settings must hold its
            // values, not the wrong password or "nodb".
            Assert.Equal(new[] { server.Server, "erp3", "sa", SqlServerFixture.Password }, new[] { DbConnection.Server, DbConnection.Database, DbConnection.UserName, DbConnection.Password });
            // After a successful save the connection dialog must no longer be open.
            Assert.Null(Ui.Open<DatabaseConfiguration>());
        }
    
        [Fact]
        public void NewApplicationProject()
        {
            AddApplication("App_Existing", "EXIST");
            string prj = Path.Combine(dir, "Billing.prj");
            // Returns a handler that fills every field and saves; each call below leaves one field
            // empty or invalid, so each save draws one message.
            Action<Frm_ApplicationProject> fill(string project, string code, string name, string version) => f =>
            {
                Set(f, "txtProjectName", project);
                Set(f, "txtAppCode", code);
                Set(f, "txtAppName", name);
                Set(f, "txtVersion", version);
                Set(f, "txtDescription", "Bills and payments");
                Click(f, "btnSave");
            };
            // Order matters: empty project, code, name and version; then "1.0", which is refused
            // because the accepted versions here have three parts; then the code EXIST seeded
            // above; the last save succeeds and answers the save dialog with prj.
            var ui = new Ui()
                .On(Connect())
                .On(fill("", "BIL", "Billing App", "1.0.0")).Message()
                .On(fill("Billing", "", "Billing App", "1.0.0")).Message()
                .On(fill("Billing", "BIL", "", "1.0.0")).Message()
                .On(fill("Billing", "BIL", "Billing App", "")).Message()
                .On(fill("Billing", "BIL", "Billing App", "1.0")).Message()
                .On(fill("Billing", "EXIST", "Billing App", "1.0.0")).Message()
                .On(fill("Bill's & Co", "BIL", "Billing App", "1.2.3")).File(prj);
            ui.Run(() => Menu("Project", "New Project", "Application Project"));

            Assert.Equal(new[] { "Enter Project Name.", "Enter Application Code.", "Enter Application Name.", "Enter Application Version.",
                "Please enter valid version text.", "Application Code already exists, Please enter other application code." }, ui.Messages);
            // The ID is derived from the application name: "Billing App" becomes "App_BillingApp",
            // spaces dropped and "App_" put in front.
            DataTable row = Db().GetDataTable("select * from tbl_meta_application where application_pid = 'App_BillingApp'", null);
            Assert.Equal(new object[] { "App_BillingApp", "BIL", "Billing App", "Bills and payments", true }, row.Rows[0].ItemArray);
            var doc = new XmlDocument();
            doc.Load(prj);
            // The project name with an apostrophe and an ampersand must load back unchanged, so
            // the saved file escapes them correctly.
            Assert.Equal("Bill's & Co", doc.SelectSingleNode("Project/@Name").Value);
            Assert.Equal("Application", doc.SelectSingleNode("Project/@Type").Value);
            XmlNode app = doc.SelectSingleNode("//Application");
            Assert.Equal(new[] { "Billing App", "BIL", "App_BillingApp", "1.2.3", "Bills and payments" },
                new[] { "Name", "Code", "ID", "Version", "Description" }.Select(a => app.Attributes[a].Value));
            XmlNode conn = doc.SelectSingleNode("//Connection");
            Assert.Equal(new[] { server.Server, "erp3", "sa", SqlServerFixture.Password, "No" },
                new[] { "Server", "Database", "Uid", "Pwd", "Trusted" }.Select(a => conn.Attributes[a].Value));
        }

        /// <summary>
        /// Adds a module row to the grid's table, then enters its cells through the grid. (Mono's grid
        /// adds blank rows to its table when the current cell moves, so the test does not move it.)
        /// </summary>
        private static void TypeModule(RadGridView grid, string name, string version, string description)
        {
            var table = (DataTable)grid.DataSource;
            table.Rows.Add();
            // Processes pending messages so the grid has picked up the new table row before its
            // Rows collection is indexed.
            Application.DoEvents();
            // The new row is the table's last, and the same index is used on the grid, so grid
            // order must match table order.
            int row = table.Rows.Count - 1;
            // Cells 1 to 3 hold name, version and description; cell 0 is the module ID, which the
            // grid does not let the user edit.
            grid.Rows[row].Cells[1].Value = name;
            grid.Rows[row].Cells[2].Value = version;
            grid.Rows[row].Cells[3].Value = description;
        }

        [Fact]
        public void NewModuleProject()
        {
            AddApplication("App_Stock", "STK");
            string prj = Path.Combine(dir, "Stock.prj");
            // Counts every application, seeded ones included, since the dropdown must list them
            // all.
            int apps = Convert.ToInt32(Db().GetValue("select count(*) from tbl_meta_application", null));
            var ui = new Ui()
                .On(Connect())
                .On<Frm_ModuleProject>(f =>
                {
                    var ddl = Ui.Find<RadDropDownList>(f, "ddlApps");
                    Assert.Equal(apps, ddl.Items.Count);
                    // The first application is selected by default before the test chooses
                    // App_Stock.
                    Assert.Equal(0, ddl.SelectedIndex);
                    ddl.SelectedValue = "App_Stock";
                    Set(f, "txtProjectName", "Stock");
                    var grid = Ui.Find<RadGridView>(f, "gvModuleList");
                    TypeModule(grid, "Stock Moves", "1.0.0", "Moves between stores & 'bins'");
                    TypeModule(grid, "Counts", "2.1.0", "Stock taking");
                    Click(f, "btnSave");
                }).File(prj);
            ui.Run(() => Menu("Project", "New Project", "Module Project"));

            // Sorting by module_pid puts Module_Counts before Module_StockMoves; IDs drop the
            // spaces from the name after "Module_", and new modules are saved with isolated set.
            DataTable rows = Db().GetDataTable("select module_pid, application_fid, modulename, ModuleDescription, systemdefined, isolated from tbl_meta_modules where application_fid = 'App_Stock' order by module_pid", null);
            Assert.Equal(new object[] { "Module_Counts", "App_Stock", "Counts", "Stock taking", true, true }, rows.Rows[0].ItemArray);
            Assert.Equal("Module_StockMoves", rows.Rows[1]["module_pid"]);
            var doc = new XmlDocument();
            doc.Load(prj);
            Assert.Equal("Modules", doc.SelectSingleNode("Project/@Type").Value);
            Assert.Equal("STK", doc.SelectSingleNode("//Application/@Code").Value);
            Assert.Equal("Moves between stores & 'bins'", doc.SelectSingleNode("//Module[@ID='Module_StockMoves']/@Description").Value);
            // The file keeps modules in the order they were entered in the grid, unlike the sorted
            // query above.
            Assert.Equal(new[] { "Module_StockMoves|1.0.0", "Module_Counts|2.1.0" },
                doc.SelectNodes("//Module").Cast<XmlNode>().Select(m => m.Attributes["ID"].Value + "|" + m.Attributes["Version"].Value));
        }

        [Fact]
        public void ModuleVersionsAreChecked()
        {
            AddApplication("App_Versions", "VER");
            string prj = Path.Combine(dir, "Bad.prj");
            var ui = new Ui()
                .On(Connect())
                .On<Frm_ModuleProject>(f =>
                {
                    // Typing version "1.0" draws the first message while the row is entered,
                    // before any save.
                    Ui.Find<RadDropDownList>(f, "ddlApps").SelectedValue = "App_Versions";
                    Set(f, "txtProjectName", "Bad");
                    TypeModule(Ui.Find<RadGridView>(f, "gvModuleList"), "Bad Module", "1.0", "");
                }).Message()
                .On<Frm_ModuleProject>(f => Click(f, "btnSave")).Message()
                .On<Frm_ModuleProject>(f =>
                {
                    var grid = Ui.Find<RadGridView>(f, "gvModuleList");
                    // The ID column must refuse editing while the name column accepts it.
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    Assert.False(grid.BeginEdit(true));
                    grid.CurrentCell = grid.Rows[0].Cells[1];
                    Assert.True(grid.BeginEdit(true));
                    grid.EndEdit();
                    // Nothing is written for the bad module until a save succeeds; GetValue's
                    // count is compared as a boxed int.
                    Assert.Equal(0, Db().GetValue("select count(*) from tbl_meta_modules where module_pid = 'Module_BadModule'", null));
                    // Fixing the version to three parts lets the later save pass.
                    grid.Rows[0].Cells[2].Value = "1.0.1";
                    TypeModule(grid, "Good Module", "1.2.0", "");
                    // Moving the current cell added blank rows; the grid drops them when it loses focus, as on a click.
                    Ui.Find<Button>(f, "btnSave").Focus();
                    Click(f, "btnSave");
                }).File(prj);
            ui.Run(() => Menu("Project", "New Project", "Module Project"));
            // Exactly two messages: one from entering the cell, one from the failed save.
            Assert.Equal(new[] { "Please enter valid version text.", "Not a valid version text in any of the module." }, ui.Messages);
            Assert.Equal(2, Db().GetValue("select count(*) from tbl_meta_modules where application_fid = 'App_Versions'", null));
            var doc = new XmlDocument();
            doc.Load(prj);
            // Both modules keep their corrected versions in grid order.
            Assert.Equal(new[] { "1.0.1", "1.2.0" }, doc.SelectNodes("//Module/@Version").Cast<XmlNode>().Select(v => v.Value));
        }
    
        [Fact]
        public void LoadExistingProjects()
        {
            AddApplication("App_Ledger", "LED");
            string prj = ProjectFile("Ledger", "Application", "<Application Name='Ledger' Code='LED' ID='App_Ledger' Version='1.0.0' Description='Old'><Modules/></Application>", "");
            // The open dialog is answered first, then each form in the order the links and buttons
            // open them.
            var ui = new Ui()
                .File(prj)
                .On<Frm_ApplicationProject>(f =>
                {
                    // Loading fills every field from the file; the project name and the
                    // application name are both "Ledger" here.
                    Assert.Equal(new[] { "Ledger", "Ledger", "LED", "1.0.0", "Old" }, new[] { "txtProjectName", "txtAppName", "txtAppCode", "txtVersion", "txtDescription" }.Select(n => Ui.Find<Control>(f, n).Text));
                    // An existing application's code cannot be changed.
                    Assert.False(Ui.Find<Control>(f, "txtAppCode").Enabled);
                    // The deploy link opens the deploy form, which the next handler closes.
                    ClickLink(f, "lbDeploy");
                })
                .On<DeployProjects>(d => d.Close())
                .On<Frm_ApplicationProject>(f => ClickLink(f, "lbCS"))
                .On<DatabaseConfiguration>(dc => dc.Close())
                .On<Frm_ApplicationProject>(f =>
                {
                    Set(f, "txtAppName", "General Ledger");
                    Set(f, "txtDescription", "Accounts");
                    Click(f, "btnSave");
                });
            ui.Run(() => Menu("Project", "Load Existing Project"));
            // Saving an existing project updates the application row in place instead of inserting
            // a new one.
            Assert.Equal(new object[] { "General Ledger", "Accounts" }, Db().GetDataTable("select appname, AppDescription from tbl_meta_application where application_pid = 'App_Ledger'", null).Rows[0].ItemArray);
            var doc = new XmlDocument();
            doc.Load(prj);
            Assert.Equal("Accounts", doc.SelectSingleNode("//Application/@Description").Value);
            Assert.Equal("General Ledger", doc.SelectSingleNode("//Application/@Name").Value);
            // The project name is kept even though the application name changed.
            Assert.Equal("Ledger", doc.SelectSingleNode("Project/@Name").Value);

            // Values are positional: ID, application, name, description, then two flags.
            Assert.True(Db().Execute("insert into tbl_meta_modules values ('Module_JournalEntries', 'App_Ledger', 'Journals', '', 1, 1)"));
            string modules = ProjectFile("Ledger Modules", "Modules", "<Application Name='Ledger' Code='LED' ID='App_Ledger'><Modules/></Application>",
                "<Module Name='Journal Entries' ID='Module_JournalEntries' Version='1.0.0' Description='Entries' />");
            string broken = ProjectFile("Broken", "Application", "<Application Name='Ledger' Code='LED' ID='App_Ledger'><Modules/></Application>", "", "wrong");
            ui = new Ui()
                .File(modules)
                .On<Frm_ModuleProject>(f =>
                {
                    Assert.Equal("App_Ledger", Ui.Find<RadDropDownList>(f, "ddlApps").SelectedValue);
                    // The loaded grid table holds ID, name, version and description from the file,
                    // in that column order.
                    Assert.Equal(new object[] { "Module_JournalEntries", "Journal Entries", "1.0.0", "Entries" }, ((DataTable)Ui.Find<RadGridView>(f, "gvModuleList").DataSource).Rows[0].ItemArray);
                    Click(f, "btnSave");
                });
            ui.Run(() => Menu("Project", "Load Existing Project"));
            // Saving the module project writes the file's module name and description over the
            // seeded values.
            Assert.Equal(new object[] { "Journal Entries", "Entries" }, Db().GetDataTable("select modulename, ModuleDescription from tbl_meta_modules where module_pid = 'Module_JournalEntries'", null).Rows[0].ItemArray);
            // Loading a project whose connection uses the wrong password shows the login error and
            // opens no project form.
            ui = new Ui().File(broken).Message();
            ui.Run(() => Menu("Project", "Load Existing Project"));
            Assert.StartsWith("Login failed for user 'sa'.", ui.Messages[0]);
            Assert.Null(Ui.Open<Frm_ApplicationProject>());
        }

        [Fact]
        public void DeployAnApplicationProject()
        {
            AddApplication("App_Payroll", "PAY");
            // Module_Pay and Entity_Slip get 0 as the last value, Entity_Old gets 1; only
            // Entity_Slip is expected in the deployed metadata.
            Assert.True(Db().Execute("insert into tbl_meta_modules values ('Module_Pay', 'App_Payroll', 'Pay', '', 1, 0); " +
                "insert into tbl_meta_entities values ('Entity_Slip', 'App_Payroll', null, 1, 0); insert into tbl_meta_entities values ('Entity_Old', 'App_Payroll', null, 1, 1)"));
            string prj = ProjectFile("Payroll", "Application", "<Application Name='Payroll' Code='PAY' ID='App_Payroll' Version='2.0.1'><Modules/></Application>", "");
            string extra = Path.Combine(dir, "notes.txt"), thr = Path.Combine(dir, "Payroll.thr");
            File.WriteAllText(extra, "read me");
            // Order: the project file dialog, btnOpen with a dialog for an extra file, btnCreate
            // with a save dialog for the .thr file, then the result message.
            var ui = new Ui()
                .File(prj)
                .On<DeployProjects>(d =>
                {
                    Assert.Equal("Payroll", Ui.Find<RadDropDownList>(d, "ddlProjects").SelectedItem.Text);
                    Click(d, "btnOpen");
                })
                .File(extra)
                .On<DeployProjects>(d => Click(d, "btnCreate"))
                .File(thr)
                .Message();
            ui.Run(() => Menu("Project", "Deploy Project"));
            Assert.Equal("Successfully done project deployment.", ui.Messages[0]);

            var zip = new ZipFile(thr) { Password = "1234" };
            // Sorting with the ordinal comparer makes the upper-case names come before "notes.txt"
            // whatever the culture.
            Assert.Equal(new[] { "AppInfo.meta", "Thread.inf", "notes.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
            string thread = new StreamReader(zip.GetInputStream(zip.GetEntry("Thread.inf"))).ReadToEnd();
            Assert.Contains("<Thread Type='Application'>", thread);
            Assert.Contains("<Application ID= 'App_Payroll' Version='2.0.1' Name='Payroll'>", thread);
            string meta = Path.Combine(dir, "AppInfo.meta"), xml = Path.Combine(dir, "AppInfo.xml");
            // The metadata entry is extracted to disk because DecryptFile works on file paths; the
            // archive is closed only after the extraction.
            using (var file = File.Create(meta)) zip.GetInputStream(zip.GetEntry("AppInfo.meta")).CopyTo(file);
            zip.Close();
            ValueConverter.DecryptFile(meta, xml, AppManager.Salt, AppManager.Pwd);
            var ds = new DataSet();
            // ReadSchema restores table names and column types from the schema written into the
            // XML.
            ds.ReadXml(xml, XmlReadMode.ReadSchema);
            // The metadata holds 17 tables, with tbl_meta_application first and tbl_core_resources
            // last.
            Assert.Equal(17, ds.Tables.Count);
            Assert.Equal("tbl_meta_application", ds.Tables[0].TableName);
            Assert.Equal("tbl_core_resources", ds.Tables[16].TableName);
            Assert.Equal("module_pid", ds.Tables["tbl_meta_modules"].Rows[0]["tblprops_pid"]);
            // Assert.Single fails if Entity_Old also appears, so the entity seeded with last value
            // 1 must be left out.
            Assert.Equal("Entity_Slip", ((DataRow)Assert.Single(ds.Tables["tbl_meta_entities"].Rows))["entity_pid"]);
        }

        [Fact]
        public void DeployListsModulesAndNeedsTheApplication()
        {
            AddApplication("App_Hr", "HR");
            // Module_Leave gets 1 as its last value and Module_Staff 0; only Module_Leave is
            // expected in the deploy list.
            Assert.True(Db().Execute("insert into tbl_meta_modules values ('Module_Leave', 'App_Hr', 'Leave', '', 1, 1); insert into tbl_meta_modules values ('Module_Staff', 'App_Hr', 'Staff', '', 1, 0)"));
            // Module_Gone is in the file but not in the database, and Staff is in both but has
            // last value 0, so neither is listed.
            string prj = ProjectFile("Hr", "Modules", "<Application Name='Hr' Code='HR' ID='App_Hr'><Modules/></Application>",
                "<Module Name='Leave &amp; Sick&apos;s' ID='Module_Leave' Version='1.1.0' /><Module Name='Staff' ID='Module_Staff' Version='1.0.0' /><Module Name='Gone' ID='Module_Gone' Version='1.0.0' />");
            string gone = ProjectFile("Gone", "Modules", "<Application Name='Hr' Code='HR' ID='App_Hr'><Modules/></Application>", "<Module Name='Gone' ID='Module_Gone' Version='1.0.0' />");
            string ghost = ProjectFile("Ghost", "Application", "<Application Name='Ghost' Code='GH' ID='App_Ghost' Version='1.0.0'><Modules/></Application>", "");
            string thr = Path.Combine(dir, "Leave.thr");
            var ui = new Ui()
                .File(prj)
                .On<DeployProjects>(d =>
                {
                    var list = Ui.Find<RadDropDownList>(d, "ddlProjects");
                    // The dropdown values are module IDs, not names.
                    Assert.Equal(new object[] { "Module_Leave" }, list.Items.Cast<RadListDataItem>().Select(i => i.Value));
                    Click(d, "btnCreate");
                })
                .File(thr)
                .Message();
            ui.Run(() => Menu("Project", "Deploy Project"));
            var zip = new ZipFile(thr) { Password = "1234" };
            string thread = new StreamReader(zip.GetInputStream(zip.GetEntry("Thread.inf"))).ReadToEnd();
            zip.Close();
            var inf = new XmlDocument();
            inf.LoadXml(thread);
            // The name was escaped in the project file and must parse back as "Leave & Sick's"
            // from the thread XML.
            Assert.Equal(new[] { "Module_Leave", "1.1.0", "Leave & Sick's" }, new[] { "ID", "Version", "Name" }.Select(a => inf.SelectSingleNode("//Module").Attributes[a].Value));

            // A project whose only module is missing from the database gives an error on create,
            // after which the form is closed.
            ui = new Ui().File(gone).On<DeployProjects>(d => Click(d, "btnCreate")).Message().On<DeployProjects>(d => d.Close());
            ui.Run(() => Menu("Project", "Deploy Project"));
            Assert.Equal("Error in project deployment.", ui.Messages[0]);

            // A project naming an application that is not in the table gives its message on load,
            // and the form is closed.
            ui = new Ui().File(ghost).Message().On<DeployProjects>(d => d.Close());
            ui.Run(() => Menu("Project", "Deploy Project"));
            Assert.Equal("Application not found.", ui.Messages[0]);
        }
    }
}
