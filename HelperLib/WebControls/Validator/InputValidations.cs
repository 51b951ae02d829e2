/*
 * Builds client-side validation script for registered input rules and checks the same rules on the
 * server, reporting failures as a browser alert. AddRule collects rules into one shared list, and
 * its first call remembers the page and hooks that page's PreRender. At PreRender, ScriptPre turns
 * the list into a JavaScript array of InputRule objects, registered with the script includes. On
 * postback, ValidationFailed runs ScriptPost, which sends each rule through ValidateInput to a
 * type-specific checker; the joined messages decide the result. AddRule must come before
 * ValidationFailed for the alert to be emitted, and GetInputValue must be assigned first because
 * every checker reads values through it.
 */
using HelperLib.Conversion;
using HelperLib.Extensions;
using HelperLib.WebControls.Validator;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace HelperLib.WebControls.Validator
{
    /// <summary>
    /// Holds one page's rule set; one instance is meant to serve all rules whose controls share the
    /// page of the first added control.
    /// </summary>
    public class InputValidations
    {
        /// <summary>
        /// Page of the first control passed to AddRule; stays null until then, in which case
        /// ValidationFailed can still return a result but registers no alert.
        /// </summary>
        private Page p = null;
        /// <summary>
        /// Supplies the server-side text of a control for a rule; every checker reads input only
        /// through this delegate, so how a control type is read is decided by the caller.
        /// </summary>
        public delegate string RetrieveValue(InputRule rule, WebControl ctl);
        public RetrieveValue GetInputValue;

        /// <summary>
        /// Shared, ordered rule list: ScriptPre emits it in this order and ScriptPost reports
        /// messages in this order; duplicates are kept and checked twice.
        /// </summary>
        private List<InputRule> rules = new List<InputRule>();
        private string validate = string.Empty;

        /// <summary>
        /// Set after the first AddRule so the PreRender handler is attached once per instance,
        /// whatever the number of rules.
        /// </summary>
        private bool ready = false;

        public InputValidations()
        {

        }

        public void AddRule(InputRule rule, WebControl ctl)
        {
            rules.Add(rule);
            // Only the first rule's control decides the page; later controls are assumed to be on
            // the same page.
            if (!ready)
            {
                p = ctl.Page;

                // Runs at PreRender, after all AddRule calls in the page lifecycle, so the
                // generated array reflects every rule added by then.
                ctl.Page.PreRender += delegate(object sender, EventArgs e)
                {
                    // This local shadows the field; the sender is the page whose PreRender fired,
                    // while the ScriptManager lookup below uses the field.
                    Page p = (Page)sender;
                    string msgScriptPath = p.ClientScript.GetWebResourceUrl(this.GetType(), "HelperLib.WebControls.Validator.InputValidator.js");
                    string scriptPath = p.ClientScript.GetWebResourceUrl(this.GetType(), "HelperLib.WebControls.Validator.ScriptResource.axd");

                    // Both includes are keyed by fixed names, so repeated registration under the
                    // same key is ignored by ClientScriptManager.
                    p.ClientScript.RegisterClientScriptInclude("HelperLib.WebControls.Validator.InputValidator.js", msgScriptPath);
                    p.ClientScript.RegisterClientScriptBlock(this.GetType(), "HelperLib.WebControls.Validator.ScriptResource.axd", "<script src=\"" + scriptPath + "\" type=\"text/javascript\"></script>");

                    // Built here, not in AddRule, so the array covers rules added after the
                    // handler was attached.
                    string script = ScriptPre();

                    // During an asynchronous postback only ScriptManager registration reaches the
                    // partial-page response; a full postback uses the page's ClientScript.
                    ScriptManager sMgr = ScriptManager.GetCurrent(this.p);
                    if (sMgr != null && sMgr.IsInAsyncPostBack)
                    {
                        // The key is a timestamp to the second, so it changes between requests
                        // rather than being fixed.
                        ScriptManager.RegisterClientScriptBlock(this.p, this.p.GetType(), DateTime.Now.ToString("yyyyMMMddhhmmsstt"), script, true);
                    }
                    else
                    {
                        p.ClientScript.RegisterClientScriptBlock(p.GetType(), DateTime.Now.ToString("yyyyMMMddhhmmsstt"), script, true);
                    }
                };
                ready = true;
            }
        }

        /// <summary>
        /// Returns true when any rule fails; as a side effect it registers an alert with all
        /// messages when the page is known.
        /// </summary>
        public bool ValidationFailed()
        {
            // Empty when every rule passes; otherwise each failing rule contributes its message
            // plus a blank line.
            string msg = ScriptPost();
            if (p != null)
            {
                if (msg.Length > 0)
                {
                    ScriptManager sMgr = ScriptManager.GetCurrent(p);
                    if (sMgr != null && sMgr.IsInAsyncPostBack)
                    {
                        // The message goes through JSEncode before being placed inside the
                        // double-quoted alert argument.
                        ScriptManager.RegisterClientScriptBlock(p, p.GetType(), "alert" + DateTime.Now.ToString("yyyyMMMddhhmmsstt"), "alert(\"" + msg.JSEncode() + "\");", true);
                    }
                    else
                    {
                        p.ClientScript.RegisterClientScriptBlock(p.GetType(), "alert" + DateTime.Now.ToString("yyyyMMMddhhmmsstt"), "alert(\"" + msg.JSEncode() + "\");", true);
                    }
                }
            }
            // The result depends only on the messages, not on whether an alert could be
            // registered.
            return msg.Length > 0;
        }

        /// <summary>
        /// Produces "var inputRules = new Array(...);" with one new InputRule(...) per rule, in
        /// list order.
        /// </summary>
        private string ScriptPre()
        {
            string script = @"var inputRules = new Array(";

            foreach (InputRule rule in rules)
            {
                // Common constructor arguments: type name, mandatory flag as true/false, the
                // client element found by ClientID and control type name in upper case, title and
                // custom message; type-specific arguments follow.
                string scr = @"new InputRule(
                            """ + rule.ValidationType.ToString().JSEncode() + @""",
                            " + rule.Mandatory.ToString().ToLower() + @",
                            GetInput(""" + rule.Control.ClientID.JSEncode() + @""", """ + rule.Control.GetType().Name.JSEncode().ToUpper() + @"""),
                            """ + rule.Title.JSEncode() + @""",
                            """ + rule.CustomMessage.JSEncode() + @""""; // encode

                // String and Alphanumeric add min and max lengths; Required, Number, Email and
                // Website add no extra arguments.
                if (rule.ValidationType == InputRule.TypeOfValidation.String || rule.ValidationType == InputRule.TypeOfValidation.Alphanumeric)
                {
                    scr += ", " + rule.MinValue.Int() + ", " + rule.MaxValue.Int();
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.Range)
                {
                    double dblValueChecked = 0;
                    DateTime dteValueChecked = DateTime.Now;
                    // Range picks its argument form from MinValue: numeric if it parses as a
                    // double, else quoted dates if it parses as a date, else integers; MaxValue is
                    // assumed to be the same kind.
                    if (double.TryParse(rule.MinValue.Str(), out dblValueChecked))
                    {
                        scr += ", " + rule.MinValue.Dbl() + ", " + rule.MaxValue.Dbl() + "";
                    }
                    else if (DateTime.TryParse(rule.MinValue.Str(), out dteValueChecked))
                    {
                        // Dates are sent as quoted text in the "yyyyMMMM dd" pattern, not as
                        // numbers.
                        scr += ", \"" + rule.MinValue.Date().ToString("yyyyMMMM dd").JSEncode() + "\", \"" + rule.MaxValue.Date().ToString("yyyyMMMM dd").JSEncode() + "\"";
                    }
                    else
                    {
                        scr += ", " + rule.MinValue.Int() + ", " + rule.MaxValue.Int() + "";
                    }
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.Index)
                {
                    scr += ", " + rule.MinValue.Int();
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.Date)
                {
                    scr += ",\"" + rule.DateFormat.JSEncode() + "\"";
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.Compare)
                {
                    // Equal, or any sign not listed below, is written as "==".
                    string compareSign = "==";
                    if (rule.Sign == InputRule.CompareSign.GreaterThan)
                    {
                        compareSign = ">";
                    }
                    else if (rule.Sign == InputRule.CompareSign.GreaterThanEqualTo)
                    {
                        compareSign = ">=";
                    }
                    else if (rule.Sign == InputRule.CompareSign.LessThan)
                    {
                        compareSign = "<";
                    }
                    else if (rule.Sign == InputRule.CompareSign.LessThanEqualTo)
                    {
                        compareSign = "<=";
                    }

                    // Adds the second control's element, the operator text, the upper-cased type
                    // name such as "DOUBLE" or "DATETIME", and the second control's title.
                    scr += @", GetInput(""" + rule.ControlToCompare.ClientID.JSEncode() + "\"), \"" + compareSign.JSEncode() + "\", \"" + rule.CompareDataType.Name.JSEncode().ToUpper() + "\", \"" +
                            rule.CompareTitle.JSEncode() + "\"";
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.RegularExpression)
                {
                    scr += ",\"" + rule.Regex.JSEncode() + "\"";
                }
                // Every entry ends with "),", leaving a trailing comma after the last one.
                scr += "),";

                script += scr;
            }

            // Strips that trailing comma; with no rules nothing is stripped and the result is "var
            // inputRules = new Array();".
            script = script.Trim(new char[] { ',', ' ' });
            script += ");";

            return script;
        }

        /// <summary>
        /// Sets a custom attribute for client script to read; calling it again replaces the earlier
        /// value.
        /// </summary>
        internal void SetControlFail(WebControl c)
        {
            c.Attributes.Add("hl-validation-class", "validation-fail");
        }
        /// <summary>
        /// The attribute value is JavaScript source text, a quoted string expression, rather than a
        /// plain class name.
        /// </summary>
        internal void SetControlSuccess(WebControl c, string className, bool clearFail)
        {
            if (clearFail)
            {
                // With clearFail the expression removes the "   validation-fail" suffix at run
                // time; for className "box" it evaluates to "box".
                c.Attributes.Add("hl-validation-class", "\"" + className + "   validation-fail\".replace(\"   validation-fail\", \"\")");
            }
            else
            {
                c.Attributes.Add("hl-validation-class", "\"" + className + "\"");
            }
        }

        /// <summary>
        /// Concatenates every rule's message in list order; rule positions are passed along but the
        /// checkers do not use them.
        /// </summary>
        private string ScriptPost()
        {
            string validateScript = string.Empty;
            for (int i = 0; i < rules.Count; i++)
            {
                validateScript += ValidateInput(rules[i], i);
            }
            return validateScript;
        }

        /// <summary>
        /// Dispatches on ValidationType; a type with no branch here yields an empty message and is
        /// never checked server-side.
        /// </summary>
        private string ValidateInput(InputRule rule, int index)
        {
            string scr = string.Empty;
            if (rule.ValidationType == InputRule.TypeOfValidation.Required)
            {
                scr = ValidateRequired(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.String)
            {
                scr = ValidateValue(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.Alphanumeric || rule.ValidationType == InputRule.TypeOfValidation.Email ||
                       rule.ValidationType == InputRule.TypeOfValidation.Website || rule.ValidationType == InputRule.TypeOfValidation.RegularExpression)
            {
                scr = ValidateRegex(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.Number)
            {
                scr = ValidateNumber(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.Range)
            {
                scr = ValidateRange(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.Date)
            {
                scr = ValidateDate(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.Index)
            {
                scr = ValidateIndex(rule);
            }
            else if (rule.ValidationType == InputRule.TypeOfValidation.Compare)
            {
                scr = ValidateCompare(rule);
            }
            // Trimming keeps a whitespace-only message from counting as a failure.
            scr = scr.Trim();
            if (scr != string.Empty)
            {
                // A non-empty CustomMessage replaces the built text only when the rule failed, so
                // it never causes a failure by itself.
                if (rule.CustomMessage.Length > 0)
                {
                    scr = rule.CustomMessage;
                }
                // The blank-line separator gives two failing rules "A is required.\r\n\r\nB is
                // required.\r\n\r\n".
                scr += "\r\n\r\n";
            }
            return scr;
        }

        /// <summary>
        /// An empty optional input passes; otherwise the comparison is numeric or by date depending
        /// on CompareDataType, and any other type passes unchecked.
        /// </summary>
        private string ValidateCompare(InputRule rule)
        {
            string scr = string.Empty;
            // Both values are read through the same rule, so GetInputValue receives the compare
            // control together with the main rule.
            string inputValue = GetInputValue(rule, rule.Control);
            string compareValue = GetInputValue(rule, rule.ControlToCompare);
            if (rule.Mandatory && inputValue.Length == 0)
            {
                scr = rule.Title + " is required.";
            }
            else if (inputValue.Length > 0)
            {
                Type dataType = rule.CompareDataType;
                if (dataType == typeof(double) ||
                    dataType == typeof(int) ||
                    dataType == typeof(float) ||
                    dataType == typeof(short))
                {
                    // Each branch tests the opposite of the required relation; for GreaterThan
                    // with 5 and 5, 5 <= 5 holds, so it fails.
                    if (rule.Sign == InputRule.CompareSign.Equal && inputValue.C2Dbl() != compareValue.C2Dbl())
                    {
                        scr = rule.Title + " must be equal with " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.GreaterThan && inputValue.C2Dbl() <= compareValue.C2Dbl())
                    {
                        scr = rule.Title + " must be greater than " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.GreaterThanEqualTo && inputValue.C2Dbl() < compareValue.C2Dbl())
                    {
                        scr = rule.Title + " must be greater than or equal to " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.LessThan && inputValue.C2Dbl() >= compareValue.C2Dbl())
                    {
                        scr = rule.Title + " must be less than " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.LessThanEqualTo && inputValue.C2Dbl() > compareValue.C2Dbl())
                    {
                        scr = rule.Title + " must be less than or equal to " + rule.CompareTitle + ".";
                    }
                }
                else if (dataType == typeof(DateTime))
                {
                    // The default format is written back into the rule, so later reads of
                    // DateFormat see "MM/dd/yyyy" too.
                    rule.DateFormat = rule.DateFormat == string.Empty ? "MM/dd/yyyy" : rule.DateFormat;
                    DateTime? date1 = inputValue.DateParse(rule.DateFormat);
                    DateTime? date2 = compareValue.DateParse(rule.DateFormat);

                    // These are nullable comparisons. An input that does not parse fails the
                    // ordering checks; Equals fails when only one side is null.
                    if (rule.Sign == InputRule.CompareSign.Equal && date1 != date2)
                    {
                        scr = rule.Title + " must be equal with " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.GreaterThan && (date1 == null || date1 <= date2))
                    {
                        scr = rule.Title + " must be greater than " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.GreaterThanEqualTo && (date1 == null || date1 < date2))
                    {
                        scr = rule.Title + " must be greater than or equal to " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.LessThan && (date1 == null || date1 >= date2))
                    {
                        scr = rule.Title + " must be less than " + rule.CompareTitle + ".";
                    }
                    else if (rule.Sign == InputRule.CompareSign.LessThanEqualTo && (date1 == null || date1 > date2))
                    {
                        scr = rule.Title + " must be less than or equal to " + rule.CompareTitle + ".";
                    }
                }
            }
            return scr;
        }

        /// <summary>
        /// Meant for list selections: fails when the selected value converts to an integer below
        /// MinValue, with no mandatory handling.
        /// </summary>
        private string ValidateIndex(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            // With MinValue 1, a value of 0 fails and 1 or more passes.
            if (inputValue.C2Int() < rule.MinValue.C2Int())
            {
                scr = "Please, select an item in " + rule.Title + ".";
            }
            return scr;
        }

        /// <summary>
        /// Checks only that a non-empty input parses with DateFormat; no range is applied.
        /// </summary>
        private string ValidateDate(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            // Skips optional empty inputs; the same "mandatory or non-empty" guard appears in
            // ValidateNumber and ValidateValue.
            if (rule.Mandatory || (!rule.Mandatory && inputValue.Length > 0))
            {
                if (rule.Mandatory && inputValue.Length == 0)
                {
                    scr = rule.Title + " is required.";
                }
                else if (inputValue.Length > 0)
                {
                    if (inputValue.DateParse(rule.DateFormat) == null)
                    {
                        scr = rule.Title + " must be a valid date in " + rule.DateFormat + "." + (!rule.Mandatory ? " or leave it empty" : string.Empty);
                    }
                }
            }
            return scr;
        }
        /// <summary>
        /// Applies inclusive bounds; like ValidateCompare, it uses CompareDataType to choose
        /// numbers or dates, and other types pass.
        /// </summary>
        private string ValidateRange(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            if (rule.Mandatory && inputValue.Length == 0)
            {
                scr = rule.Title + " is required.";
            }
            else if (inputValue.Length > 0)
            {
                Type dataType = rule.CompareDataType;
                if (dataType == typeof(double) ||
                    dataType == typeof(int) ||
                    dataType == typeof(float) ||
                    dataType == typeof(short))
                {
                    // Bounds are inclusive: with 1 and 10, inputs 1 and 10 pass and 11 fails.
                    if (inputValue.C2Dbl() < rule.MinValue.C2Dbl() || inputValue.C2Dbl() > rule.MaxValue.C2Dbl())
                    {
                        scr = rule.Title + " must be between " + rule.MinValue.C2Dbl() + " and " + rule.MaxValue.C2Dbl() + ".";
                    }
                }
                else if (dataType == typeof(DateTime))
                {
                    // Same defaulting as in ValidateCompare; the bounds in the message are
                    // formatted with this format.
                    rule.DateFormat = rule.DateFormat == string.Empty ? "MM/dd/yyyy" : rule.DateFormat;
                    DateTime? date1 = inputValue.DateParse(rule.DateFormat);
                    // An input that fails to parse gives null, so it fails the range check.
                    if (!(date1 != null && date1 >= rule.MinValue.C2Date() && date1 <= rule.MaxValue.C2Date()))
                    {
                        scr = rule.Title + " must be between " + rule.MinValue.C2Date().ToString(rule.DateFormat) + " and " +
                            rule.MaxValue.C2Date().ToString(rule.DateFormat) + ".";
                    }
                }
            }
            // Optional rules get the hint appended after the full message.
            return scr + ((!rule.Mandatory && scr.Length > 0) ? " or leave it empty" : string.Empty);
        }
        /// <summary>
        /// Uses double.TryParse, so any value it accepts counts as a number; no bounds are applied.
        /// </summary>
        private string ValidateNumber(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            double dblValueChecked = 0;

            if (rule.Mandatory || (!rule.Mandatory && inputValue.Length > 0))
            {
                if (rule.Mandatory && inputValue.Length == 0)
                {
                    scr = rule.Title + " is required.";
                }
                else if (inputValue.Length > 0)
                {
                    if (!double.TryParse(inputValue, out dblValueChecked))
                    {
                        scr = rule.Title + " must be a number" + (!rule.Mandatory ? " or leave it empty" : string.Empty);
                    }
                }
            }
            return scr;
        }
        /// <summary>
        /// Shared entry for pattern-based types; Alphanumeric alone goes on to the length check in
        /// ValidateValue.
        /// </summary>
        private string ValidateRegex(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            if (rule.Mandatory && inputValue.Length == 0)
            {
                scr = rule.Title + " is required.";
            }
            else if (inputValue.Length > 0)
            {
                System.Text.RegularExpressions.Regex expr = new System.Text.RegularExpressions.Regex(string.Empty);
                if (rule.ValidationType == InputRule.TypeOfValidation.Alphanumeric)
                {
                    // Anchored, so the whole input must be ASCII letters and digits.
                    expr = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]*$");
                    if (!expr.IsMatch(inputValue))
                    {
                        scr = rule.Title + " must be letter and number only.";
                    }
                    else
                    {
                        // Length limits are checked only after the character check passes, so a
                        // too-short input with symbols reports the symbols.
                        scr = ValidateValue(rule);
                    }
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.Email)
                {
                    // Anchored pattern: a local part, plain or quoted, then @ and either a
                    // bracketed group of four 1–3 digit numbers or dotted labels ending in at
                    // least two letters.
                    expr = new System.Text.RegularExpressions.Regex(@"^(([^<>()[\]\\.,;:\s@\""]+"
                      + @"(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}"
                      + @"\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)"
                      + @"+[a-zA-Z]{2,}))$");
                    if (!expr.IsMatch(inputValue))
                    {
                        scr = rule.Title + " must be a valid email address.";
                    }

                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.Website)
                {
                    // Unanchored, so it passes when an http or https prefix with a host appears
                    // anywhere in the input.
                    expr = new System.Text.RegularExpressions.Regex(@"https?://[-0-9a-zA-Z\.]+");
                    if (!expr.IsMatch(inputValue))
                    {
                        scr = rule.Title + " must be a valid website address.";
                    }
                }
                else if (rule.ValidationType == InputRule.TypeOfValidation.RegularExpression)
                {
                    // The pattern is built per call from rule.Regex and matched unanchored unless
                    // the pattern itself anchors.
                    expr = new System.Text.RegularExpressions.Regex(rule.Regex);
                    if (!expr.IsMatch(inputValue))
                    {
                        scr = rule.Title + " not in the right format.";
                    }
                }
            }
            return scr;
        }
        /// <summary>
        /// Length checks: MinValue is the lowest length, and MaxValue of -1 or below turns off the
        /// upper limit.
        /// </summary>
        private string ValidateValue(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            if (rule.Mandatory || (!rule.Mandatory && inputValue.Length > 0))
            {
                // With MinValue 3, "ab" fails with "must be at least 3 characters"; with MinValue
                // 0 or 1 the text is "is required.".
                if (inputValue.Length < rule.MinValue.C2Int())
                {
                    scr = rule.Title + (rule.MinValue.C2Int() <= 1 ? " is required." : " must be at least " + rule.MinValue.C2Int() + " characters") + (!rule.Mandatory ? " or leave it empty" : string.Empty);
                }
                else
                {
                    // With MinValue 3 and MaxValue 10, a 12-character input fails and the message
                    // names both 3 and 10.
                    if (rule.MaxValue.C2Int() > -1 && inputValue.Length > rule.MaxValue.C2Int())
                    {
                        scr = rule.Title + " may not be greater than " + (rule.MinValue.C2Int() <= 1 ? rule.MaxValue.C2Int() + " characters" : "" + rule.MinValue.C2Int() + " and " + rule.MaxValue.C2Int() + " characters") + (!rule.Mandatory ? " or leave it empty" : string.Empty);
                    }
                }
            }
            return scr;
        }
        /// <summary>
        /// Fails only on an empty value; whitespace counts as input unless GetInputValue trims it.
        /// </summary>
        private string ValidateRequired(InputRule rule)
        {
            string scr = string.Empty;
            string inputValue = GetInputValue(rule, rule.Control);
            if (inputValue.Length == 0)
            {
                scr = rule.Title + " is required.";
            }
            return scr;
        }
    }
}
