/*
 * Tests HelperLib web controls without a separate web server. The example site is copied to a temp
 * folder and run through ASP.NET hosting, while ActionMessage, IconButton and InputValidations are
 * rendered or driven directly. Render writes a control's HTML to a string, and the Call helpers
 * use reflection to invoke non-public members such as OnPreRender, where these controls prepare
 * their output. Form wires a Page, an InputValidations and one input per rule, so a test can set
 * values and read back the server-side messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using HelperLib.Web;
using HelperLib.WebControls;
using HelperLib.WebControls.Validator;
using Xunit;

namespace BackEnd.Tests.Web
{
    public class WebPartsTests
    {
        private static string Render(Control control)
        {
            var text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        private static object Call(object target, string method)
        {
            // Finds a parameterless non-public instance method on the target's runtime type and
            // invokes it.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[0]);
        }

        /// <summary>Runs pages of the example site in ASP.NET, in its own application domain.</summary>
        public sealed class SiteHost : MarshalByRefObject
        {
            public string Get(string page, string query)
            {
                var output = new StringWriter();
                // The request runs in the hosted application's domain, and whatever the page
                // writes is collected as the result.
                HttpRuntime.ProcessRequest(new System.Web.Hosting.SimpleWorkerRequest(page, query, output));
                return output.ToString();
            }
        }

        [Fact]
        public void TheExampleSiteVersionsItsResourcesAndServesTheControlsScripts()
        {
            string site = Path.Combine(BackEnd.Tests.SqlServer.SqlServerFixture.Root, "examples", "HelperLibSite");
            string dir = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // Only the page, its config and its binaries are copied. The test assembly also goes
            // into bin so the new application domain can load SiteHost.
            foreach (string file in new[] { "Default.aspx", "Web.config" }) File.Copy(Path.Combine(site, file), Path.Combine(dir, file));
            foreach (string file in Directory.GetFiles(Path.Combine(site, "bin"), "*.dll")) File.Copy(file, Path.Combine(dir, "bin", Path.GetFileName(file)));
            File.Copy(typeof(SiteHost).Assembly.Location, Path.Combine(dir, "bin", "BackEnd.Tests.dll"));
            var host = (SiteHost)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", dir);

            string html = host.Get("Default.aspx", "");
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"", html);
            // The stylesheet URL ends in site.css with a v query value appended.
            Assert.Matches("href=\"[^\"]*/site\\.css\\?v=1\\.6\"", html);
            Assert.Contains("new InputRule(", html);
            // Every WebResource.axd query is captured and HTML-decoded before it is requested,
            // because the page encodes & in attributes.
            MatchCollection resources = Regex.Matches(html, "/WebResource\\.axd\\?([^\"]*)\"");
            // Five embedded resources are expected, and their bodies must include the InputRule
            // script and the ActionMessage stylesheet.
            Assert.Equal(5, resources.Count);
            string[] bodies = resources.Cast<Match>().Select(m => host.Get("WebResource.axd", HttpUtility.HtmlDecode(m.Groups[1].Value))).ToArray();
            Assert.Contains(bodies, b => b.Contains("function InputRule("));
            Assert.Contains(bodies, b => b.Contains(".ActionMessage {"));
        }

        [Fact]
        public void ActionMessageSendsWhatItsShowMethodsSet()
        {
            var msg = new ActionMessage { ID = "msg", ErrorCss = "err", SuccessMessage = "All saved", SuccessCss = "ok", FadeOut = 3000 };
            msg.ShowError("Bad <input>");
            Call(msg, "OnPreRender", EventArgs.Empty);
            // The error text is HTML-encoded and paired with ErrorCss, followed by the id, the
            // FadeOut of 3000 and the effect name.
            Assert.Equal("^^`Bad &lt;input&gt;:err`^msg:3000:RandomDissolve:0^^msg^^msg^", Render(msg));

            msg.ShowSuccess();
            Call(msg, "OnPreRender", EventArgs.Empty);
            // After ShowSuccess, Value holds SuccessMessage with SuccessCss in the same layout
            // instead of the error.
            Assert.Equal("^`All saved:ok`^msg:3000:RandomDissolve:0", msg.Value);

            // A control with no ID and nothing shown must get through OnPreRender without
            // throwing.
            Call(new ActionMessage(), "OnPreRender", EventArgs.Empty);
            var quiet = new ActionMessage { ID = "quiet", Value = "old" };
            // With nothing shown, OnPreRender replaces the old Value, so only the id parts reach
            // the output.
            Call(quiet, "OnPreRender", EventArgs.Empty);
            Assert.Equal("^^^quiet^^quiet^", Render(quiet));
        }

        private static object Call(object target, string method, EventArgs e)
        {
            // Looking the method up on Control finds the protected event method whatever subclass
            // the target is, and passes it the event args.
            return typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { e });
        }

        [Fact]
        public void IconButtonRendersItsTableInsideTheLink()
        {
            string html = Render(new IconButton { ID = "refresh", Text = "Refresh", CssClass = "big" });
            // CssClass comes first with IconButton appended, and the text sits in a span inside a
            // one-cell table inside the anchor.
            Assert.Matches("^<a id=\"refresh\" class=\"big IconButton\"[^>]*><table [^>]*><tr><td ><span [^>]*>Refresh</span></td></tr></table></a>$", html);
        }

        /// <summary>
        /// Only the input with id kind becomes a drop-down with three items; every other input is a
        /// text box.
        /// </summary>
        private sealed class Form
        {
            public readonly Page Page = new Page();
            public readonly InputValidations Validations = new InputValidations();
            public readonly Dictionary<string, WebControl> Inputs = new Dictionary<string, WebControl>();

            public Form()
            {
                // Drop-downs report their selected index as text, which is what Index rules check;
                // text boxes report their Text.
                Validations.GetInputValue = (rule, ctl) => ctl is DropDownList list ? list.SelectedIndex.ToString() : ((TextBox)ctl).Text;
            }

            public InputRule Rule(string id, InputRule.TypeOfValidation type, bool mandatory, string title)
            {
                WebControl ctl = id == "kind" ? (WebControl)new DropDownList { ID = id } : new TextBox { ID = id };
                if (ctl is DropDownList list) list.Items.AddRange(new[] { new ListItem("-"), new ListItem("a"), new ListItem("b") });
                Page.Controls.Add(ctl);
                Inputs[id] = ctl;
                var rule = new InputRule(ctl, type, mandatory, title);
                Validations.AddRule(rule, ctl);
                return rule;
            }

            public void Set(params string[] values)
            {
                // Arguments alternate id and value, so i steps by two, and a drop-down's value is
                // parsed as an index.
                for (int i = 0; i < values.Length; i += 2)
                {
                    if (Inputs[values[i]] is DropDownList list) list.SelectedIndex = int.Parse(values[i + 1]);
                    else ((TextBox)Inputs[values[i]]).Text = values[i + 1];
                }
            }

            public string[] Messages()
            {
                // ScriptPost is non-public. Its messages are separated by blank lines, and
                // splitting on them gives one entry per failed rule.
                return ((string)Call(Validations, "ScriptPost")).Split(new[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void InputValidationsChecksEveryRuleOnTheServer()
        {
            var form = new Form();
            form.Rule("name", InputRule.TypeOfValidation.Required, true, "Name");
            var code = form.Rule("code", InputRule.TypeOfValidation.String, false, "Code");
            code.MinValue = 3;
            code.MaxValue = 5;
            form.Rule("age", InputRule.TypeOfValidation.Number, true, "Age");
            var score = form.Rule("score", InputRule.TypeOfValidation.Range, true, "Score");
            score.MinValue = 1;
            score.MaxValue = 10;
            score.CompareDataType = typeof(int);
            var born = form.Rule("born", InputRule.TypeOfValidation.Date, false, "Born");
            born.DateFormat = "dd/MM/yyyy";
            var to = form.Rule("to", InputRule.TypeOfValidation.Compare, true, "To");
            to.ControlToCompare = form.Rule("from", InputRule.TypeOfValidation.None, false, "From").Control;
            to.Sign = InputRule.CompareSign.GreaterThan;
            to.CompareDataType = typeof(double);
            to.CompareTitle = "From";
            var zip = form.Rule("zip", InputRule.TypeOfValidation.RegularExpression, false, "Zip");
            zip.Regex = @"^\d{5}$";
            zip.CustomMessage = "Zip has five digits.";
            var kind = form.Rule("kind", InputRule.TypeOfValidation.Index, true, "Kind");
            kind.MinValue = 1;
            var until = form.Rule("until", InputRule.TypeOfValidation.Compare, false, "Until");
            until.ControlToCompare = form.Inputs["born"];
            until.Sign = InputRule.CompareSign.GreaterThan;
            until.CompareDataType = typeof(DateTime);
            until.DateFormat = "dd/MM/yyyy";
            until.CompareTitle = "Born";
            var same = form.Rule("same", InputRule.TypeOfValidation.Compare, false, "Same");
            same.ControlToCompare = form.Inputs["from"];
            same.Sign = InputRule.CompareSign.Equal;
            same.CompareDataType = typeof(int);
            same.CompareTitle = "From";

            // First pass. Name is unset, code ab is under 3, age x is not a number, 11 is above 10
            // and 31/02/2020 is not a date. To 1 is not greater than from 2, zip 123 has three
            // digits, kind index 0 is below 1 and same 3 differs from 2.
            form.Set("code", "ab", "age", "x", "score", "11", "born", "31/02/2020", "to", "1", "from", "2", "zip", "123", "kind", "0", "same", "3");
            Assert.True(form.Validations.ValidationFailed());
            // Page pre-render emits the alert and rule scripts, which are read back through the
            // non-public WriteClientScriptBlocks.
            Call(form.Page, "OnPreRender", EventArgs.Empty);
            var blocks = new StringWriter();
            typeof(ClientScriptManager).GetMethod("WriteClientScriptBlocks", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.Page.ClientScript, new object[] { new HtmlTextWriter(blocks) });
            // The alert begins with the first message followed by an escaped CRLF.
            Assert.Matches("alert\\(\"Name is required\\.\\\\r\\\\n[^\r\n]*\"\\);", blocks.ToString());
            Assert.Contains("var inputRules = new Array(", blocks.ToString());
            Assert.Equal(new[]
            {
                "Name is required.", "Code must be at least 3 characters or leave it empty", "Age must be a number",
                "Score must be between 1 and 10.", "Born must be a valid date in dd/MM/yyyy. or leave it empty",
                "To must be greater than From.", "Zip has five digits.", "Please, select an item in Kind.", "Same must be equal with From.",
            }, form.Messages());

            // Second pass: abcdef is over 5 characters, and age, score and to are mandatory but
            // now empty. Until's value someday produces the Until compare message.
            form.Set("name", "Ann", "code", "abcdef", "age", "", "score", "", "born", "", "to", "", "zip", "", "until", "someday");
            Assert.Equal(new[] { "Code may not be greater than 3 and 5 characters or leave it empty", "Age is required.", "Score is required.", "To is required." },
                form.Messages().Take(4));
            Assert.Contains("Until must be greater than Born.", form.Messages());

            // Third pass meets every rule: 29/02/2020 is valid in a leap year, 01/03/2020 is after
            // it, 3 is greater than 2, kind index 2 passes and same equals from.
            form.Set("code", "abcd", "age", "40", "score", "10", "born", "29/02/2020", "to", "3", "zip", "12345", "kind", "2", "same", "2", "until", "01/03/2020");
            Assert.False(form.Validations.ValidationFailed());

            string script = (string)Call(form.Validations, "ScriptPre");
            // ScriptPre emits one new InputRule per registered rule, 11 here including the None
            // rule on from. Line endings are turned into CRLF before the code rule is matched.
            Assert.Equal(11, Regex.Matches(script, "new InputRule\\(").Count);
            Assert.Contains("GetInput(\"code\", \"TEXTBOX\"),\r\n", script.Replace("\n", "\r\n").Replace("\r\r", "\r"));
            // Code's minimum and maximum, 3 and 5, close its argument list. The compare rule names
            // its partner input, the > sign, the DOUBLE type and the title.
            Assert.Contains(", 3, 5)", script);
            Assert.Contains("GetInput(\"from\"), \">\", \"DOUBLE\", \"From\"", script);
        }
    }
}
