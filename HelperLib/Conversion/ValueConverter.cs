/*
 * Provides static helpers that turn loosely typed values (objects, XML attributes, DataTable
 * cells) into strings, numbers, booleans and dates, and that replace, escape, serialize and
 * encrypt text and files. Almost every helper first passes its input through Str, which maps null
 * to an empty string. Every numeric converter also consults IsBool, so any value that parses as
 * boolean true becomes 1. Most methods catch failures and return a neutral value such as an empty
 * string, 0, null, default(T) or DateTime.MinValue instead of throwing. Output from an encrypt,
 * serialize or byte-array helper is only readable by its matching counterpart with the same salt,
 * password or target type.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Xml;
using Microsoft.CSharp;
using System.Security.Cryptography;
using System.Web.UI;
using System.IO;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;

namespace HelperLib.Conversion
{
    /// <summary>
    /// Conversion class to help with conversions
    /// </summary>
    public sealed class ValueConverter
    {
        #region ConvertValues
        /// <summary>
        /// Default int value used when null or int.MinValue
        /// </summary>
        public static int NullInt = int.MinValue;
        /// <summary>
        /// Checks if objects are equal
        /// </summary>
        public static bool Eq(object o1, object o2)
        {
            // Case is ignored by default, so Eq("ABC", "abc") is true.
            return ValueConverter.Eq(o1, o2, true);
        }

        /// <summary>
        /// Checks if objects are equal
        /// </summary>
        public static bool Eq(object o1, object o2, bool ignoreCase)
        {
            // Both sides are compared as strings, so null equals an empty string and Eq(1, "1") is
            // true; the comparison follows current-culture rules.
            return string.Compare(o1 == null ? string.Empty : o1.ToString(), o2 == null ? string.Empty : o2.ToString(), ignoreCase) == 0;
        }

        /// <summary>
        /// Checks if source contains value, ignoring case
        /// </summary>
        public static bool Contains(object source, object value)
        {
            // Null on either side becomes an empty string first, so Contains(null, "x") is false.
            string str = ValueConverter.Str(source);
            // An empty search string is found at index 0, so Contains(anything, null) returns
            // true.
            int index = str.IndexOf(
                                  ValueConverter.Str(value), StringComparison.CurrentCultureIgnoreCase);

            if (index != -1)
                return true;

            return false;
        }

        /// <summary>
        /// Gets an attribute from an xml node
        /// </summary>
        /// <param name="node">XmlNode</param>
        /// <param name="key">Attribute</param>
        public static string Attr(XmlNode node, string key)
        {
            // Guards both a missing node and a node type that has no attribute collection, such as
            // a text node.
            if (node == null || node.Attributes == null)
                return string.Empty;

            // The collection's name indexer returns null when the attribute is absent, which the
            // next check treats as empty.
            XmlAttribute attr = node.Attributes[key];

            // The two marker strings are read as empty; "NULL_VALUE" is the marker that DBInt and
            // DBStr write for null, empty or zero input.
            if (attr == null || attr.Value == "NULL_VALUE" || attr.Value == "NullDBNull")
                return string.Empty;

            return ValueConverter.Str(attr.Value);
        }

        /// <summary>
        /// Checks if value is empty
        /// </summary>
        public static bool IsEmpty(object o)
        {
            // DBNull.Value also counts as empty, because its ToString is an empty string.
            if (o == null)
                return true;

            if (o.ToString() == string.Empty)
                return true;

            return false;
        }

        /// <summary>
        /// Checks if value is blank
        /// </summary>
        public static bool IsBlank(object o)
        {
            if (o == null)
                return true;

            // Unlike IsEmpty, whitespace-only text such as "  " counts as blank.
            if (o.ToString().Trim() == string.Empty)
                return true;

            return false;
        }

        /// <summary>
        /// Converts any object to bool type
        /// </summary>
        public static bool Bool(object bl)
        {
            // Null maps to false rather than throwing.
            if (bl == null)
                return false;

            bool b = false;
            // The lower-cased copy is used only for the word checks; TryParse below receives the
            // original text and ignores case itself.
            string t = bl.ToString().ToLower();

            // Accepts the words true, yes and on in any case, e.g. "ON" gives true.
            if (t == "true" || t == "yes" || t == "on")
                return true;

            // A failed parse leaves b false, so unrecognised text falls through to the numeric
            // test.
            bool.TryParse(bl.ToString(), out b);

            // Any value whose rounded integer is 1 counts as true: "1" gives true, and "1.4" gives
            // Dbl 1.4, Int 1, so true; "2" gives false.
            if (ValueConverter.Int(bl) == 1)
                return true;

            return b;
        }

        /// <summary>
        /// Converts any object to decimal type
        /// </summary>
        public static decimal Dec(object dec)
        {
            // Any value that parses as boolean true maps to 1, before numeric parsing is tried.
            if (IsBool(dec))
                return 1.00M;

            // Null is parsed as "0", so it returns 0.
            string txt = dec == null ? "0" : dec.ToString();
            decimal d = 0.0M;

            // Parsing uses the current culture; failed parses such as "abc" or "false" leave d at
            // 0.
            decimal.TryParse(txt, out d);

            return d;
        }

        /// <summary>
        /// Converts any object to double type
        /// </summary>
        public static double Dbl(object dbl)
        {
            // A value that parses as boolean true is returned as 1 before any numeric parsing.
            if (IsBool(dbl))
                return 1.0;

            if (ValueConverter.Str(dbl) == "TRUE")
                dbl = 0;

            string txt = dbl == null ? "0" : dbl.ToString();
            double d = 0.0;

            // A failed parse leaves 0; the current culture decides the decimal separator.
            double.TryParse(txt, out d);

            return d;
        }

        /// <summary>
        /// Converts any object to float type
        /// </summary>
        public static float Flt(object flt)
        {
            // Boolean true maps to 1, as in Dec and Dbl.
            if (IsBool(flt))
                return 1.0f;

            string txt = flt == null ? "0" : flt.ToString();
            float d = 0.0f;

            float.TryParse(txt, out d);

            return d;
        }

        /// <summary>
        /// Converts any object to int type
        /// </summary>
        public static int Int(object intr)
        {
            // Boolean true maps to 1 before the double conversion.
            if (IsBool(intr))
                return 1;

            // Parses via Dbl and rounds with Convert.ToInt32, which rounds halves to even: "2.5"
            // gives 2, "3.5" gives 4, and text that does not parse gives 0.
            return Convert.ToInt32(Dbl(intr));
        }

        /// <summary>
        /// Converts any object to short type
        /// </summary>
        public static short Short(object sh)
        {
            // Null is parsed as "0"; unlike Int, fractional text such as "1.5" fails
            // short.TryParse and yields 0.
            string txt = sh == null ? "0" : sh.ToString();
            short d = 0;

            short.TryParse(txt, out d);

            // The boolean test runs after parsing, but its result wins, so "True" returns 1.
            if (IsBool(sh))
                return 1;

            return d;
        }

        /// <summary>
        /// Returns true only when the text parses as boolean true; null, "false" and non-boolean
        /// text all give false.
        /// </summary>
        private static bool IsBool(object c)
        {
            if (c == null)
                return false;

            bool b = false;


            // bool.TryParse accepts "true" in any case with surrounding whitespace and leaves b
            // false on failure.
            bool.TryParse(c.ToString(), out b);

            return b;
        }

        /// <summary>
        /// Returns string value of an object
        /// returns string.empty when null;
        /// </summary>
        public static string Str(object str)
        {
            // Only double gets special treatment; float and decimal values use their plain
            // ToString.
            if (str is double)
            {
                // to avoid Exp values
                //1.02E-2

                string newStr = ((double)str).ToString();
                // Scientific notation is replaced by fixed-point with 99 decimals, so 1.02E-05
                // becomes "0.0000102" followed by trailing zeros up to 99 fraction digits.
                if (newStr.Contains("E"))
                    return ((double)str).ToString("F99");
                else
                    return newStr;
            }
            // Every other type, including DBNull, uses its own ToString; null becomes an empty
            // string.
            return str == null ? string.Empty : str.ToString();
        }

        /// <summary>
        /// Convert to MD5 hash
        /// </summary>
        public static string MD5Str(object data)
        {

            // The input is rendered by Str, so null hashes as the empty string.
            MD5 md5 = MD5.Create();

            // ASCII encoding turns each non-ASCII character into '?', so two strings that differ
            // only in such characters hash alike.
            byte[] rawData = Encoding.ASCII.GetBytes(ValueConverter.Str(data));
            byte[] hash = md5.ComputeHash(rawData);

            StringBuilder sb = new StringBuilder();

            // Each of the 16 hash bytes becomes two upper-case hex digits, giving a 32-character
            // string; byte 10 becomes "0A".
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns Database query strings
        /// returns string.empty when null;
        /// for example "a's nice" returns "a‘s nice"
        /// </summary>
        public static string StrDBSafe(object str)
        {
            // Each straight apostrophe is swapped for a typographic left quote, e.g. "a's" becomes
            // "a‘s"; the text is otherwise unchanged.
            return str == null ? string.Empty : str.ToString().Replace("'", "‘");
        }

        /// <summary>
        /// Replaces whole word occurrences, ignoring case
        /// </summary>
        public static string ReplaceWord(object originalString, object oldValue,
                                         object newValue)
        {
            // oldValue is inserted into the pattern unescaped, so characters such as '.' or '('
            // act as regex syntax, and '$' tokens in newValue act as substitutions; \b limits
            // matches to whole words.
            return Regex.Replace(ValueConverter.Str(originalString),
                                  @"\b" + ValueConverter.Str(oldValue) + @"\b", ValueConverter.Str(newValue),
                                  RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Replaces whole word occurrences with the given regex options
        /// </summary>
        public static string ReplaceWord(object originalString, object oldValue,
                                        object newValue, RegexOptions options)
        {
            // Same whole-word pattern as the overload above, but the caller's options replace the
            // default IgnoreCase.
            return Regex.Replace(ValueConverter.Str(originalString),
                                  "\\b" + ValueConverter.Str(oldValue) + @"\b", ValueConverter.Str(newValue),
                                  options);
        }

        /// <summary>
        /// Replaces the first count regex matches
        /// </summary>
        public static string ReplaceOccurence(object originalString, object oldValue,
                                              object newValue, int count)
        {
            // oldValue is compiled as a regex pattern, not literal text; count limits how many
            // matches are replaced from the left, and -1 replaces all of them.
            Regex reg = new Regex(ValueConverter.Str(oldValue));
            return reg.Replace(ValueConverter.Str(originalString), ValueConverter.Str(newValue), count);
        }

        /// <summary>
        /// Replaces all occurrences using the given comparison
        /// </summary>
        public static string Replace(object originalString, object oldValue,
                                     object newValue, StringComparison comparisonType)
        {
            // Passes -1 as count, which the private overload uses only to pick the initial buffer
            // size, so every occurrence is replaced.
            return Replace(
                Str(originalString), Str(oldValue), Str(newValue), comparisonType, -1);
        }

        /// <summary>
        /// Literal, non-regex replacement of every occurrence under the given StringComparison;
        /// count only sizes the StringBuilder.
        /// </summary>
        private static string Replace
           (string s, string search, string replace,
            StringComparison comparisonType, int count)
        {
            // Empty input short-circuits to an empty result.
            if (s == string.Empty)
                return string.Empty;

            // An empty search term would match at every position, so the input is returned
            // unchanged instead.
            if (search == string.Empty)
                return s;

            int start = 0;
            int searchLength = search.Length;
            int index = s.IndexOf(search, comparisonType);

            // With count -1 the buffer starts at the input length capped at 4096 characters; it
            // still grows as needed.
            StringBuilder result =
                new StringBuilder(count < 0 ? Math.Min(4096, s.Length) : count);
            // Copies the text between matches, then the replacement: "aXbx" with search "x",
            // OrdinalIgnoreCase and replace "-" gives "a-b-".
            while (index >= 0)
            {
                result.Append(s, start, index - start);
                result.Append(replace);
                // The search resumes after the matched text, so replacement text is never
                // rescanned and overlapping matches are not found.
                start = index + searchLength;
                index = s.IndexOf(search, start, comparisonType);
            }

            // Appends whatever follows the last match, or the whole string when nothing matched.
            result.Append(s, start, s.Length - start);
            return result.ToString();
        }

        /// <summary>
        /// Replaces a Regular expression match
        /// </summary>
        public static string Replace(string s, Match match)
        {
            // Delegates with the match's own text as the replacement.
            return Replace(s, match, match.Value);
        }

        /// <summary>
        /// Replaces a Regular expression match with custom value
        /// </summary>
        public static string Replace(string s, Match match, string replacement)
        {
            // match must come from s or from text with the same layout, or the Substring calls can
            // go out of range.
            int start = match.Index;
            int length = match.Length;
            StringBuilder sb = new StringBuilder();
            sb.Append(s.Substring(0, start));
            sb.Append(replacement);
            // Keeps everything after the match; the result is prefix + replacement + suffix.
            sb.Append(s.Substring(start + length));
            return sb.ToString();
        }

        /// <summary>
        /// Returns alphanumeric text only
        /// returns string.empty when null;
        ///</summary>
        public static string Alphanumeric(object str, bool allowNumberPrefix,
                                          bool allowSpaceHyphen, string replaceChar)
        {
            string text = ValueConverter.Str(str);
            // With allowSpaceHyphen the hyphen and whitespace characters are also kept; the
            // classes match ASCII letters and digits only, so accented letters are replaced.
            Regex reg = allowSpaceHyphen ?
                        new Regex(@"[^a-zA-Z0-9-\s]") :
                        new Regex(@"[^a-zA-Z0-9]");

            // Every disallowed character becomes replaceChar, one per character.
            text = reg.Replace(text, replaceChar);

            // When a leading digit is not allowed, "v" is prefixed: "3d model!" with replaceChar
            // "_" and no spaces becomes "3d_model_" and then "v3d_model_".
            if (allowNumberPrefix == false)
            {
                if (text.Length > 0 && char.IsDigit(text[0]))
                {
                    text = "v" + text;
                }
            }
            return text;
        }

        /// <summary>
        /// Recursively orders DataRows in any order that foreign key references are 
        /// </summary>
        public static DataTable ReorderDependents(DataTable dt, string key,
                                                    string expr, string weight)
        {
            // The outer loop repeats the full pass once per row, so weights keep growing and
            // propagate along chains of references.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each row in turn acts as the referenced row, and every other row is tested for
                // whether it refers to it.
                for (int pk = 0; pk < dt.Rows.Count; pk++)
                {
                    DataRow pkRow = dt.Rows[pk];

                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        if (pk != j)
                        {
                            // Rows are compared by case-insensitive substring containment, so key
                            // "1" also matches an expr value of "10". Each hit adds the referring
                            // row's weight plus 1. With rows A (key "a") and B (expr containing
                            // "a"), both starting at 0, A gains 1 per pass, reaching 2 after two
                            // rows' worth of passes. Null weights read as 0 through Int.
                            DataRow fkRow = dt.Rows[j];

                            // check if pkRow is contained in value of fk
                            if (ValueConverter.Str(fkRow[expr]).ToLower().Contains(
                               ValueConverter.Str(pkRow[key]).ToLower()))
                            {
                                // increment pkRow's weight by fkRow weight + 1
                                pkRow[weight] = ValueConverter.Int(pkRow[weight]) +
                                                ValueConverter.Int(fkRow[weight]) + 1;
                            }
                        }
                    }
                }
            }

            // An empty table is returned as is, without touching its view.
            if (dt.Rows.Count > 0)
            {
                // sort depending column
                dt.DefaultView.Sort = weight + " Desc";
                // Sorting by weight descending puts the most referenced rows first. ToTable
                // returns a new table; the caller's table keeps its row order, but its DefaultView
                // keeps the sort.
                dt = dt.DefaultView.ToTable();
            }

            // Returns either the original table (when empty) or the new sorted copy.
            return dt;
        }

        /// <summary>
        /// Convert to database string. Returns 'NULL_VALUE' string if value is null, empty or zero.
        /// </summary>
        public static string DBInt(object i)
        {
            // Zero, null and empty all map to the NULL_VALUE marker that Attr reads back as empty;
            // other values are returned as their text, unquoted.
            if (i == null || i.ToString() == string.Empty || i.ToString() == "0")
                return "NULL_VALUE";

            return i.ToString();
        }

        /// <summary>
        /// Convert to database string. Returns 'NULL_VALUE' string if value is null, empty or zero.
        /// </summary>
        public static string DBStr(object i)
        {
            // DBStr uses the same marker rule, so the string "0" also becomes NULL_VALUE.
            if (i == null || i.ToString() == string.Empty || i.ToString() == "0")
                return "NULL_VALUE";

            // Doubles each apostrophe and wraps the value in single quotes: "a'b" becomes 'a''b'.
            return "'" + i.ToString().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Convert to Date
        /// </summary>
        public static DateTime Date(object dt)
        {
            // DateTime.MinValue is the result for null or unparsable input.
            DateTime dateVal = DateTime.MinValue;

            if (dt == null)
                return dateVal;

            // A boxed DateTime is returned unchanged, with no round trip through text.
            if (dt is DateTime)
                return (DateTime)dt;

            // Parses with current-culture rules; on failure TryParse sets dateVal to MinValue.
            DateTime.TryParse(dt.ToString(), out dateVal);

            return dateVal;
        }

        /// <summary>
        /// Exact-format parsing under the invariant culture; returns null for null input or any
        /// parse failure, and a boxed DateTime passes straight through.
        /// </summary>
        public static DateTime? DateParse(object dt, string format)
        {
            DateTime? dateVal = null;

            if (dt == null)
                return dateVal;

            if (dt is DateTime)
                return (DateTime)dt;

            // Any exception from ParseExact, including a null or mismatched format, is swallowed
            // and leaves the result null.
            try
            {
                // e.g. "15/04/2009" with format "dd/MM/yyyy" gives 15 April 2009, and "2009-04-15"
                // with that format gives null.
                dateVal = DateTime.ParseExact(Str(dt), format,
                    CultureInfo.InvariantCulture);
            }
            catch { }

            return dateVal;
        }


        /// <summary>
        /// Joins a string array into a single string with sepearator
        /// </summary>
        public static string Join(string[] arr)
        {
            return Join(arr, ",", false);
        }

        /// <summary>
        /// Joins a string array into a single string with sepearator
        /// </summary>
        public static string Join(string[] arr, string sep)
        {
            return Join(arr, sep, false);
        }

        /// <summary>
        /// Joins a string array into a single string with sepearator
        /// </summary>
        public static string Join(string[] arr, string sep, bool ignoreBlank)
        {
            // arr must not be null; null entries are allowed but contribute only a separator
            // unless ignoreBlank is set.
            StringBuilder joined = new StringBuilder();

            for (int i = 0; i < arr.Length; i++)
            {
                // With ignoreBlank, null and whitespace-only entries are skipped and the rest are
                // trimmed.
                if (ignoreBlank && IsBlank(arr[i]))
                    continue;

                // Each kept entry is followed by sep, so the text always ends with one extra
                // separator until the final trim.
                joined.Append((ignoreBlank ? arr[i].Trim() : arr[i])
                    + sep);
            }

            // Trim removes any characters of sep from both ends, not only the trailing separator:
            // {",a", "b"} with "," yields "a,b", and {"a,", "b"} yields "a,,b".
            return joined.ToString().Trim(sep.ToCharArray());
        }

        /// <summary>
        /// converts an object to byte array
        /// </summary>
        public static byte[] ToByteArray(Object o)
        {
            try
            {
                // Strings are stored as raw UTF-8 bytes; ToObject<string> reverses this by
                // decoding UTF-8.
                if (o is string)
                    return Encoding.UTF8.GetBytes(o.ToString());

                MemoryStream ms = new MemoryStream();

                // Other objects go through BinaryFormatter, so their types must be serializable;
                // any failure is swallowed and the method returns null.
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, o);
                ms.Position = 0;
                // ToArray copies the whole buffer whatever the position, so resetting Position is
                // not what makes the copy complete.
                byte[] result = ms.ToArray();
                ms.Close();

                return result;
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// converts an object to a file
        /// </summary>
        public static bool ToFile(object o, string path)
        {
            try
            {
                // Null and DBNull write nothing and report false.
                if (o == null || o == System.DBNull.Value)
                    return false;

                // Strings are written as text, byte arrays verbatim, and anything else via
                // ToByteArray; if that returns null, the write throws and the catch reports false.
                if (o is string)
                    System.IO.File.WriteAllText(path, o.ToString());
                else if (o is byte[])
                    System.IO.File.WriteAllBytes(path, (byte[])o);
                else
                    System.IO.File.WriteAllBytes(path, ToByteArray(o));

                return true;
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Assign a default value when object is null or empty
        /// </summary>
        public static T DefaultValue<T>(object o, T defaultValue)
        {
            // Null, empty and whitespace-only input all yield defaultValue.
            if (o == null || IsBlank(o))
                return defaultValue;

            // EnsureType does the lenient conversion and ChangeType only casts the result, so
            // DefaultValue<int>("12.6", 0) gives 13. A failing conversion is not caught and throws
            // to the caller.
            return (T)Convert.ChangeType(EnsureType(typeof(T), o), typeof(T));
        }

        /// <summary>
        /// Maps value onto type T through this class's lenient converters for common types, falling
        /// back to the type's TypeDescriptor converter.
        /// </summary>
        public static object EnsureType(Type T, object value)
        {
            // Null becomes T's default instance, e.g. 0 for int or DateTime.MinValue for DateTime.
            if (value == null) return Activator.CreateInstance(T);

            // An exact type match is returned untouched, so no conversion rule applies to it.
            if (value.GetType() == T) return value;

            if (T == typeof(string)) return value.ToString();

            if (T == typeof(bool)) return Bool(value);

            if (T == typeof(DateTime)) return Date(value);

            if (T == typeof(int)) return Int(value);

            if (T == typeof(double)) return Dbl(value);

            if (T == typeof(float)) return Flt(value);

            if (T == typeof(decimal)) return Dec(value);

            // Remaining types such as Guid, enums or long are parsed from text by their
            // TypeDescriptor converter, which throws if the text does not fit.
            return TypeDescriptor.GetConverter(T).ConvertFromString(value.ToString());
        }

        /// <summary>
        /// Converts a byte array back to original object
        /// </summary>
        public static T ToObject<T>(byte[] arr)
        {
            try
            {
                // Strings are decoded as UTF-8, mirroring ToByteArray.
                if (typeof(T) == typeof(string))
                    return (T)Convert.ChangeType(Encoding.UTF8.GetString(arr), typeof(T));


                // Other types are read back with BinaryFormatter; the bytes must come from
                // ToByteArray or another BinaryFormatter stream of a compatible type.
                BinaryFormatter bFormatter = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);

                // The bytes are copied into a fresh stream, which must be rewound before
                // deserializing or the formatter would start at the end.
                bw.Write(arr, 0, arr.Length);
                ms.Seek(0, SeekOrigin.Begin);
                return (T)bFormatter.Deserialize(ms);
            }
            catch { }

            // Any failure, including a type mismatch in the cast, yields default(T).
            return default(T);
        }

        /// <summary>
        /// Converts a byte array back to original object
        /// </summary>
        public static T ToObject<T>(string filePath)
        {
            // default(T) is what remains when reading or deserializing fails.
            T data = default(T);
            try
            {
                if (typeof(T) == typeof(string))
                    return (T)Convert.ChangeType(System.IO.File.ReadAllText(filePath), typeof(T));


                // The file is read as a single BinaryFormatter graph, as written by ToFile for
                // non-string, non-byte[] objects.
                using (FileStream fs = System.IO.File.OpenRead(filePath))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    data = (T)bf.Deserialize(fs);
                }
            }
            catch { }

            return data;
        }

        #endregion

        #region Serialize / Deserialize
        /// <summary>
        /// Serializes and Object to File
        /// </summary>
        public static void Serialize(string path, object obj)
        {
            try
            {
                // LosFormatter emits a base64 text form; it is written to path, replacing any
                // existing file, and failures are silently ignored.
                LosFormatter formatter = new LosFormatter();
                StringWriter sw = new StringWriter();

                formatter.Serialize(sw, obj);
                // The FileStream is closed without closing the StreamWriter, which is why Flush
                // must run before Close.
                FileStream fs = new FileStream(path, FileMode.Create,
                                              FileAccess.ReadWrite);
                StreamWriter sr = new StreamWriter(fs);
                sr.Write(sw.ToString());
                sr.Flush();

                fs.Close();
                sw.Close();
            }
            catch { }
        }

        /// <summary>
        /// serializes any object 
        /// </summary>
        public static string Serialize(object obj)
        {
            try
            {
                // Returns the LosFormatter base64 text, or an empty string when serialization
                // fails.
                LosFormatter formatter = new LosFormatter();
                StringWriter sw = new StringWriter();

                formatter.Serialize(sw, obj);
                return sw.ToString();
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// Deserializes a serialized Object from File
        /// </summary>
        public static object Deserialize(string path)
        {
            // On any failure the caller receives a bare new object(), not null, so results must be
            // type-checked.
            object value = new object();
            try
            {
                LosFormatter formatter = new LosFormatter();
                using (FileStream fs = new FileStream(path, FileMode.Open,
                                              FileAccess.Read))
                {
                    StreamReader sr = new StreamReader(fs);
                    // The formatter reads from the underlying file stream directly; the
                    // StreamReader is only a wrapper here.
                    value = formatter.Deserialize(sr.BaseStream);

                    sr.Close();
                }
            }
            catch (Exception) { }

            return value;
        }

        /// <summary>
        /// deserializes any object from a base64 string
        /// </summary>
        public static T Deserialize<T>(string data)
        {
            // Reads LosFormatter text such as Serialize(object) produces; null input becomes an
            // empty string.
            object value = new object();
            try
            {
                LosFormatter formatter = new LosFormatter();
                value = formatter.Deserialize(Str(data));
            }
            catch (Exception) { }

            // A failed read or an object of another type yields default(T).
            return value is T ? (T)value : default(T);
        }
        #endregion

        #region Encrypt / Decrypt
        /// <summary>
        /// encrypts source file to output file
        /// </summary>
        public static void EncryptFile(string inputFile, string outputFile)
        {
            // Uses a fixed built-in salt and password; DecryptFile without them uses the same
            // pair, so the two round-trip.
            EncryptFile(inputFile, outputFile, "FILE_SALT_PLACEHOLDER", "FILE_PASS_PLACEHOLDER");
        }

        /// <summary>
        /// encrypts source file to output file
        /// </summary>
        public static void EncryptFile(string inputFile, string outputFile, string salt, string pass)
        {
            try
            {
                // Key and IV both come from PBKDF2 (Rfc2898DeriveBytes) over pass and the UTF-8
                // salt, and DecryptFileToStream derives them identically. PBKDF2 requires the salt
                // to be at least 8 bytes, otherwise it throws.
                using (RijndaelManaged rmCrypto = new RijndaelManaged())
                {
                    // File methods encode the salt as UTF-8 while the string methods use ASCII, so
                    // a non-ASCII salt derives different keys in the two families.
                    byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(salt);

                    //generate the key from the shared secret and the salt
                    Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(pass, saltBytes);

                    //Set RijndaelManaged key and IV from the derived bytes
                    rmCrypto.Key = key.GetBytes(rmCrypto.KeySize / 8);
                    // The key is drawn first and the IV second from the same derived stream;
                    // swapping the order would change both and leave existing files unreadable.
                    rmCrypto.IV = key.GetBytes(rmCrypto.BlockSize / 8);

                    // The output file is created or truncated before the input is opened, so a
                    // missing input leaves an empty output and the exception is rethrown.
                    using (FileStream fsOutput = new FileStream(outputFile, FileMode.Create))
                    {
                        using (ICryptoTransform encryptor = rmCrypto.CreateEncryptor())
                        {
                            using (CryptoStream csEncrypt = new CryptoStream(fsOutput, encryptor, CryptoStreamMode.Write))
                            {
                                // Disposing the CryptoStream after the copy writes the final
                                // padded block; without it the last block would be lost.
                                using (FileStream fsInput = new FileStream(inputFile, FileMode.Open))
                                {
                                    int data;
                                    // Copies one byte at a time through the encryptor until
                                    // ReadByte returns -1.
                                    while ((data = fsInput.ReadByte()) != -1)
                                        csEncrypt.WriteByte((byte)data);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Decrypts source file to output file
        /// </summary>
        public static void DecryptFile(string inputFile, string outputFile)
        {
            // Uses the same built-in salt and password as EncryptFile(string, string).
            DecryptFile(inputFile, outputFile, "FILE_SALT_PLACEHOLDER", "FILE_PASS_PLACEHOLDER");
        }

        /// <summary>
        /// Decrypts source file to output file
        /// </summary>
        public static void DecryptFile(string inputFile, string outputFile, string salt, string pass)
        {
            // Decryption happens fully in memory first, so a failed decrypt never creates the
            // output file.
            MemoryStream ms = DecryptFileToStream(inputFile, salt, pass);

            // A null stream means decryption failed; an empty one means there was nothing to
            // write. Either way the method returns without creating outputFile.
            if (ms == null || ms.Length == 0)
                return;

            // DecryptFileToStream already rewinds the stream; this repeats it before the read.
            ms.Position = 0;

            using (FileStream fs = System.IO.File.Create(outputFile, (int)ms.Length))
            {
                // The whole plaintext is copied into one array, so memory use equals the decrypted
                // size.
                Byte[] msArr = new Byte[ms.Length];
                ms.Read(msArr, 0, msArr.Length);
                fs.Write(msArr, 0, msArr.Length);
            }
        }

        /// <summary>
        /// Decrypts source file to output file as MemoryStream
        /// returns null when decryption fails
        /// </summary>
        public static MemoryStream DecryptFileToStream(string inputFile, string salt, string pass)
        {
            // Returns null when decryption fails, otherwise a stream holding the full plaintext
            // positioned at 0.
            MemoryStream ms = null;
            try
            {
                using (RijndaelManaged rmCrypto = new RijndaelManaged())
                {
                    byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes(salt);

                    //generate the key from the shared secret and the salt
                    Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(pass, saltBytes);

                    //Set RijndaelManaged key and IV from the derived bytes
                    rmCrypto.Key = key.GetBytes(rmCrypto.KeySize / 8);
                    rmCrypto.IV = key.GetBytes(rmCrypto.BlockSize / 8);

                    // Key and IV are derived exactly as in EncryptFile, which is required for the
                    // padding check to pass.
                    using (FileStream fsCrypt = new FileStream(inputFile, FileMode.Open))
                    {
                        ms = new MemoryStream();

                        using (ICryptoTransform  decryptor = rmCrypto.CreateDecryptor())
                        {
                            using (CryptoStream csDecrypt = new CryptoStream(fsCrypt, decryptor, CryptoStreamMode.Read))
                            {
                                int data;
                                // Reading to the end validates the padding; a wrong salt or
                                // password normally throws here, and the catch turns that into
                                // null.
                                while ((data = csDecrypt.ReadByte()) != -1)
                                    ms.WriteByte((byte)data);
                            }
                        }
                        // Rewound so callers can read from the start without seeking.
                        ms.Seek(0, SeekOrigin.Begin);
                    }
                }
            }
            catch (Exception)
            {
                // Any partly filled stream is discarded, so callers see only null on failure.
                ms = null;
            }

            return ms;
        }

        /// <summary>
        /// Encrypts a string using pre-defined password
        /// </summary>
        public static string Encrypt(object input)
        {
            // Uses a built-in text salt and password, matched by Decrypt(object).
            return Encrypt(input, "TEXT_SALT_PLACEHOLDER", "TEXT_PASS_PLACEHOLDER");
        }

        /// <summary>
        /// Encrypts a string using custom password
        /// </summary>
        public static string Encrypt(object input, string salt, string pass)
        {
            // Null input is encrypted as an empty string.
            string raw = ValueConverter.Str(input);

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(raw);

            //AES implementation
            RijndaelManaged rmCrypto = new RijndaelManaged();

            // The salt is ASCII-encoded here, unlike the file methods, and must be at least 8
            // bytes for PBKDF2.
            byte[] saltBytes = System.Text.Encoding.ASCII.GetBytes(salt);

            //generate the key from the shared secret and the salt
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(pass, saltBytes);

            //Set RijndaelManaged key and IV from the derived bytes
            rmCrypto.Key = key.GetBytes(rmCrypto.KeySize / 8);
            // Key and IV come from the same derived byte stream, key first, as in Decrypt.
            rmCrypto.IV = key.GetBytes(rmCrypto.BlockSize / 8);

            ICryptoTransform encryptor = rmCrypto.CreateEncryptor();
            // TransformFinalBlock encrypts and pads in a single call: with a 16-byte block, 5
            // bytes of text produce 16 bytes and 16 bytes of text produce 32.
            byte[] crypted = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);

            //store the IV at the beginning of the output
            byte[] saltedBytes = new byte[crypted.Length + rmCrypto.IV.Length];

            // The output is the 16-byte IV followed by the ciphertext, and Decrypt reads it in
            // that layout.
            for (int i = 0; i < rmCrypto.IV.Length; i++)
            {
                saltedBytes[i] = rmCrypto.IV[i];
            }

            // Ciphertext bytes are placed after the IV, at offsets 16 and above.
            for (int i = 0; i < crypted.Length; i++)
            {
                saltedBytes[rmCrypto.IV.Length + i] = crypted[i];

            }

            //Base64 encrypted string return
            return Convert.ToBase64String(saltedBytes);
        }

        /// <summary>
        /// Decrypts a string using pre-defined password
        /// </summary>
        public static string Decrypt(object output)
        {
            // Matching defaults to Encrypt(object), so text encrypted there decrypts here.
            return Decrypt(output, "TEXT_SALT_PLACEHOLDER", "TEXT_PASS_PLACEHOLDER");
        }

        /// <summary>
        /// Decrypts a string using custom password
        /// </summary>
        public static string Decrypt(object output, string salt, string pass)
        {
            // Any failure (bad base64, wrong password, input shorter than the IV) returns an empty
            // string.
            string result = string.Empty;
            try
            {
                string encStr = ValueConverter.Str(output);

                //AES implementation
                RijndaelManaged rmCrypto = new RijndaelManaged();

                // Salt and password must match those used to encrypt, with the same ASCII salt
                // encoding.
                byte[] saltBytes = System.Text.Encoding.ASCII.GetBytes(salt);

                //generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(pass, saltBytes);

                //Set RijndaelManaged key and IV from the derived bytes
                rmCrypto.Key = key.GetBytes(rmCrypto.KeySize / 8);
                // The derived IV is only a placeholder length here; it is overwritten by the IV
                // stored in the input.
                rmCrypto.IV = key.GetBytes(rmCrypto.BlockSize / 8);

                //the IV is stored at the beginning of the input
                byte[] encryptedAndSaletedBytes = Convert.FromBase64String(encStr);

                byte[] ivBytes = new byte[rmCrypto.IV.Length];
                // Input shorter than the 16-byte IV makes this length negative, which throws and
                // ends in the empty-string result.
                byte[] encryptedBytes = new byte[encryptedAndSaletedBytes.Length - rmCrypto.IV.Length];

                for (int i = 0; i < ivBytes.Length; i++)
                {
                    ivBytes[i] = encryptedAndSaletedBytes[i];
                }

                for (int i = 0; i < encryptedBytes.Length; i++)
                {
                    encryptedBytes[i] = encryptedAndSaletedBytes[ivBytes.Length + i];
                }

                // Decrypts with the IV that was stored alongside the ciphertext.
                rmCrypto.IV = ivBytes;


                // The plaintext bytes are decoded as UTF-8, mirroring Encrypt.
                result = System.Text.Encoding.UTF8.GetString(rmCrypto.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length));
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Encrypts a string with Rijndael crypto service provider
        /// </summary>
        public static string Encrypt(object str, string pass)
        {
            // Blank input returns an empty string without encrypting, so Decrypt(object, string)
            // never sees it.
            if (IsBlank(str))
                return string.Empty;

            UTF8Encoding encoding = new UTF8Encoding();
            RijndaelManaged RMCrypto = new RijndaelManaged();

            byte[] Key = new byte[32];
            byte[] IV = { 146, 17, 191, 111, 23, 3, 113, 119, 231, 121, 221, 112, 79, 32, 114, 156 };
            // Only the first 16 ASCII bytes of pass matter: each overwrites the IV byte at the
            // same position, so pass "abc" replaces IV[0..2] and the rest keeps the table's
            // values. A null pass throws.
            byte[] passBytes = Encoding.ASCII.GetBytes(pass);
            for (int i = 0; i < IV.Length; i++)
            {
                if (i < passBytes.Length)
                    IV[i] = passBytes[i];
            }

            // The output carries no IV prefix, so it cannot be read by the three-argument Decrypt,
            // and vice versa.
            ICryptoTransform RMCryptoEncode = RMCrypto.CreateEncryptor(Key, IV);

            byte[] plainText = encoding.GetBytes(Str(str));
            MemoryStream memstream = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block into memstream before
            // ToArray reads it.
            using (CryptoStream encStream = new CryptoStream(memstream, RMCryptoEncode, CryptoStreamMode.Write))
            {
                encStream.Write(plainText, 0, plainText.Length);
            }

            // The result is plain base64 of the ciphertext.
            return Convert.ToBase64String(memstream.ToArray());
        }

        /// <summary>
        /// Decrypts a string with Rijndael crypto service provider
        /// </summary>
        public static string Decrypt(object str, string pass)
        {
            // Must build the IV from pass exactly as Encrypt(object, string) does, or padding
            // validation fails.
            if (IsBlank(str))
                return string.Empty;

            UTF8Encoding encoding = new UTF8Encoding();
            RijndaelManaged RMCrypto = new RijndaelManaged();

            byte[] Key = new byte[32];
            byte[] IV = { 146, 17, 191, 111, 23, 3, 113, 119, 231, 121, 221, 112, 79, 32, 114, 156 };
            byte[] passBytes = Encoding.ASCII.GetBytes(pass);
            for (int i = 0; i < IV.Length; i++)
            {
                if (i < passBytes.Length)
                    IV[i] = passBytes[i];
            }

            // Decryption is done by writing ciphertext through a write-mode CryptoStream into
            // memstream.
            ICryptoTransform RMCryptoDecode = RMCrypto.CreateDecryptor(Key, IV);

            byte[] encryptedText = Convert.FromBase64String(Str(str));
            MemoryStream memstream = new MemoryStream();
            // Errors are not caught here: bad base64 or a wrong pass throws to the caller.
            using (CryptoStream encStream = new CryptoStream(memstream, RMCryptoDecode, CryptoStreamMode.Write))
            {
                encStream.Write(encryptedText, 0, encryptedText.Length);
            }

            // Plaintext is read out after disposal has flushed the final block.
            return encoding.GetString(memstream.ToArray());
        }

        /// <summary>
        /// Encrypts string with bas64 encoding
        /// </summary>
        public static string EncryptB64(object input)
        {
            // Only base64-encodes the UTF-8 bytes; no key is involved, so DecryptB64 or any base64
            // decoder reverses it.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(Str(input));
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Decrypts string with bas64 encoding
        /// </summary>
        public static string DecryptB64(object input)
        {
            // Invalid base64 throws FormatException; nothing here catches it.
            byte[] data = Convert.FromBase64String(Str(input));
            return System.Text.Encoding.UTF8.GetString(data);
        }
        #endregion

        #region Formatters
        /// <summary>
        /// Converts DateTime value from 20090415000000000 format to 15/04/2009
        /// </summary>
        public static string FormatDate(object dmy)
        {
            // formatting date  to dd/MM/yyyy (from 20091907000000000)
            dmy = ValueConverter.Str(dmy).Trim(' ');
            // Input shorter than 10 characters after trimming spaces yields an empty string.
            if (ValueConverter.Str(dmy).Length < 10)
                return string.Empty;
            // Only the first 10 characters are kept, so any time part after them is dropped.
            dmy = ValueConverter.Str(dmy).Substring(0, 10);
            string dt = string.Empty;
            // Splits on slash, hyphen, space or dot; a 17-digit run with no separators yields one
            // part and therefore an empty result.
            string[] dtArr = ValueConverter.Str(dmy).Split(new char[] { '/', '-', ' ', '.' });
            // Parts are reordered as third/second/first: "15/04/2009 10:30" gives "2009/04/15". A
            // third part longer than 4 characters is split, so "1/2/200912" gives "2009/2/1 12".
            // "OI" and apostrophes are stripped from the first part.
            if (dtArr.Length > 2)
                dt = (dtArr[2].Length > 4 ? dtArr[2].Substring(0, 4) : dtArr[2]) + "/" + dtArr[1] + "/" +
                            (dtArr[0].Replace("OI", string.Empty).Replace("'", string.Empty)) + " " +
                            (dtArr[2].Length > 4 ? dtArr[2].Substring(4) : string.Empty);

            // Trim removes the trailing space left when the third part has no extra characters.
            return dt.Trim();
        }

        /// <summary>
        /// Converts DateTime value from 20090415000000000 format to 15/04/2009
        /// returns time part from original string
        /// </summary>
        public static string FormatDateTime(object dmy, DateTime ActivityDate)
        {
            // formatting date  to dd/MM/yyyy (from 20091907000000000)

            string dt = string.Empty;
            // Only spaces are trimmed; other whitespace stays.
            dmy = Str(dmy).Trim(' ');

            // A short value with "@", such as "@9", is treated as a time on ActivityDate: 5 April
            // 2009 gives "2009/04/05 @9".
            if (Str(dmy).Length < 6 && Str(dmy).Contains("@"))
            {
                dt = ActivityDate.Year.ToString() + "/"
                        + (ActivityDate.Month.ToString().Length >= 2 ? ActivityDate.Month.ToString() : "0" + ActivityDate.Month) + "/"
                        + (ActivityDate.Day.ToString().Length >= 2 ? ActivityDate.Day.ToString() : "0" + ActivityDate.Day) + " "
                        + dmy;
                return dt;
            }

            // Unlike FormatDate, there is no 10-character cut and spaces do not split, so the time
            // stays attached to the third part.
            string[] dtArr = ValueConverter.Str(dmy).Split(new char[] { '/', '-' });
            // "15/04/2009 10:30" gives third part "2009 10:30", which becomes "2009/04/15" plus "
            // " plus " 10:30", i.e. two spaces before the time that Trim does not remove.
            if (dtArr.Length > 2)
                dt = (dtArr[2].Length > 4 ? dtArr[2].Substring(0, 4) : dtArr[2]) + "/" + dtArr[1] + "/" +
                            (dtArr[0].Replace("OI", string.Empty).Replace("'", string.Empty)) + " " +
                            (dtArr[2].Length > 4 ? dtArr[2].Substring(4) : string.Empty);

            return dt.Trim();
        }

        /// <summary>
        /// removes formating of from joda date string
        /// </summary>
        public static string PlainDate(object dmy)
        {
            // If the text contains neither "Active:" nor "/", the result is an empty string, not
            // the input.
            string dt = string.Empty;
            string dateCopy = ValueConverter.Str(dmy);
            // "Active:" takes priority; when it is present, slashes are left in place.
            if (dateCopy.Contains("Active:"))
                dt = dateCopy.Replace("Active:", string.Empty);
            else if (dateCopy.Contains("/"))
                dt = dateCopy.Replace("/", string.Empty);

            return dt;
        }

        /// <summary>
        /// Decrypts any string
        /// </summary>
        public static string QSDecrypt(string stringToDecrypt)
        {
            // Only the first 8 characters of this constant become the DES key, UTF-8 encoded; a
            // shorter constant would throw in Substring and fall into the catch.
            string decrKey = "DECRYPT_KEY_PLACEHOLDER";
            byte[] inputByteArray = new byte[stringToDecrypt.Length + 1];
            byte[] rgbKey = new byte[] { };
            byte[] rgbIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

            try
            {
                // DES needs exactly 8 key bytes, which is why only 8 characters are taken.
                rgbKey = System.Text.Encoding.UTF8.GetBytes(decrKey.Substring(0, 8));
                DESCryptoServiceProvider DESCrypto =
                    new DESCryptoServiceProvider();
                // Invalid base64 throws here and returns an empty string via the catch.
                inputByteArray = Convert.FromBase64String(stringToDecrypt);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms,
                    DESCrypto.CreateDecryptor(rgbKey, rgbIV),
                    CryptoStreamMode.Write);
                // Ciphertext is written through a decrypting CryptoStream into ms.
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock processes the last block and checks the padding; a wrong key
                // normally throws here.
                cs.FlushFinalBlock();
                Encoding encoding = System.Text.Encoding.UTF8;
                return encoding.GetString(ms.ToArray());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Encrypts any string
        /// </summary>
        public static string QSEncrypt(string stringToEncrypt)
        {
            // The key is the first 8 characters of this constant, with the same fixed IV as
            // QSDecrypt.
            string protectionPassword = "ENCRYPT_KEY_PLACEHOLDER";

            byte[] rgbKey = new byte[] { };
            byte[] rgbIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

            try
            {
                // UTF-8 bytes of 8 characters give the 8-byte DES key when the characters are
                // ASCII.
                rgbKey = System.Text.Encoding.UTF8.GetBytes(protectionPassword.Substring(0, 8));
                DESCryptoServiceProvider DESCrypto =
                    new DESCryptoServiceProvider();
                byte[] inputByteArray =
                    System.Text.Encoding.UTF8.GetBytes(stringToEncrypt);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, DESCrypto.CreateEncryptor(rgbKey,
                    rgbIV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                // FlushFinalBlock above has already written the padded last block, so ms holds the
                // complete ciphertext.
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception ex)
            {
                // On failure the exception's message text is returned in place of base64
                // ciphertext.
                return ex.Message;
            }
        }

        /// <summary>
        /// Encodes string for javascript
        /// </summary>
        public static string JsStr(string str)
        {
            // Backslashes are doubled first so the escapes added afterwards are not escaped again;
            // a null str throws.
            return str.Replace("\\", "\\\\")
                      .Replace("\n", "\\n")
                      .Replace("\r", "\\r")
                      .Replace("'", "\\'")
                      .Replace("\"", "\\\"");
        }

        // <summary>
        // Extracts value from json data
        // </summary>
        public static string JSValue(object jsonData, string property)
        {
            // Extracts a value by text search, not by parsing: the first occurrence of "property":
            // at any nesting depth wins.
            string json = Str(jsonData);

            // Missing braces are added so a bare fragment such as "a":1 is handled too.
            json = json.StartsWith("{") ? json : "{" + json;
            json = json.EndsWith("}") ? json : json + "}";
            // The key is matched with its quotes and colon, so there must be no space before the
            // colon.
            property = "\"" + property + "\":";

            if (json.Contains(property))
            {
                // Takes the text after the key and drops leading quotes: for "a":"x","b":2 with
                // property a this leaves x","b":2}.
                json = json.Substring(json.IndexOf(property) + property.Length).Trim().TrimStart('"');
            }
            else
                return string.Empty;

            // The value ends at the first comma, so a comma inside a string value or a nested
            // object cuts it short.
            if (json.Contains(","))
                json = json.Substring(0, json.IndexOf(","));

            // Trimming quotes, spaces and braces turns x" into x, and 2} into 2.
            json = json.Trim(new char[] { '"', ' ', '}' });
            return json;
        }

        /// <summary>
        /// String to encode into javascript string format that is surrounded with double quotes 
        /// </summary>
        public static string JSEncode(object str)
        {
            // Dates are emitted in the /Date(ms)/ form by default.
            return JSEncode(str, false);
        }

        /// <summary>
        /// String to encode into javascript string format that is surrounded with double quotes 
        /// <param name="str">String to encode as js string</param>
        /// <param name="newDateTime">If true returns code for new DateTime</param>
        /// </summary>
        public static string JSEncode(object str, bool newDateTime)
        {
            // Null and the NullDBNull marker both become the bare JavaScript literal null.
            if (str == null || "NullDBNull".Equals(str))
                return "null";

            if (str is DateTime)
            {
                // With newDateTime, emits a JavaScript Date constructor with a zero-based month:
                // 15 April 2009 10:05:00 becomes new Date(2009, 3, 15, 10, 5, 0, 0).
                if (newDateTime)
                    return "new Date(" + Date(str).ToString("yyyy, ", CultureInfo.InvariantCulture) + (Date(str).Month - 1) +
                        Date(str).ToString(", d, H, m, s, 0", CultureInfo.InvariantCulture) + ")";
                else
                    return "/Date(" + (new TimeSpan(((DateTime)str).Ticks - new DateTime(1970, 1, 1).Ticks)).TotalMilliseconds +
                        ")/";
            }

            // Numbers and bools are written bare and lower-cased, e.g. true rather than True;
            // their ToString follows the current culture. The text undefined or null passes
            // through unquoted.
            if (str is bool || str is int || str is decimal || str is double
                || str is float || str is short || str.ToString() == "undefined" ||
                str.ToString() == "null")
                return str.ToString().ToLower();

            string s = Str(str);

            // An empty string is encoded as null, not as "".
            if (s.Length == 0)
            {
                return "null";
            }

            char c;
            int i;
            int len = s.Length;
            StringBuilder sb = new StringBuilder(len + 4);
            string t;

            sb.Append('"');
            // Wraps the text in double quotes and escapes it character by character.
            for (i = 0; i < len; i += 1)
            {
                c = s[i];
                // Backslash, double quote and '>' get a backslash prefix, so '>' is written as \>.
                if ((c == '\\') || (c == '"') || (c == '>'))
                {
                    sb.Append('\\');
                    sb.Append(c);
                }
                else if (c == '\b')
                    sb.Append("\\b");
                else if (c == '\t')
                    sb.Append("\\t");
                else if (c == '\n')
                    sb.Append("\\n");
                else if (c == '\f')
                    sb.Append("\\f");
                else if (c == '\r')
                    sb.Append("\\r");
                else if (c < ' ')
                {
                    t = "000" + ((int)c).ToString("X");
                    sb.Append("\\u" + t.Substring(t.Length - 4));
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append('"');

            return sb.ToString();
        }

        /// <summary>
        /// Encodes a string for json queries
        /// </summary>
        public static string JsonDataEncode(object str)
        {
            // Unlike JSEncode, the NullDBNull marker is not special here and an empty string is
            // encoded as "".
            if (str == null)
                return "null";

            // Numbers, bools and the literals undefined and null are written bare and lower-cased.
            if (str is bool || str is int || str is decimal || str is double
                || str is float || str is short || str.ToString() == "undefined" ||
                str.ToString() == "null")
                return str.ToString().ToLower();

            return "\"" + Str(str)
                        .Replace("\\", "\\\\")
                        .Replace("\"", "\\\"")
                        .Replace("'", "\\u0027")
                        .Replace("<", "\\u0026lt;")
                        .Replace(">", "\\u0026gt;")
                        .Replace("\n", "\\n")
                        .Replace("\r", "\\r")
                        .Replace("\t", "\\t")
                        .Replace("\b", "\\b")
                        .Replace("\f", "\\f") + "\"";
        }

        /// <summary>
        /// Encodes a string for Xml
        /// </summary>
        public static string XmlEncode(object str, bool isAttr)
        {
            // Null becomes an empty string through Str.
            string xmlString = Str(str);
            if (isAttr)
            {
                // '&' is replaced first so the entities added afterwards are not encoded twice.
                // Tab, newline and carriage return are written as character references because a
                // parser would otherwise turn them into spaces inside attribute values.
                return xmlString
                                .Replace("&", "&amp;")
                                .Replace("\"", "&quot;")
                                .Replace("'", "&apos;")
                                .Replace("<", "&lt;")
                                .Replace(">", "&gt;")
                                .Replace("\t", "&#x9;")
                                .Replace("\n", "&#xA;")
                                .Replace("\r", "&#xD;");
            }
            else
                return xmlString
                                .Replace("&", "&amp;")
                                .Replace("<", "&lt;")
                                .Replace(">", "&gt;");
        }
        #endregion

        #region Data Type Name
        /// <summary>
        /// Gets the actual c# type name from a given type
        /// </summary>
        public static string GetTypeName(Type typeRef)
        {
            // Generic types are named from their open definition, whose name carries the `n arity
            // suffix removed below.
            Type genericType = typeRef.IsGenericType ?
                                typeRef.GetGenericTypeDefinition() : typeRef;

            // Primitives use their short name (Int32) and other types their full name
            // (System.String), so the styles are mixed in the result.
            string name = genericType.IsPrimitive ?
                          genericType.Name : genericType.ToString();
            if (!typeRef.IsGenericType)
                return name;

            // Cuts the text at the last backtick: "System.Collections.Generic.List`1[T]" becomes
            // System.Collections.Generic.List.
            string typeName = name.Substring(0, name.LastIndexOf('`'));
            Type[] typeArguments = typeRef.GetGenericArguments();

            // Type arguments are named recursively and joined with ", " inside angle brackets, so
            // List<Dictionary<string,int>> gives
            // System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String,
            // Int32>>.
            return (typeName +
                   typeArguments.Aggregate("<",
                      (combined, next) => combined +
                          (combined != "<" ? ", " : null) +
                          GetTypeName(next)) + ">");
        }
        #endregion
    }
}
