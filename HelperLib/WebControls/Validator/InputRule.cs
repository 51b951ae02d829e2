/*
 * Holds the settings of one validation rule for a web control: the constructor sets the kind of
 * check, whether input is required and a title, while bounds, comparison target and sign, date
 * format, pattern and message are public fields for callers to fill. It carries data only and runs
 * no checks itself.
 */
using System;
using System.Web.UI.WebControls;
using System.Xml;
using System.Web;

namespace HelperLib.WebControls.Validator
{
    public class InputRule
    {
        public InputRule(WebControl control, TypeOfValidation validationType, bool mandatory, string title)
        {
            this.Control = control;
            this.ValidationType = validationType;
            this.Mandatory = mandatory;
            this.Title = title;
        }

        public enum CompareSign
        {
            Equal, GreaterThan, GreaterThanEqualTo, LessThan, LessThanEqualTo
        }

        public enum TypeOfValidation
        {
            None, String, Alphanumeric, RegularExpression, Email, Website, Number, Range, Compare, Date, Index, Required
        }

        public Type CompareDataType;
        public TypeOfValidation ValidationType;
        public CompareSign Sign;
        public bool Mandatory;
        /// <summary>
        /// Typed as object so bounds of any type fit; both stay null unless set.
        /// </summary>
        public object MinValue;
        public object MaxValue;
        public WebControl Control;
        public WebControl ControlToCompare;
        public string Title = string.Empty;
        public string CustomMessage = string.Empty;
        public string CompareTitle = string.Empty;
        public string DateFormat = string.Empty;
        public string Regex = string.Empty;
    }
}
