using System.Collections.Generic;

namespace HelperLib.Store
{
    /// <summary>
    /// Values that queries read as @__Name__ parameters.
    /// </summary>
    public static class DataStore
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static List<string> UserCols { get; } = new List<string>();

        public static void Set(string key, object value)
        {
            if (!values.ContainsKey(key)) UserCols.Add(key);
            values[key] = value;
        }

        /// <summary>
        /// The value stored under the name; the underscores of a @__Name__ reference are ignored.
        /// </summary>
        public static object Get(string key)
        {
            object value;
            return values.TryGetValue(key.Trim('_'), out value) ? value : null;
        }
    }
}
