// Stands in for the SQLite plug-in's SQLiteQuery (one prepared statement on a SQLiteDB).
// A plain stand-in over the SQLitePCLRaw package; unbound ? parameters are NULL, as in SQLite.
using System;
using SQLitePCL;

public class SQLiteQuery
{
    private readonly SQLiteDB db;
    private sqlite3_stmt statement;

    public SQLiteQuery(SQLiteDB db, string sql)
    {
        if (db.Handle == null)
        {
            throw new Exception("Database is not open");
        }
        this.db = db;
        if (raw.sqlite3_prepare_v2(db.Handle, sql, out statement) != raw.SQLITE_OK)
        {
            string message = raw.sqlite3_errmsg(db.Handle).utf8_to_string();
            statement.Dispose();
            throw new Exception(message);
        }
    }

    /// <summary>
    /// Runs the statement to its next row: true while a row is available, false when done.
    /// </summary>
    public bool Step()
    {
        int rc = raw.sqlite3_step(statement);
        if (rc == raw.SQLITE_ROW)
        {
            return true;
        }
        if (rc == raw.SQLITE_DONE)
        {
            return false;
        }
        throw new Exception(raw.sqlite3_errmsg(db.Handle).utf8_to_string());
    }

    public int GetInteger(string column)
    {
        return raw.sqlite3_column_int(statement, GetColumnIndex(column));
    }

    public void Release()
    {
        if (statement != null)
        {
            raw.sqlite3_finalize(statement);
            statement.Dispose();
            statement = null;
        }
    }

    private int GetColumnIndex(string column)
    {
        int count = raw.sqlite3_column_count(statement);
        for (int i = 0; i < count; i++)
        {
            if (string.Equals(raw.sqlite3_column_name(statement, i).utf8_to_string(), column, StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }
        throw new Exception("No such column: " + column);
    }
}
