/*
 * Holds four fixed string keys for database-view collections: description, record, primary key and
 * primary-key value. They are static readonly fields, not compile-time constants.
 */
namespace Agilent.RapidControl.DatabaseViewRequest
{
    public static class DatabaseViewCollectionIdentifiers
    {
        public static readonly string Description = "DatabaseViewDescription";
        public static readonly string Record = "DatabaseViewRecord";
        public static readonly string PrimaryKey = "DatabaseViewPrimaryKey";
        public static readonly string PrimaryKeyValue = "DatabaseViewPrimaryKeyValue";
    }
}
