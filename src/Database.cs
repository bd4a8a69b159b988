/*
 * Keeps a local SQLite record of play sessions, touches, shown offers and purchases, and evaluates
 * offer conditions as SQL queries against that record. The constructor creates the tables if
 * needed. RecordStartSession then inserts a Sessions row and keeps its id in CurrentSessionId,
 * which later touch, offer and purchase rows carry. RecordEndSession fills in that row's end time
 * and duration, and RecordPurchase links to the offer last recorded by RecordOfferShow. Each
 * public operation opens the file and closes it afterwards, except GetOffersHistory, which leaves
 * the connection open for the query it returns. A failure while starting a session or reading an
 * inserted id sets INIT_SESSION_ERROR, after which touches, offers and purchases are no longer
 * written.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Database
{
    /// <summary>
    /// Joined to Application.persistentDataPath in Open; changing it points every operation at a
    /// different database file.
    /// </summary>
    private const string FILE_NAME = "data6.db";

    /// <summary>
    /// Id of the Sessions row inserted by PushStartSessionRecord, -1 until then; touch, offer and
    /// purchase rows copy it into session_id, and RecordEndSession updates the row with this id.
    /// </summary>
    private int CurrentSessionId;
    /// <summary>
    /// Unix seconds at which RecordStartSession ran, -1 before that; GetAbsenceInterval and
    /// RecordEndSession subtract from it.
    /// </summary>
    private int CurrentSessionStartedAt;
    /// <summary>
    /// Set when the query in IsFirstSessionLaunch, GetLastSessionEnd, GetLastInsertedId or
    /// PushStartSessionRecord throws. Nothing in this class clears it, so once it is true the
    /// touch, offer and purchase writers return at once for the life of this instance.
    /// </summary>
    private bool INIT_SESSION_ERROR;
    /// <summary>
    /// Row id of the offer most recently inserted by either RecordOfferShow overload, -1 until one
    /// succeeds; RecordPurchase skips while it is -1.
    /// </summary>
    private int LastShowedOfferId;
    /// <summary>
    /// One connection object, opened and closed around each operation rather than held open between
    /// them.
    /// </summary>
    private SQLiteDB sqLiteDb;

    /// <summary>
    /// Schema statements that CreateTablesQuery runs in order. Each uses IF NOT EXISTS, so an
    /// existing file keeps its tables as they are, and a column added here does not reach a table
    /// already on disk. Timestamp defaults are Unix seconds from strftime('%s','now').
    /// </summary>
    private string[] QUERY_INIT_DB_ARR = new string[]
    {
        "PRAGMA foreign_keys = off;",
        "CREATE TABLE IF NOT EXISTS Purchases (id INTEGER PRIMARY KEY AUTOINCREMENT, session_id INTEGER REFERENCES Sessions (id), offer_id INTEGER REFERENCES Offers (id), product_id TEXT, status INTEGER DEFAULT (-1), inserted_at INTEGER DEFAULT (strftime('%s', 'now')));",
        "CREATE TABLE IF NOT EXISTS Touches (id INTEGER PRIMARY KEY AUTOINCREMENT, session_id INTEGER REFERENCES Sessions (id), type_id INTEGER, extra_data_1 TEXT, extra_data_2 TEXT, extra_data_3 TEXT, inserted_at INTEGER DEFAULT (strftime('%s', 'now')));",
        "CREATE TABLE IF NOT EXISTS Sessions (id INTEGER PRIMARY KEY AUTOINCREMENT, started_at INTEGER, ended_at INTEGER DEFAULT (0), duration INTEGER DEFAULT (0), passed_since_previous INTEGER, launch_day INTEGER, launch_num INTEGER);",
        "CREATE TABLE IF NOT EXISTS Offers (id INTEGER PRIMARY KEY AUTOINCREMENT, session_id INTEGER REFERENCES Sessions (id), config_id TEXT, sequence_id TEXT, category_id TEXT, location_id INTEGER, type INTEGER, price_tier INTEGER, game_balance INTEGER, user_action INTEGER DEFAULT (0), converted INTEGER DEFAULT (0), appeared_at INTEGER DEFAULT (strftime('%s', 'now')));",
        "CREATE INDEX IF NOT EXISTS type_id_idex ON Touches (type_id);",
        "PRAGMA foreign_keys = on;"
    };

    public Database()
    {
        sqLiteDb = new SQLiteDB();

        // The -1 sentinels are set before Initialize, so no session or offer is current when the
        // first call arrives.
        CurrentSessionId = -1;
        CurrentSessionStartedAt = -1;
        LastShowedOfferId = -1;
        Initialize();
    }

    /// <summary>
    /// Runs condition.query through GetDB_Value and passes condition.op, the database value and
    /// condition.value, in that order, to OffersUtils.Compare. A failed or empty query gives false
    /// without calling Compare.
    /// </summary>
    public bool CheckOfferCondition(ConditionItem condition)
    {
        bool result = false;

        Dictionary<string, int> valuesFromDb = GetDB_Value(condition);
        if (valuesFromDb ["success"] == 0)
        {
            return result;
        }

        result = OffersUtils.Compare(condition.op, valuesFromDb ["value"], condition.value);

        return result;
    }

    /// <summary>
    /// Answers whether the given SELECT returns any row by wrapping it in EXISTS. Every ';' becomes
    /// a space so a trailing terminator cannot end the statement inside the parentheses; for
    /// example, SELECT id FROM Touches WHERE type_id = 3; becomes EXISTS (SELECT id FROM Touches
    /// WHERE type_id = 3 ). Empty input or any exception yields false.
    /// </summary>
    public bool CheckOfferCondition(string select)
    {
        bool result = false;

        if (string.IsNullOrEmpty(select))
        {
            RaldanoBridge.SendEvent(string.Format("ERROR: CheckOfferCondition - empty query _{0}", select), 0);
            return result;
        }

        try
        {
            Open();

            string checkQuery = string.Format("SELECT CASE WHEN EXISTS ({0}) THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END AS 'allowed';", select.Replace(';', ' '));
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, checkQuery);
            query.Step();

            result = (1 == query.GetInteger("allowed"));

            Logger.LogFormat("CheckOfferCondition - result {0}", "DATABASE", result);

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: CheckOfferCondition_at {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("CheckOfferCondition _{0}", exc.Message), 0);
        }
        finally
        {
            Close();
        }

        return result;
    }

    /// <summary>
    /// Returns an unstepped query over the newest numRows Offers rows of one type; for numRows 5
    /// and type 1 the SQL is SELECT * FROM Offers WHERE type = 1 ORDER BY id DESC LIMIT 5. On
    /// success the connection stays open for stepping, so the caller must Release the query and
    /// call Close. Zero returns null; a negative count passes, and SQLite reads a negative LIMIT as
    /// no limit.
    /// </summary>
    public SQLiteQuery GetOffersHistory(int numRows, int type)
    {
        SQLiteQuery result = null;

        if (numRows == 0)
        {
            RaldanoBridge.SendEvent(string.Format("ERROR: GetOffersHistory - empty numRows _{0}", numRows), 0);
            return result;
        }

        try
        {
            Open();

            // The placeholders appear out of order in the text: {1} takes type and {0} takes
            // numRows.
            string offersHistoryQuery = string.Format("SELECT * FROM Offers WHERE type = {1} ORDER BY id DESC LIMIT {0} ;", numRows, type);

            result = new SQLiteQuery(sqLiteDb, offersHistoryQuery);
        }
        catch (System.Exception exc)
        {
            // Only the failure path closes here; on success the open connection serves the
            // returned query.
            Close();
            result = null;

            Logger.LogErrorFormat("FAILURE: GetOffersHistory {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("GetOffersHistory _{0}", exc.Message), 0);
        }

        return result;
    }

    /// <summary>
    /// True only when the list is non-empty and every condition passes CheckOfferCondition. The
    /// loop stops at the first failure, so later queries are not run. A null list throws on Count
    /// inside the try and also yields false.
    /// </summary>
    public bool IsQueriesListAllowed(List<ConditionItem> conditionItems)
    {
        bool result = false;
        try
        {
            if (conditionItems.Count == 0)
            {
                RaldanoBridge.SendEvent(string.Format("ERROR: IsQueriesListAllowed - empty query _{0}", conditionItems.Count), 0);
                return result;
            }

            foreach (ConditionItem condition in conditionItems)
            {
                bool resultIteration = CheckOfferCondition(condition);
                if (!resultIteration)
                {
                    return result;
                }
            }

            result = true;
        }
        catch (System.Exception exc)
        {
            result = false;

            Logger.LogErrorFormat("FAILURE: IsQueriesListAllowed {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("IsQueriesListAllowed _{0}", exc.Message), 0);
        }

        return result;
    }

    public void RecordEndSession()
    {
        // Unix seconds in UTC, the same scale as CurrentSessionStartedAt; a session started at
        // 1000 and ended at 1600 records duration 600. If no session was started, CurrentSessionId
        // is -1 and the UPDATE matches no row, because AUTOINCREMENT ids start at 1.
        int end_at = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        int duratuion = end_at - CurrentSessionStartedAt;

        try
        {
            Open();

            string start_session_query = string.Format("UPDATE Sessions SET ended_at = {0}, duration = {1} WHERE id = {2};", end_at, duratuion, CurrentSessionId);

            SQLiteQuery query = new SQLiteQuery(sqLiteDb, start_session_query);
            query.Step();

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: RecordEndSession {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("RecordEndSession _{0}", exc.Message), 0);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Inserts an Offers row for the current session from the offer's Id, Sequence, Category and
    /// CategoryType, with the tier from OffersUtils.GetTierNum, or -1 when product is null. A null
    /// offer throws inside the try and is reported, leaving LastShowedOfferId unchanged.
    /// </summary>
    public void RecordOfferShow(OfferItem offer, ScenarioLocation location_id, ProductInfo product, long game_balance, int user_action, int converted)
    {
        if (INIT_SESSION_ERROR)
        {
            return;
        }

        try
        {
            Open();

            LogObject("RecordOfferShow OfferItem ", offer);
            LogObject("RecordOfferShow product ", product);
            LogObject("RecordOfferShow game_balance ", game_balance);
            LogObject("RecordOfferShow user_action ", user_action);
            LogObject("RecordOfferShow CurrentSessionId ", CurrentSessionId);

            int tierNum = -1;
            if (product != null)
            {
                tierNum = OffersUtils.GetTierNum(product.real_product_is);
            
                LogObject("RecordOfferShow product.real_product_is ", product.real_product_is);
            }

            LogObject("RecordOfferShow tierNum ", tierNum);

            // Nothing here binds the ? in the id slot; SQLite reads an unbound parameter as NULL,
            // and a NULL id lets the autoincrement key assign the next id. Text values go through
            // EscapeSqlText because they sit inside double quotes.
            string offer_show_query = string.Format("INSERT INTO Offers (id, session_id , config_id, sequence_id, category_id, location_id, type,  price_tier, game_balance, user_action, converted) VALUES (? , {0} , \"{1}\" , \"{2}\" , \"{3}\", {4}, {5}, {6}, {7}, {8} , {9});", 
                                      CurrentSessionId,
                                      EscapeSqlText(offer.Id),
                                      EscapeSqlText(offer.Sequence),
                                      EscapeSqlText(offer.Category),
                                      (int)location_id,
                                      offer.CategoryType,
                                      tierNum,
                                      game_balance,
                                      user_action,
                                      converted);

            SQLiteQuery query = new SQLiteQuery(sqLiteDb, offer_show_query);
            query.Step();

            // Must run before Close, because last_insert_rowid belongs to the open connection and
            // GetLastInsertedId does not open one itself. If it fails, this becomes -1 and
            // INIT_SESSION_ERROR is set.
            LastShowedOfferId = GetLastInsertedId();

            Logger.LogFormat("NOTICE: RecordOfferShow LastOfferShowed {0}", "DATABASE", LastShowedOfferId);

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: RecordOfferShow {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("RecordOfferShow _{0}", exc.Message), 0);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Same insert as the OfferItem overload, but from separate values and without the type column.
    /// That column has no default, so these rows hold NULL type and never match the type filter in
    /// GetOffersHistory.
    /// </summary>
    public void RecordOfferShow(string config_id, string secuence_id, string category_id, ScenarioLocation location_id, int price_tier, long game_balance, int user_action, int converted)
    {
        if (INIT_SESSION_ERROR)
        {
            return;
        }
        
        try
        {
            Open();
            
            string offer_show_query = string.Format("INSERT INTO Offers (id, session_id , config_id, sequence_id, category_id, location_id, price_tier, game_balance, user_action, converted) VALUES (? , {0} , \"{1}\" , \"{2}\" , \"{3}\", {4}, {5}, {6}, {7}, {8});", 
                                                    CurrentSessionId,
                                                    EscapeSqlText(config_id),
                                                    EscapeSqlText(secuence_id),
                                                    EscapeSqlText(category_id),
                                                    (int)location_id,
                                                    price_tier,
                                                    game_balance,
                                                    user_action,
                                                    converted);
            
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, offer_show_query);
            query.Step();
            
            LastShowedOfferId = GetLastInsertedId();
            
            Logger.LogFormat("NOTICE: RecordOfferShow LastOfferShowed {0}", "DATABASE", LastShowedOfferId);
            
            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: RecordOfferShow {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("RecordOfferShow _{0}", exc.Message), 0);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Links the purchase to the offer last recorded by this instance, so it is written only after
    /// a RecordOfferShow has set LastShowedOfferId; productId is escaped for its double-quoted
    /// literal.
    /// </summary>
    public void RecordPurchase(string productId, int status)
    {
        if (INIT_SESSION_ERROR || LastShowedOfferId == -1)
        {
            return;
        }

        try
        {
            Open();

            string purchase_query = string.Format("INSERT INTO Purchases (id, session_id , offer_id, product_id, status) VALUES (? , {0} , {1} , \"{2}\" , {3});", CurrentSessionId, this.LastShowedOfferId, EscapeSqlText(productId), status);
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, purchase_query);
            query.Step();

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: RecordPurchase {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("RecordPurchase _{0}", exc.Message), 0);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// The start time is taken first because GetAbsenceInterval reads it. INIT_SESSION_ERROR is
    /// checked after that call because its helpers set the flag on failure; in that case no new
    /// Sessions row is inserted.
    /// </summary>
    public void RecordStartSession(int launch_day, int launch_num)
    {
        CurrentSessionStartedAt = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

        int lastInsertedIntervalStart = GetAbsenceInterval();
        if (INIT_SESSION_ERROR)
        {
            Logger.LogError("FAILURE: RecordStarSession:GetAbsenceInterval - no session will be recorded", "DATABASE");

            RaldanoBridge.SendEvent("RecordStarSession:GetAbsenceInterval- no session will be recorded", 0);
            return;
        }

        PushStartSessionRecord(CurrentSessionStartedAt, lastInsertedIntervalStart, launch_day, launch_num);
    }

    /// <summary>
    /// Adds a Touches row with the current session and the given type; the extra_data columns stay
    /// NULL. The schema's type_id index covers lookups by type.
    /// </summary>
    public void RecordTouch(int type)
    {
        if (INIT_SESSION_ERROR)
        {
            return;
        }

        try
        {
            Open();

            string touch_query = string.Format("INSERT INTO Touches (id, session_id , type_id) VALUES (? , {0} , {1} );", CurrentSessionId, type);
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, touch_query);
            query.Step();

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: RecordTouch {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("RecordTouch _{0}", exc.Message), 0);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Runs each schema statement to completion by stepping until Step returns false, and releases
    /// it before the next one. Open and Close are not in a finally here, so Initialize closes the
    /// connection if a statement throws.
    /// </summary>
    private void CreateTablesQuery()
    {
        Open();
        foreach (string query in QUERY_INIT_DB_ARR)
        {
            SQLiteQuery effectiveQuery = new SQLiteQuery(sqLiteDb, query);
            while (effectiveQuery.Step())
            {
            }
            effectiveQuery.Release();
        }

        Close();
    }

    /// <summary>
    /// Doubles each double quote so the value fits the double-quoted literals the INSERT statements
    /// build; for example, a"b becomes a""b. Null returns null, which string.Format writes as an
    /// empty string.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        if (value == null)
        {
            return null;
        }
        return value.Replace("\"", "\"\"");
    }

    /// <summary>
    /// Returns 0 when Sessions is empty and -1 when the last end time cannot be read. Otherwise it
    /// returns the seconds between CurrentSessionStartedAt and the newest session's end; an end at
    /// 5000 and a start at 5300 gives 300.
    /// </summary>
    private int GetAbsenceInterval()
    {
        int interval = -1;

        if (IsFirstSessionLaunch())
        {
            interval = 0;
            return interval;
        }

        int lastSessionEndAt = GetLastSessionEnd();

        if (lastSessionEndAt == -1)
        {
            return interval;
        }

        interval = CurrentSessionStartedAt - lastSessionEndAt;

        return interval;
    }

    /// <summary>
    /// Runs condition.query and reads the integer column named result from its first row, so a
    /// condition query must alias its value AS result. The success entry becomes 1 only when that
    /// read completes; otherwise both entries stay 0. The finally releases the query and closes the
    /// connection, and it also runs on the empty-query return.
    /// </summary>
    private Dictionary<string, int> GetDB_Value(ConditionItem condition)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        result.Add("success", 0);
        result.Add("value", 0);
        SQLiteQuery query = null;

        try
        {
            if (string.IsNullOrEmpty(condition.query))
            {
                RaldanoBridge.SendEvent(string.Format("ERROR: CheckOfferCondition - empty query _{0}", condition.query), 0);
                return result;
            }

            Open();

            query = new SQLiteQuery(sqLiteDb, condition.query);
            query.Step();

            result ["value"] = (int)query.GetInteger("result");
            result ["success"] = 1;

            Logger.LogFormat("CheckOfferCondition - result {0}", "DATABASE", result);
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: GetDB_Value {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("GetDB_Value _{0}", exc.Message), 0);
        }
        finally
        {
            if (query != null)
            {
                query.Release();
            }
            Close();
        }

        return result;
    }

    /// <summary>
    /// Reads last_insert_rowid on the connection the caller already opened, so it must follow the
    /// INSERT and come before Close. On failure it returns -1 and sets INIT_SESSION_ERROR.
    /// </summary>
    private int GetLastInsertedId()
    {
        int result = -1;

        try
        {
            string getLastSessionEnd = "SELECT last_insert_rowid() AS id;";
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, getLastSessionEnd);
            query.Step();

            result = query.GetInteger("id");

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: GetLastSessionEnd {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("GetLastSessionEnd_{0}", exc.Message), 0);

            INIT_SESSION_ERROR = true;
        }

        return result;
    }

    /// <summary>
    /// Returns the chosen time from the newest session by id; on failure it returns -1 and sets
    /// INIT_SESSION_ERROR.
    /// </summary>
    private int GetLastSessionEnd()
    {
        int result = -1;

        try
        {
            Open();

            // A session that never recorded its end (ended_at 0) counts from its start.
            string getLastSessionEnd = "SELECT max(started_at, ended_at) AS ended_at FROM Sessions ORDER BY id DESC LIMIT 1;";
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, getLastSessionEnd);
            query.Step();

            result = query.GetInteger("ended_at");

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: GetLastSessionEnd {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("GetLastSessionEnd_{0}", exc.Message), 0);

            INIT_SESSION_ERROR = true;
        }
        finally
        {
            Close();
        }

        return result;
    }

    /// <summary>
    /// Wraps each query as SELECT CASE WHEN EXISTS ( q ) ... AS 'met' and joins the pieces with
    /// INTERSECT, then turns every ';' into a space. Each piece yields one row of 1 or 0, so the
    /// result is a single 1 when every query has rows, a single 0 when none does, and no row when
    /// they differ. An empty list returns null.
    /// </summary>
    private string GetQueriesIntersection(List<string> queriesList)
    {
        string result = null;
        bool addUnionString = true;

        string valuesSelect = "SELECT CASE WHEN EXISTS ( {0} ) THEN CAST(1 AS BIT) ELSE CAST(0 AS BIT) END AS 'met'";

        try
        {
            foreach (string query in queriesList)
            {
                string sqlStmt = string.Format(valuesSelect, query);
                if (addUnionString == true)
                {
                    addUnionString = false;
                    // result starts null, and adding a string to null gives the string alone, so
                    // the first piece has no leading INTERSECT.
                    result += sqlStmt;
                }
                else
                {
                    result = result + " INTERSECT " + sqlStmt;
                }
                result = result.Replace(';', ' ');
            }
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: GetQueriesIntersection {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("GetQueriesIntersection _{0}", exc.Message), 0);
        }

        return result;
    }

    /// <summary>
    /// Exceptions from table creation are logged but not rethrown, so construction still succeeds;
    /// the finally closes any connection CreateTablesQuery left open.
    /// </summary>
    private void Initialize()
    {
        try
        {
            CreateTablesQuery();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("Failed to create tables with error {0}", "DATABASE", exc.Message);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// True when Sessions has no rows. On failure it returns false and sets INIT_SESSION_ERROR,
    /// which RecordStartSession checks after GetAbsenceInterval.
    /// </summary>
    private bool IsFirstSessionLaunch()
    {
        bool result = false;

        try
        {
            Open();

            string checkIfFirst = "SELECT Count(*) as num_rows FROM Sessions;";
            SQLiteQuery query = new SQLiteQuery(sqLiteDb, checkIfFirst);

            query.Step();
            int num_rows = (int)query.GetInteger("num_rows");

            Logger.LogFormat("NOTICE: IsFirstSessionLaunch num_rows {0}", "DATABASE", num_rows);
            result = (0 == num_rows);

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: PushStartSessionRecordstarted_at {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("PushStartSessionRecordstarted_at _{0}", exc.Message), 0);

            INIT_SESSION_ERROR = true;
        }
        finally
        {
            Close();
        }

        return result;
    }

    /// <summary>
    /// Serializes the value to JSON and logs it between BEGIN and END marker lines under the
    /// DATABASE tag.
    /// </summary>
    private void LogObject(string objName, object Obj)
    {
        JSONSerializer configSerializer = new JSONSerializer();
        
        Logger.LogFormat("================ {0} BEGIN ===>>>>>>>>>", "DATABASE", objName);
        Logger.LogFormat("{0}", "DATABASE", configSerializer.Serialize(Obj));
        Logger.LogFormat("<<<<<<<<<<<<==== {0} END ===========", "DATABASE", objName);
    }

    /// <summary>
    /// Opens the file under Unity's Application.persistentDataPath, the per-application writable
    /// directory, on every call, because operations do not keep the connection between them.
    /// </summary>
    private void Open()
    {

        string filePath = string.Format("{0}/{1}", Application.persistentDataPath, FILE_NAME); 

		Logger.LogFormat ("DB File Path {0}", "DATABASE", filePath);
        sqLiteDb.Open(filePath);
    }

    /// <summary>
    /// Public so that a caller holding the query from GetOffersHistory can close the connection
    /// after releasing that query.
    /// </summary>
    public void Close()
    {
        sqLiteDb.Close();
    }

    /// <summary>
    /// Inserts the Sessions row; ended_at and duration keep their schema default of 0 until
    /// RecordEndSession updates them. The new id is read into CurrentSessionId before Close. Any
    /// failure sets INIT_SESSION_ERROR, so later touches, offers and purchases are not written.
    /// </summary>
    private void PushStartSessionRecord(int started_at, int since_last_interval, int launch_day, int launch_num)
    {
        try
        {
            Open();

            string start_session_query = string.Format("INSERT INTO Sessions (id, started_at , passed_since_previous, launch_day, launch_num) VALUES (? , {0} , {1} , {2} , {3});", started_at, since_last_interval, launch_day, launch_num);

            SQLiteQuery query = new SQLiteQuery(sqLiteDb, start_session_query);
            query.Step();

            CurrentSessionId = GetLastInsertedId();

            Logger.LogFormat("NOTICE: PushStartSessionRecord CurrentSessionId {0}", "DATABASE", CurrentSessionId);

            query.Release();
        }
        catch (System.Exception exc)
        {
            Logger.LogErrorFormat("FAILURE: PushStartSessionRecordstarted_at {0}", "DATABASE", exc.Message);
            RaldanoBridge.SendEvent(string.Format("PushStartSessionRecordstarted_at _{0}", exc.Message), 0);

            INIT_SESSION_ERROR = true;
        }
        finally
        {
            Close();
        }
    }
}
