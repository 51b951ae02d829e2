/*
 * Declares an empty class whose only member is a default constructor.
 */
using System.Data.SqlClient;
using HelperLib.Conversion;
using HelperLib.DAL;
using System.Web.Script.Serialization;
using System.Web.Script.Services;

namespace HelperLib.Data
{
    public class Data
    {
        public Data() { }
    }
}
