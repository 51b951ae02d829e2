using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Xml;
using HelperLib.Conversion;
using HelperLib.Data;

namespace HelperLib.Extensions
{
    /// <summary>
    /// Extension forms of the ValueConverter conversions.
    /// </summary>
    public static class BaseExtensions
    {
        public static bool IsBlank(this string str) { return ValueConverter.IsBlank(str); }
        public static bool IsEmpty(this string str) { return ValueConverter.IsEmpty(str); }
        public static int C2Int(this object o) { return ValueConverter.Int(o); }
        public static string C2Str(this object o) { return ValueConverter.Str(o); }
        public static bool C2Bool(this object o) { return ValueConverter.Bool(o); }
        public static double C2Dbl(this object o) { return ValueConverter.Dbl(o); }
        public static DateTime C2Date(this object o) { return ValueConverter.Date(o); }
        public static string C2StrDBSafe(this object o) { return ValueConverter.StrDBSafe(o); }
        public static int Int(this object o) { return ValueConverter.Int(o); }
        public static string Str(this object o) { return ValueConverter.Str(o); }
        public static double Dbl(this object o) { return ValueConverter.Dbl(o); }
        public static DateTime Date(this object o) { return ValueConverter.Date(o); }
        public static DateTime? DateParse(this string str, string format) { return ValueConverter.DateParse(str, format); }
        public static string Attr(this XmlNode node, string key) { return ValueConverter.Attr(node, key); }

        /// <summary>
        /// Escapes a string for use inside a JavaScript string literal; the caller writes the quotes.
        /// </summary>
        public static string JSEncode(this string str) { return ValueConverter.JsStr(str); }

        /// <summary>
        /// The value under key, or the type's default when the key is missing.
        /// </summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
        {
            TValue value;
            return dict.TryGetValue(key, out value) ? value : default(TValue);
        }

        /// <summary>
        /// Serializes the reader's rows as a JSON array; see DataHelper.JsonSerialize.
        /// </summary>
        public static string ToJSON(this DbDataReader dr, out int totalRecords, int recordCount, string columns, string columnDataFormats, string defaultDateFormat, bool ignoreSysCols, bool ignoreColumnNameCase, bool unused)
        {
            return DataHelper.JsonSerialize(dr, out totalRecords, recordCount, columns, columnDataFormats, defaultDateFormat, ignoreSysCols, ignoreColumnNameCase);
        }
    }
}
