/*
 * Renders a LinkButton as an icon button: each Load registers an embedded script with the page,
 * and rendering wraps the link's contents in a one-cell table and span between the anchor tags.
 */
using System;
using System.Web;
using System.Drawing.Drawing2D;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace HelperLib.WebControls
{
    public class IconButton : LinkButton
    {
        public IconButton()
        {
            this.Load += new EventHandler(IconButton_Load);
        }

        private void IconButton_Load(object sender, EventArgs e)
        {
            string url = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "HelperLib.WebControls.IconButton.js");
            // Keyed by type and resource name, the script tag is emitted once per page however
            // many buttons load.
            this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                        "HelperLib.WebControls.IconButton.js",
                        "<script src=\"" + url + "\" type=\"text/javascript\" ></script>");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Trim drops the leading space when no class was set, so an empty CssClass becomes
            // "IconButton".
            this.CssClass = (this.CssClass + " IconButton").Trim();
            base.RenderBeginTag(writer);

            writer.Write("<table cellpadding='0' cellspacing='0' border='3px' style='border-collapse: collapse; display: block;' >");
            writer.Write("<tr>");
            writer.Write("<td ><span style=\"vertical-align:middle; display: block; \">");
            base.RenderContents(writer);
            writer.Write("</span></td></tr></table>");

            base.RenderEndTag(writer);
        }
    }
}
