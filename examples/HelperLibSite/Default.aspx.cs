/*
 * Code-behind of a page that checks three text boxes before saving: OnLoad registers one rule per
 * box, each reading the box's Text, and Save stops when any rule fails and otherwise shows a
 * success message naming the entered name.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using HelperLib.WebControls;
using HelperLib.WebControls.Validator;

namespace HelperLibSite
{
    /// <summary>
    /// One page that uses HelperLib's web parts: versioned resource tags, an ActionMessage shown
    /// after Save, an IconButton, and InputValidations on the inputs.
    /// </summary>
    public class DefaultPage : Page
    {
        protected ActionMessage msg;
        protected TextBox txtName, txtAge, txtEmail;
        private readonly InputValidations validations = new InputValidations();

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The cast assumes every control handed to a rule is a TextBox, which holds for the
            // three added below.
            validations.GetInputValue = (rule, ctl) => ((TextBox)ctl).Text;
            // Rules are added on every load, postbacks included; ASP.NET builds a new page
            // instance per request, so each load starts from an empty InputValidations.
            validations.AddRule(new InputRule(txtName, InputRule.TypeOfValidation.Required, true, "Name"), txtName);
            // Age is checked as an int range from 18 to 99.
            validations.AddRule(new InputRule(txtAge, InputRule.TypeOfValidation.Range, false, "Age")
                { MinValue = 18, MaxValue = 99, CompareDataType = typeof(int) }, txtAge);
            validations.AddRule(new InputRule(txtEmail, InputRule.TypeOfValidation.Email, false, "Email"), txtEmail);
        }

        protected void Save(object sender, EventArgs e)
        {
            if (validations.ValidationFailed()) return;
            msg.ShowSuccess("Saved " + txtName.Text + ".", "ok");
        }
    }
}
