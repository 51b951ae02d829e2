/*
 * An enumeration of database engines whose only member is SqlServer.
 */
namespace HelperLib.Data
{
    public enum DatabaseEngine
    {
        SqlServer
    }
}
