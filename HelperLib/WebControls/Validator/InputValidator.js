// The browser half of InputValidations: the page's script fills inputRules with InputRule objects;
// on submit every rule is checked with the same checks and messages as the server side, the
// failures are shown in one alert, and the submit stops when one fails.

// Arguments as InputValidations.ScriptPre writes them: type, mandatory, input, title, custom
// message, then per type: String/Alphanumeric min and max length; Range min and max; Index min;
// Date format; Compare input, sign, data type and title; RegularExpression pattern.
function InputRule(type, mandatory, input, title, customMessage) {
    var extra = Array.prototype.slice.call(arguments, 5);
    this.type = type;
    this.mandatory = mandatory;
    this.input = input;
    this.title = title;
    this.customMessage = customMessage;
    if (type === "String" || type === "Alphanumeric" || type === "Range") {
        this.min = extra[0];
        this.max = extra[1];
    } else if (type === "Index") {
        this.min = extra[0];
    } else if (type === "Date") {
        this.dateFormat = extra[0];
    } else if (type === "Compare") {
        this.compareInput = extra[0];
        this.sign = extra[1];
        this.dataType = extra[2];
        this.compareTitle = extra[3];
    } else if (type === "RegularExpression") {
        this.regex = extra[0];
    }
}

// The input with the client id; typeName is the server control's type in upper case. The rules
// are written before the inputs, so the element is looked up when a rule is checked.
function GetInput(clientId, typeName) {
    return { id: clientId, type: typeName || "" };
}

