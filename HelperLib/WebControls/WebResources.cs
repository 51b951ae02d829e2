using System.Web.UI;

// The scripts and styles that the web controls register with GetWebResourceUrl.
[assembly: WebResource("HelperLib.WebControls.IconButton.js", "text/javascript")]
[assembly: WebResource("HelperLib.WebControls.ActionMessage.js", "text/javascript")]
[assembly: WebResource("HelperLib.WebControls.ActionMessage.css", "text/css")]
[assembly: WebResource("HelperLib.WebControls.Validator.InputValidator.js", "text/javascript")]
[assembly: WebResource("HelperLib.WebControls.Validator.ScriptResource.axd", "text/javascript")]
