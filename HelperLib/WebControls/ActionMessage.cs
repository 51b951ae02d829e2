using System;
using System.ComponentModel;
using System.Xml.Xsl;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace HelperLib.WebControls
{
    /// <summary>
    /// A control to show aftet processing is complete. The message can be error or success and can automatically fadeout by specifying an integer value.
    /// </summary>
    [DefaultProperty("Text")]
    public class ActionMessage : HiddenField
    {
        private string m_errorMessage;
        private string m_successMessage;
        private string m_errorCss;
        private string m_successCss;
        private int m_offsetTop = 0;

        // Fade the message after this number of milliseconds
        private int m_fadeOutMilliSec = 8500;

        // Which effect to use while fading the message out
        
        public enum fadeStyleEnum
        {
            Blur,
            Blinds,
            CheckerBoard,
            RandomDissolve
        }
        fadeStyleEnum m_fadeStyle = fadeStyleEnum.RandomDissolve;
        string m_message = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionMessage"/> class.
        /// </summary>
        public ActionMessage() :
            base()
        {
            Load += (object sender, EventArgs e) =>
            {
                // These names must match the embedded resource names declared for the assembly, or
                // GetWebResourceUrl cannot resolve them.
                string scriptName = this.Page.ClientScript.GetWebResourceUrl(GetType(), "HelperLib.WebControls.ActionMessage.js");
                string styleName = this.Page.ClientScript.GetWebResourceUrl(GetType(), "HelperLib.WebControls.ActionMessage.css");
                this.Page.ClientScript.RegisterClientScriptInclude("HelperLib.WebControls.ActionMessage.js", scriptName);
                // Both registrations are keyed by name, so several ActionMessage controls on one
                // page add the script and stylesheet only once.
                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "HelperLib.WebControls.ActionMessage.css", @"<link rel=""stylesheet"" type=""text/css"" href=""" + styleName + @""" />");
            };

            // PreRender runs after postback event handlers, so a Show call made in a click handler
            // is still picked up. The Value set here replaces whatever was posted back.
            PreRender += (object sender, EventArgs e) =>
            {
                // m_message is a plain field, not view state, and the control is rebuilt on each
                // request. Unless a Show method runs during the current request, Value is cleared,
                // so a message appears once and does not carry over to a postback.
                if (m_message != string.Empty)
                {
                    // Example: after ShowError("Saved", "err") with ClientID "msg1" and the
                    // defaults, Value becomes "^`Saved:err`^msg1:8500:RandomDissolve:0". FadeOut
                    // is passed as raw milliseconds, and the style is passed by its enum name.
                    this.Value = string.Format("^{0}^{1}:{2}:{3}:{4}", m_message, this.ClientID, FadeOut, FadeOutStyle.ToString(), OffsetTop.ToString());
                }
                else
                {
                    this.Value = string.Empty;
                }
            };
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        [
        Description("Error Message"),
        DefaultValue(""),
        Category("Appearance")
        ]
        public string ErrorMessage
        {  
            get { return m_errorMessage; }
            set { m_errorMessage = value; }
        }

        /// <summary>
        /// Gets or sets the success message.
        /// </summary>
        /// <value>The success message.</value>
        [
        Description("Success Message"),
        DefaultValue(""),
        Category("Appearance")
        ]
        public string SuccessMessage
        {
            get { return m_successMessage; }
            set { m_successMessage = value; }
        }

        /// <summary>
        /// Gets or sets the success CSS class
        /// </summary>
        /// <value>The success CSS class</value>
        [
        Description("Success Css"),
        DefaultValue(""),
        Category("Appearance")
        ]
        public string SuccessCss
        {
            get { return m_successCss; }
            set { m_successCss = value; }
        }

        /// <summary>
        /// Gets or sets the error CSS class.
        /// </summary>
        /// <value>The error CSS class.</value>
        [
        Description("Error Css"),
        DefaultValue(""),
        Category("Appearance")
        ]
        public string ErrorCss
        {
            get { return m_errorCss; }
            set { m_errorCss = value; }
        }

        /// <summary>
        /// Gets or sets time after which the mesage should fade out
        /// </summary>
        /// <value>The fade out.</value>
        [
        Description("Time in millisec after which message fades out"),
        Category("Appearance")
        ]
        public int FadeOut
        {
            get { return m_fadeOutMilliSec; }
            set { m_fadeOutMilliSec = value; }
        }

        /// <summary>
        /// Gets or sets the style to use for fading out the message
        /// </summary>
        /// <value>The fade out style.</value>
        [
        Description("Fadeout style"),
        Category("Appearance")
        ]
        public fadeStyleEnum FadeOutStyle
        {
            get { return m_fadeStyle; }
            set { m_fadeStyle = value; }
        }

        /// <summary>
        /// Gets or sets the offset top from the element with control's name
        /// </summary>
        /// <value>The offset top.</value>
        [
        Description("Offset Top"),
        Category("Appearance")
        ]
        public int OffsetTop
        {
            get { return m_offsetTop; }
            set { m_offsetTop = value; }
        }   

        /// <summary>
        /// Renders the value, unique id and client id of the control to the specified writer.
        /// </summary>
        /// <param name="writer">The <see cref="System.Web.UI.HtmlTextWriter"/> object that receives the control content.</param>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {                                    
            // This writes caret-delimited text instead of a hidden input tag: "^" + encoded Value
            // + "^^" + UniqueID + "^^" + ClientID + "^". Only the Value is HTML-encoded here.
            writer.Write("^" + HttpUtility.HtmlEncode(Value) + "^^" + this.UniqueID + "^^" + this.ClientID + "^");
        }      
      

        #region Messages
      
        /// <summary>
        /// Displays the error unsing ErrorCss default css class and ErrorMessage
        /// </summary>
        public void ShowError()
        {
            // Every Show method overwrites m_message, so the last call before PreRender wins. The
            // text and CSS class are joined with ":" inside backticks.
            m_message = "`" + ErrorMessage + ":" + ErrorCss + "`";
        }

        /// <summary>
        /// Displays the error.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="css">The CSS.</param>
        public void ShowError(string error, string css)
        {
            m_message = "`" + error + ":" + css + "`";
        }

        /// <summary>
        /// Displays the error.
        /// </summary>
        /// <param name="error">The error.</param>
        public void ShowError(string error)
        {
            m_message = "`" + error + ":" + ErrorCss + "`";
        }

        /// <summary>
        /// Displays the success.
        /// </summary>
        public void ShowSuccess()
        {
            m_message = "`" + SuccessMessage + ":" + m_successCss + "`";
        }

        /// <summary>
        /// Displays the success using specified success and css.
        /// </summary>
        /// <param name="success">The success message.</param>
        /// <param name="css">The success css class.</param>
        public void ShowSuccess(string success, string css)
        {
            m_message = "`" + success + ":" + css + "`";
        }

        /// <summary>
        /// Displays the success using SuccessCss class.
        /// </summary>
        /// <param name="success">The success message.</param>
        public void ShowSuccess(string success)
        {
            m_message = "`" + success + ":" + SuccessCss + "`";
        }

        #endregion
    }
}