(function () {
    var months = ["january", "february", "march", "april", "may", "june", "july", "august",
        "september", "october", "november", "december"];

    function value(input) {
        var element = input && document.getElementById(input.id);
        if (!element) return "";
        if (input.type === "DROPDOWNLIST" || input.type === "LISTBOX") return String(element.selectedIndex);
        return element.value || "";
    }

    // Parses text in a .NET date format made of d, dd, M, MM, yy, yyyy and separators.
    function parseDate(text, format) {
        var parts = format.match(/yyyy|yy|MM|M|dd|d|[^yMd]+/g) || [], pos = 0, y = 0, m = 1, d = 1;
        for (var i = 0; i < parts.length; i++) {
            var p = parts[i], digits = /^(MM|dd|yy)$/.test(p) ? 2 : p === "yyyy" ? 4 : 0;
            if (/^[yMd]/.test(p)) {
                var s = digits ? text.substr(pos, digits) : /^\d{1,2}/.exec(text.substr(pos)) || [""];
                s = String(s);
                if (!/^\d+$/.test(s) || (digits && s.length !== digits)) return null;
                pos += s.length;
                var n = parseInt(s, 10);
                if (p[0] === "y") y = p === "yy" ? 2000 + n : n; else if (p[0] === "M") m = n; else d = n;
            } else {
                if (text.substr(pos, p.length) !== p) return null;
                pos += p.length;
            }
        }
        var date = new Date(y, m - 1, d);
        return pos === text.length && date.getMonth() === m - 1 && date.getDate() === d ? date : null;
    }

    // A range bound sent as "yyyyMMMM dd", e.g. "2020January 02".
    function parseBound(text) {
        var m = /^(\d{4})([A-Za-z]+) (\d{2})$/.exec(text);
        return m ? new Date(parseInt(m[1], 10), months.indexOf(m[2].toLowerCase()), parseInt(m[3], 10)) : null;
    }

    function pad(n) { return (n < 10 ? "0" : "") + n; }

    function formatDate(date) {
        return pad(date.getMonth() + 1) + "/" + pad(date.getDate()) + "/" + date.getFullYear();
    }

    function isNumber(text) { return text.trim() !== "" && !isNaN(Number(text)); }

    function optional(rule) { return rule.mandatory ? "" : " or leave it empty"; }

    function length(rule, text) {
        if (!rule.mandatory && text.length === 0) return "";
        if (text.length < rule.min) {
            return rule.title + (rule.min <= 1 ? " is required." : " must be at least " + rule.min + " characters") + optional(rule);
        }
        if (rule.max > -1 && text.length > rule.max) {
            return rule.title + " may not be greater than " + (rule.min <= 1 ? rule.max + " characters" : rule.min + " and " + rule.max + " characters") + optional(rule);
        }
        return "";
    }

    function compare(a, b, sign) {
        if (a === null || b === null) return sign === "==" ? a === b : a !== null;
        a = a.valueOf(); b = b.valueOf();
        return sign === ">" ? a > b : sign === ">=" ? a >= b : sign === "<" ? a < b : sign === "<=" ? a <= b : a === b;
    }

    var signWords = { "==": "be equal with", ">": "be greater than", ">=": "be greater than or equal to", "<": "be less than", "<=": "be less than or equal to" };

    function check(rule) {
        var text = value(rule.input), t = rule.title;
        switch (rule.type) {
            case "Required":
                return text.length === 0 ? t + " is required." : "";
            case "String":
                return length(rule, text);
            case "Alphanumeric": case "Email": case "Website": case "RegularExpression":
                if (rule.mandatory && text.length === 0) return t + " is required.";
                if (text.length === 0) return "";
                if (rule.type === "Alphanumeric") return /^[a-zA-Z0-9]*$/.test(text) ? length(rule, text) : t + " must be letter and number only.";
                if (rule.type === "Email") return /^(([^<>()[\]\\.,;:\s@"]+(\.[^<>()[\]\\.,;:\s@"]+)*)|(".+"))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$/.test(text) ? "" : t + " must be a valid email address.";
                if (rule.type === "Website") return /https?:\/\/[-0-9a-zA-Z\.]+/.test(text) ? "" : t + " must be a valid website address.";
                return new RegExp(rule.regex).test(text) ? "" : t + " not in the right format.";
            case "Number":
                if (rule.mandatory && text.length === 0) return t + " is required.";
                return text.length > 0 && !isNumber(text) ? t + " must be a number" + optional(rule) : "";
            case "Range":
                if (rule.mandatory && text.length === 0) return t + " is required.";
                if (text.length === 0) return "";
                if (typeof rule.min === "number") {
                    var n = Number(text);
                    return isNaN(n) || n < rule.min || n > rule.max ? t + " must be between " + rule.min + " and " + rule.max + "." + optional(rule) : "";
                }
                var date = parseDate(text, "MM/dd/yyyy"), min = parseBound(rule.min), max = parseBound(rule.max);
                return date && date >= min && date <= max ? "" : t + " must be between " + formatDate(min) + " and " + formatDate(max) + "." + optional(rule);
            case "Date":
                if (rule.mandatory && text.length === 0) return t + " is required.";
                return text.length > 0 && !parseDate(text, rule.dateFormat) ? t + " must be a valid date in " + rule.dateFormat + "." + optional(rule) : "";
            case "Index":
                return parseInt(text, 10) < rule.min ? "Please, select an item in " + t + "." : "";
            case "Compare":
                if (rule.mandatory && text.length === 0) return t + " is required.";
                if (text.length === 0) return "";
                var other = value(rule.compareInput), a, b;
                if (rule.dataType === "DATETIME") { a = parseDate(text, "MM/dd/yyyy"); b = parseDate(other, "MM/dd/yyyy"); }
                else if (/^(DOUBLE|INT32|SINGLE|INT16)$/.test(rule.dataType)) { a = Number(text); b = Number(other); }
                else return "";
                return compare(a, b, rule.sign) ? "" : t + " must " + signWords[rule.sign] + " " + rule.compareTitle + ".";
        }
        return "";
    }

    // Checks every rule; shows the failures in one alert and returns false when one fails.
    function validate() {
        if (typeof inputRules === "undefined") return true;
        var messages = "";
        for (var i = 0; i < inputRules.length; i++) {
            var msg = check(inputRules[i]).trim();
            if (msg !== "") messages += (inputRules[i].customMessage.length > 0 ? inputRules[i].customMessage : msg) + "\r\n\r\n";
        }
        if (messages === "") return true;
        alert(messages);
        return false;
    }

    function hook() {
        for (var i = 0; i < document.forms.length; i++) {
            document.forms[i].addEventListener("submit", function (e) { if (!validate()) e.preventDefault(); });
        }
        if (typeof __doPostBack === "function") {
            var postBack = __doPostBack;
            __doPostBack = function (target, argument) { if (validate()) postBack(target, argument); };
        }
    }

    if (document.readyState === "loading") document.addEventListener("DOMContentLoaded", hook);
    else hook();
})();
