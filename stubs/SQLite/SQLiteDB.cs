// Stands in for the SQLite plug-in's SQLiteDB (the connection Database.cs opens and closes).
// A plain stand-in over the SQLitePCLRaw package (bundle_e_sqlite3).
using System;
using SQLitePCL;

public class SQLiteDB
{
    private static bool initialized;

    internal sqlite3 Handle { get; private set; }

    public void Open(string path)
    {
        if (!initialized)
        {
            Batteries_V2.Init();
            initialized = true;
        }
        if (Handle != null)
        {
            return;
        }
        sqlite3 db;
        int rc = raw.sqlite3_open(path, out db);
        if (rc != raw.SQLITE_OK)
        {
            string message = raw.sqlite3_errmsg(db).utf8_to_string();
            db.Dispose();
            throw new Exception(string.Format("Could not open database {0}: {1}", path, message));
        }
        // The bundled build enforces foreign keys; plain SQLite, which the plug-in wraps, does not.
        raw.sqlite3_exec(db, "PRAGMA foreign_keys = OFF");
        Handle = db;
    }

    public void Close()
    {
        if (Handle != null)
        {
            raw.sqlite3_close_v2(Handle);
            Handle.Dispose();
            Handle = null;
        }
    }
}
