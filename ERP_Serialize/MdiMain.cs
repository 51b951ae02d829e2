/*
 * Provides the studio's main window, whose Project menu starts each workflow in a modal dialog.
 * New-project items record the project kind in ProjectStatus.ProjectType and open
 * DatabaseConfiguration. Loading an existing .prj file copies its connection attributes into the
 * static DbConnection settings and tests them, then opens the application or module editor for
 * that file. Deploy passes the chosen .prj path to DeployProjects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using System.Xml;
using HelperLib.Conversion;
using HelperLib.Extensions;
using ERP_Serialize.Globals;

namespace ERP_Serialize
{
    public class MdiMain : RadForm
    {
        private RadMenu radMenu1;
        private RadMenuItem radMenuItem1;
        private RadMenuItem menu_NewProject;
        private RadMenuItem menu_AppProject;
        private RadMenuItem menu_ModuleProject;
        private RadMenuItem menu_Existing;
        private RadMenuItem menu_Deploy;
        private RadMenuItem menu_Exit;
        private System.ComponentModel.IContainer components = null;

        public MdiMain()
        {
            InitializeComponent();
        }

        private void MdiMain_Load(object sender, EventArgs e)
        {
            // The designer's 348x237 client size is replaced at load with a 1024x700 window,
            // centred on screen.
            this.Size = new Size(1024, 700);
            this.CenterToScreen();
            this.Focus();
        }

        private void menu_AppProject_Click(object sender, EventArgs e)
        {
            DatabaseConfiguration dc = new DatabaseConfiguration(true);
            // The project type is set after the dialog is constructed but before it is shown.
            ProjectStatus.ProjectType = "Application";
            dc.ShowDialog();
        }

        private void menu_ModuleProject_Click(object sender, EventArgs e)
        {
            DatabaseConfiguration dc = new DatabaseConfiguration(true);
            ProjectStatus.ProjectType = "Module";
            dc.ShowDialog();
        }

        private void menu_Existing_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();            
            fd.DefaultExt = ".prj";
            fd.Filter = "Project Files(*.prj)|*.prj";

            if (fd.ShowDialog() == DialogResult.OK)
            {
                var _file           = fd.SafeFileName;
                XmlDocument xmldoc  = new XmlDocument();
                // With a null resolver, Load fetches no external resources the file refers to.
                xmldoc.XmlResolver  = null;
                xmldoc.Load(fd.FileName);
                // The path is relative to the document, so it matches only a root element named
                // Project.
                var xnode           = xmldoc.SelectSingleNode("Project");
                var _projType       = xnode.Attr("Type");

                //Get the Connection Details From the Project XML
                var cnode = xmldoc.SelectSingleNode("//Connection");
                // Only a result equal to true marks the connection trusted; any other value clears
                // the flag.
                if (cnode.Attr("Trusted").C2Bool()==true) DbConnection.IsTrusted = true;
                else DbConnection.IsTrusted = false;
                DbConnection.Server             = cnode.Attr("Server");
                DbConnection.Database           = cnode.Attr("Database");
                DbConnection.UserName           = cnode.Attr("Uid");
                DbConnection.Password           = cnode.Attr("Pwd");
                string _err_msg                 = "";

                // On failure the handler returns before any project form opens, but DbConnection
                // keeps the values just read from the file.
                bool _resp = DbConnection.TestConnection(out _err_msg);
                if (_resp == false)
                {
                    MessageBox.Show(_err_msg, "Error Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The type is compared in lower case, so "Application" or "Modules" in any casing
                // picks a form; any other type opens nothing.
                if (_projType.ToLower() == "application")
                {
                    Frm_ApplicationProject fap = new Frm_ApplicationProject(fd.FileName);
                    fap.ShowDialog();
                }
                else if (_projType.ToLower() == "modules")
                {
                    Frm_ModuleProject fmp = new Frm_ModuleProject(fd.FileName);
                    fmp.ShowDialog();
                }
            }
        }

        private void menu_Deploy_Click(object sender, EventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.DefaultExt = ".prj";
            fd.Filter = "Project Files(*.prj)|*.prj";

            if (fd.ShowDialog() == DialogResult.OK)
            {
                DeployProjects fdp = new DeployProjects(fd.FileName);
                ProjectStatus.ProjectType = "Deploy";
                fdp.ShowDialog();
            }
        }

        private void menu_Exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the Project menu with New Project (Application and Module), Load Existing, Deploy
        /// and Exit, and wires each leaf item's Click to its handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MdiMain));
            this.radMenu1 = new Telerik.WinControls.UI.RadMenu();
            this.radMenuItem1 = new Telerik.WinControls.UI.RadMenuItem();
            this.menu_NewProject = new Telerik.WinControls.UI.RadMenuItem();
            this.menu_AppProject = new Telerik.WinControls.UI.RadMenuItem();
            this.menu_ModuleProject = new Telerik.WinControls.UI.RadMenuItem();
            this.menu_Existing = new Telerik.WinControls.UI.RadMenuItem();
            this.menu_Deploy = new Telerik.WinControls.UI.RadMenuItem();
            this.menu_Exit = new Telerik.WinControls.UI.RadMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.radMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // radMenu1
            // 
            this.radMenu1.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.radMenuItem1});
            this.radMenu1.Location = new System.Drawing.Point(0, 0);
            this.radMenu1.Name = "radMenu1";
            this.radMenu1.Size = new System.Drawing.Size(348, 20);
            this.radMenu1.TabIndex = 2;
            this.radMenu1.Text = "radMenu1";
            // 
            // radMenuItem1
            // 
            this.radMenuItem1.AccessibleDescription = "Project";
            this.radMenuItem1.AccessibleName = "Project";
            this.radMenuItem1.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.menu_NewProject,
            this.menu_Existing,
            this.menu_Deploy,
            this.menu_Exit});
            this.radMenuItem1.Name = "radMenuItem1";
            this.radMenuItem1.Text = "Project";
            this.radMenuItem1.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // menu_NewProject
            // 
            this.menu_NewProject.AccessibleDescription = "New Project";
            this.menu_NewProject.AccessibleName = "New Project";
            this.menu_NewProject.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.menu_AppProject,
            this.menu_ModuleProject});
            this.menu_NewProject.Name = "menu_NewProject";
            this.menu_NewProject.Text = "New Project";
            this.menu_NewProject.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // menu_AppProject
            // 
            this.menu_AppProject.AccessibleDescription = "Application Project";
            this.menu_AppProject.AccessibleName = "Application Project";
            this.menu_AppProject.Name = "menu_AppProject";
            this.menu_AppProject.Text = "Application Project";
            this.menu_AppProject.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.menu_AppProject.Click += new System.EventHandler(this.menu_AppProject_Click);
            // 
            // menu_ModuleProject
            // 
            this.menu_ModuleProject.AccessibleDescription = "Module Project";
            this.menu_ModuleProject.AccessibleName = "Module Project";
            this.menu_ModuleProject.Name = "menu_ModuleProject";
            this.menu_ModuleProject.Text = "Module Project";
            this.menu_ModuleProject.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.menu_ModuleProject.Click += new System.EventHandler(this.menu_ModuleProject_Click);
            // 
            // menu_Existing
            // 
            this.menu_Existing.AccessibleDescription = "Load Existing Project";
            this.menu_Existing.AccessibleName = "Load Existing Project";
            this.menu_Existing.Name = "menu_Existing";
            this.menu_Existing.Text = "Load Existing Project";
            this.menu_Existing.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.menu_Existing.Click += new System.EventHandler(this.menu_Existing_Click);
            // 
            // menu_Deploy
            // 
            this.menu_Deploy.AccessibleDescription = "Deploy Project";
            this.menu_Deploy.AccessibleName = "Deploy Project";
            this.menu_Deploy.Name = "menu_Deploy";
            this.menu_Deploy.Text = "Deploy Project";
            this.menu_Deploy.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.menu_Deploy.Click += new System.EventHandler(this.menu_Deploy_Click);
            // 
            // menu_Exit
            // 
            this.menu_Exit.AccessibleDescription = "Exit";
            this.menu_Exit.AccessibleName = "Exit";
            this.menu_Exit.Name = "menu_Exit";
            this.menu_Exit.Text = "Exit";
            this.menu_Exit.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.menu_Exit.Click += new System.EventHandler(this.menu_Exit_Click);
            // 
            // MdiMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 237);
            this.Controls.Add(this.radMenu1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.Name = "MdiMain";
            this.RootElement.ApplyShapeToControl = true;
            this.Text = "ERP Project Management Studio";
            this.Load += new System.EventHandler(this.MdiMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.radMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
