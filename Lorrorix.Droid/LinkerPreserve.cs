/*
 * A static constructor references two Akavache SQLite blob cache types, discarding their full
 * names.
 */
namespace Lorrorix.Droid
{
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            _ = typeof(Akavache.Sqlite3.SQLitePersistentBlobCache).FullName;
            _ = typeof(Akavache.Sqlite3.SQLiteEncryptedBlobCache).FullName;
        }
    }
}
