/*
 * Opens the main MDI window and checks its title, then the Project menu and its New Project
 * submenu; clicking Exit must dispose the form.
 */
using System.Linq;
using System.Windows.Forms;
using ERP_Serialize;
using Telerik.WinControls.UI;
using Xunit;

namespace BackEnd.Tests.ERP
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsTheProjectMenuAndExitCloses()
        {
            var main = new MdiMain();
            main.Show();
            // DoEvents lets the shown form handle its pending window messages before its text and
            // controls are read.
            Application.DoEvents();
            Assert.Equal("ERP Project Management Studio", main.Text);

            var menu = main.Controls.OfType<RadMenu>().Single();
            var project = (RadMenuItem)menu.Items[0];
            Assert.Equal("Project", project.Text);
            Assert.Equal(new[] { "New Project", "Load Existing Project", "Deploy Project", "Exit" },
                project.Items.Cast<ToolStripItem>().Select(i => i.Text));
            var newProject = (RadMenuItem)project.Items[0];
            Assert.Equal(new[] { "Application Project", "Module Project" },
                newProject.Items.Cast<ToolStripItem>().Select(i => i.Text));

            // Exit is the fourth Project item, and pumping messages again lets the close finish
            // before IsDisposed is checked.
            project.Items[3].PerformClick();
            Application.DoEvents();
            Assert.True(main.IsDisposed);
        }
    }
}
