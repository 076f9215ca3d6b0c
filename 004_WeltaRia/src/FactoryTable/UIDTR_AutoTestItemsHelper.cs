/*
 * Turns filter objects into SQL text for the UIDTR and UIDTS tables, runs that text through
 * DataSwitcherHelper, and turns generic row dictionaries back into typed value objects. A query
 * starts in QueryAllTableInfos: GenerateExcuteSqlEx renders a match object and a deny object as
 * conditions, QueryAllTableInfosEx wraps them in a "select Top 5000" statement, and
 * QueryAllTableInfosByFullSql hands that statement to the data layer. For UIDTS,
 * GenerateExcuteSqlEx also fills a column-to-value map, which UpdateOrInsertUIDTSInfos reuses to
 * build an INSERT when the UPDATE reports failure. Each query and write method catches its own
 * exceptions, hands them to ExceptionHelper.ExceptionParser, and returns false or null instead of
 * throwing.
 */
using CynoNia.Model.Wins;
using WeltaRia.Defines;
using WeltaRia.DataInterface;
using WeltaRia.DatabaseHelper;
using System;
using System.Collections.Concurrent;
using System.Data;

namespace WeltaRia.FactoryTable
{
  /// <summary>
  /// Static helper for the UIDTR table. It only reads rows; no update or insert path is defined
  /// here for this table.
  /// </summary>
  public class UIDTR_AutoTestItemsHelper
  {
    /// <summary>
    /// Passed to every DataSwitcherHelper call so the data layer can pick the table's connection
    /// and row type.
    /// </summary>
    private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTR;

    /// <summary>
    /// Table name concatenated into the SELECT built by QueryAllTableInfosEx.
    /// </summary>
    private const string _sTableName = "UIDTR";

    private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();

    /// <summary>
    /// Runs the given SQL unchanged and returns the typed rows. The result is true only if the data
    /// layer reports success; the queue may be null when nothing was read.
    /// </summary>
    public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTRTableValue> queueUIDTRTableValues, bool bIsNoLockNumToQueryAllRecords = false)
    {
      // Both out values are set before the try block, so callers get a closed state and a null
      // queue if the call throws.
      queueUIDTRTableValues = null;
      nOleDbStatus = ConnectionState.Closed;
      bool bResult = false;
      try
      {

        // bIsNoLockNumToQueryAllRecords is passed straight through; its meaning is decided inside
        // the data layer.
        bResult = DataInterface.DataSwitcherHelper.QueryUIDTRTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTRTableValues, bIsNoLockNumToQueryAllRecords);
      }
      catch (Exception objException)
      {
        // The exception is logged and swallowed, so bResult stays false and the outs keep whatever
        // the call had assigned before it threw.
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// sSqlEx must be a bare condition without the WHERE keyword. At most 5000 rows come back,
    /// because the statement always uses Top 5000.
    /// </summary>
    public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTRTableValue> queueUIDTRTableValues)
    {
      queueUIDTRTableValues = null;
      nOleDbStatus = ConnectionState.Closed;
      bool bResult = false;
      try
      {
        // select TOP 5000 from table
        string sSql = "select Top 5000 *  from " + _sTableName;
        // A null or empty condition leaves out the WHERE clause, so the first 5000 rows of the
        // whole table are read.
        if ((sSqlEx != null) && (sSqlEx.Length > 0))
        {
          sSql += " where " + sSqlEx;
        }

        // The optional flag is not forwarded, so this path always uses its default of false.
        bResult = QueryAllTableInfosByFullSql(sSql, out nOleDbStatus, out queueUIDTRTableValues);
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Builds a condition from two filter objects: non-empty fields in objQueryDepends must be
    /// equal, and non-empty fields in objQueryDenyDepends must differ. For example, match TR001="A"
    /// and deny TR002="B" give "TR001='A' and TR002!='B'", which runs as "select Top 5000 *  from
    /// UIDTR where TR001='A' and TR002!='B'". Both objects are passed by ref because
    /// GenerateExcuteSqlEx may rewrite a " " field to "".
    /// </summary>
    public static bool QueryAllTableInfos(ref UIDTRTableValue objQueryDepends, ref UIDTRTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTRTableValue> queueUIDTRTableValues)
    {
      queueUIDTRTableValues = null;
      nOleDbStatus = ConnectionState.Closed;
      bool bResult = false;
      try
      {
        bool bIsUpdateSetPartSql = false;
        string sSqlEx = string.Empty;

        bool bIsPartialFinded = false;
        string sSqlExTmp;
        // Passing false selects the " and " separator between this object's own fields.
        GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlExTmp);
        if ((sSqlExTmp != null) && (sSqlExTmp.Length > 0))
        {
          bIsPartialFinded = true;
          sSqlEx += sSqlExTmp;
        }
        string sSqlDenyTmp;
        // The trailing true switches the operator from "=" to "!=" for every field of the deny
        // object.
        GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlDenyTmp, true);
        if ((sSqlDenyTmp != null) && (sSqlDenyTmp.Length > 0))
        {
          // The joining " and " is added only when the match part was non-empty, so a deny-only
          // filter starts cleanly. If both parts are empty, the whole table (capped at 5000 rows)
          // is queried.
          sSqlEx += (bIsPartialFinded ? " and " : "") + sSqlDenyTmp;
        }

        bResult = QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueUIDTRTableValues);
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Converts untyped rows (column name to string) into UIDTRTableValue objects, one per row,
    /// keeping the input order. Column names are matched ignoring case, and columns other than
    /// TR001–TR009 are skipped. The output stays null if the input queue is empty. A null input
    /// queue throws inside the foreach, which is caught, so the output also stays null.
    /// </summary>
    internal static void GenerateRowValuesToUIDTRContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTRTableValue> queueUIDTRTableValues)
    {
      queueUIDTRTableValues = null;
      try
      {
        // Declared outside the loops and reused for every cell.
        string sColumn = string.Empty;
        foreach (var objTableOneRowValue in queueTableOneRowValues)
        {
          UIDTRTableValue objTableValue = new UIDTRTableValue();
          foreach (var item in objTableOneRowValue._dicOneRowValues)
          {
            sColumn = item.Key;

            // Each cell has its own try, so a failure on one column is logged and the rest of the
            // row is still filled in.
            try
            {
              if (string.Compare(sColumn, UIDTRTableValue._sTR001, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR001Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR002, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR002Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR003, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR003Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR004, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR004Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR005, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR005Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR006, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR006Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR007, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR007Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR008, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR008Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTRTableValue._sTR009, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTR009Value = item.Value;
              }
            }
            catch (Exception objException)
            {
              ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
          }

          // The queue is created on the first row, which is why an empty input gives null and not
          // an empty queue.
          if (queueUIDTRTableValues == null)
          {
            queueUIDTRTableValues = new ConcurrentQueue<UIDTRTableValue>();
          }
          queueUIDTRTableValues.Enqueue(objTableValue);

        }
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
    }

    /// <summary>
    /// Renders every non-empty field of the object as column, operator and quoted value, in fixed
    /// TR001..TR009 order. Fields that are null or empty are left out. A null object gives an empty
    /// string. With bIsUpdateSetPartSql true, the pieces are joined with "," (for example
    /// "TR001='A',TR002='B'"); otherwise they are joined with " and ".
    /// </summary>
    internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTRTableValue objQueryDepends, out string sSqlEx, bool bIsDenyDepend = false)
    {
      sSqlEx = string.Empty;
      try
      {
        if (objQueryDepends == null)
        {
          return;
        }

        // 是否為update的設定資料條件句
        // true: 因為是update set句，所以用[,]區隔
        // false:是一般 where句，所以用[ and]區隔
        string sUpdateSetKeyChar = bIsUpdateSetPartSql ? "," : " and ";

        // 是否為"不符合"的篩選條件
        string sMatchOrDeny = bIsDenyDepend ? "!=" : "=";



        // The separator goes in only once something has already been appended, so the first
        // condition never starts with a separator.
        if ((objQueryDepends._sTR001Value != null) && (objQueryDepends._sTR001Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          // A single space stands for an explicit empty value: " " renders as TR001='' instead of
          // being skipped like "". Because the object is passed by ref, the caller's field is
          // changed to "" as well.
          if (objQueryDepends._sTR001Value == " ")
          {
            objQueryDepends._sTR001Value = "";
          }
          // Each single quote in the value is doubled, so a'b renders as 'a''b' inside the
          // literal.
          sSqlEx += UIDTRTableValue._sTR001 + sMatchOrDeny + "'" + objQueryDepends._sTR001Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR002Value != null) && (objQueryDepends._sTR002Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR002Value == " ")
          {
            objQueryDepends._sTR002Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR002 + sMatchOrDeny + "'" + objQueryDepends._sTR002Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR003Value != null) && (objQueryDepends._sTR003Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR003Value == " ")
          {
            objQueryDepends._sTR003Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR003 + sMatchOrDeny + "'" + objQueryDepends._sTR003Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR004Value != null) && (objQueryDepends._sTR004Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR004Value == " ")
          {
            objQueryDepends._sTR004Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR004 + sMatchOrDeny + "'" + objQueryDepends._sTR004Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR005Value != null) && (objQueryDepends._sTR005Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR005Value == " ")
          {
            objQueryDepends._sTR005Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR005 + sMatchOrDeny + "'" + objQueryDepends._sTR005Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR006Value != null) && (objQueryDepends._sTR006Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR006Value == " ")
          {
            objQueryDepends._sTR006Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR006 + sMatchOrDeny + "'" + objQueryDepends._sTR006Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR007Value != null) && (objQueryDepends._sTR007Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR007Value == " ")
          {
            objQueryDepends._sTR007Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR007 + sMatchOrDeny + "'" + objQueryDepends._sTR007Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR008Value != null) && (objQueryDepends._sTR008Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR008Value == " ")
          {
            objQueryDepends._sTR008Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR008 + sMatchOrDeny + "'" + objQueryDepends._sTR008Value.Replace("'", "''") + "'";
        }
        if ((objQueryDepends._sTR009Value != null) && (objQueryDepends._sTR009Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTR009Value == " ")
          {
            objQueryDepends._sTR009Value = "";
          }
          sSqlEx += UIDTRTableValue._sTR009 + sMatchOrDeny + "'" + objQueryDepends._sTR009Value.Replace("'", "''") + "'";
        }
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
    }

  }

  /// <summary>
  /// Typed collection of UIDTS rows; all of its behaviour comes from BaseTableValues.
  /// </summary>
  public class UIDTSTableValues : BaseTableValues<UIDTSTableValue>
  {
    public UIDTSTableValues() : base()
    {
    }
  }

  /// <summary>
  /// One row of UIDTS. The constants are both the SQL column names used by GenerateExcuteSqlEx and
  /// the keys matched in GenerateRowValuesToUIDTSContainer. The JsonProperty attributes make
  /// Newtonsoft.Json read and write these properties under the same column names. As a filter, a
  /// null or empty property means "no condition on this column", and " " means "equals empty
  /// string".
  /// </summary>
  public class UIDTSTableValue
  {
    public const string _sTS001 = "TS001";
    public const string _sTS002 = "TS002";
    public const string _sTS003 = "TS003";
    public const string _sTS004 = "TS004";
    public const string _sTS005 = "TS005";
    public const string _sTS006 = "TS006";
    public const string _sTS007 = "TS007";

    [Newtonsoft.Json.JsonProperty("TS001")]
    public string _sTS001Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TS002")]
    public string _sTS002Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TS003")]
    public string _sTS003Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TS004")]
    public string _sTS004Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TS005")]
    public string _sTS005Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TS006")]
    public string _sTS006Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TS007")]
    public string _sTS007Value { get; set; }


  }

  /// <summary>
  /// Static helper for the UIDTS table that covers both reads and writes. Its GenerateExcuteSqlEx
  /// also collects column values so that a failed UPDATE can be retried as an INSERT.
  /// </summary>
  public class UIDTS_DevTestResultHelper
  {
    private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTS;

    private const string _sTableName = "UIDTS";

    /// <summary>
    /// Static instance created once per type.
    /// </summary>
    private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new TableColumnInfosNRowValues();

    /// <summary>
    /// Runs the given SQL unchanged through the UIDTS-specific data-layer query and returns typed
    /// rows. It returns false if the call throws.
    /// </summary>
    public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTSTableValue> queueUIDTSTableValues, bool bIsNoLockNumToQueryAllRecords = false)
    {
      queueUIDTSTableValues = null;
      nOleDbStatus = ConnectionState.Closed;
      bool bResult = false;
      try
      {

        bResult = DataInterface.DataSwitcherHelper.QueryUIDTSTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus, out queueUIDTSTableValues, bIsNoLockNumToQueryAllRecords);
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Same rule as the UIDTR version: the condition has no WHERE keyword, and the result is capped
    /// at 5000 rows.
    /// </summary>
    public static bool QueryAllTableInfosEx(string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTSTableValue> queueUIDTSTableValues)
    {
      queueUIDTSTableValues = null;
      nOleDbStatus = ConnectionState.Closed;
      bool bResult = false;
      try
      {
        // select TOP 5000 from table
        string sSql = "select Top 5000 *  from " + _sTableName;
        if ((sSqlEx != null) && (sSqlEx.Length > 0))
        {
          sSql += " where " + sSqlEx;
        }

        bResult = QueryAllTableInfosByFullSql(sSql, out nOleDbStatus, out queueUIDTSTableValues);
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Builds the condition the same way as the UIDTR query: match fields are joined with " and ",
    /// and deny fields use "!=". The column maps filled here are thrown away; they are needed only
    /// because this GenerateExcuteSqlEx signature requires one.
    /// </summary>
    public static bool QueryAllTableInfos(ref UIDTSTableValue objQueryDepends, ref UIDTSTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, out ConcurrentQueue<UIDTSTableValue> queueUIDTSTableValues)
    {
      queueUIDTSTableValues = null;
      nOleDbStatus = ConnectionState.Closed;
      bool bResult = false;
      try
      {
        bool bIsUpdateSetPartSql = false;
        string sSqlEx = string.Empty;

        bool bIsPartialFinded = false;
        string sSqlExTmp;
        System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapTmp = null;
        GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlExTmp, ref listColumnNameValueMapTmp);
        if ((sSqlExTmp != null) && (sSqlExTmp.Length > 0))
        {
          bIsPartialFinded = true;
          sSqlEx += sSqlExTmp;
        }
        string sSqlDenyTmp;
        System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapDenyTmp = null;
        GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlDenyTmp, ref listColumnNameValueMapDenyTmp, true);
        if ((sSqlDenyTmp != null) && (sSqlDenyTmp.Length > 0))
        {
          sSqlEx += (bIsPartialFinded ? " and " : "") + sSqlDenyTmp;
        }

        bResult = QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueUIDTSTableValues);
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Inserts one row made from the object's non-empty fields. A field set to " " is stored as an
    /// empty string. The SQL text produced by GenerateExcuteSqlEx is not used here; only the map
    /// matters.
    /// </summary>
    public static bool InsertTableInfos(ref UIDTSTableValue objTableNeedUpdateValues, out ConnectionState nOleDbStatus)
    {
      bool bResult = false;
      nOleDbStatus = ConnectionState.Closed;
      try
      {
        System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapTmp = null;
        string sSqlExTmp;
        GenerateExcuteSqlEx(false, ref objTableNeedUpdateValues, out sSqlExTmp, ref listColumnNameValueMapTmp);
        // When the object is null or has no non-empty fields, the map is null or empty, and the
        // method returns false without touching the database.
        if ((listColumnNameValueMapTmp == null) || (listColumnNameValueMapTmp.Count <= 0))
        {
          return bResult;
        }
        string sInSQL;
        DataInterface.DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapTmp, out sInSQL);

        string sMessage;
        // The result comes straight from the data layer; sMessage is not passed back to the
        // caller.
        bResult = DataInterface.DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sInSQL, out sMessage, out nOleDbStatus);
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Tries the UPDATE first and runs an INSERT only if UpdateTableInfos returns false. The INSERT
    /// uses the map that UpdateTableInfos filled, which holds the set values plus any match values
    /// on columns not already set. For example, set TS003="X" where TS001="K" turns into an insert
    /// of TS003='X', TS001='K'. Deny values never reach the insert.
    /// </summary>
    public static bool UpdateOrInsertUIDTSInfos(ref UIDTSTableValue objTableNeedUpdateValues, ref UIDTSTableValue objQueryDepends, ref UIDTSTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
    {
      nOleDbStatus = ConnectionState.Closed;
      try
      {
        // Starts as null; GenerateExcuteSqlEx creates and fills it during the update attempt.
        System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;

        if (!UpdateTableInfos(ref objTableNeedUpdateValues, ref objQueryDepends, ref objQueryDenyDepends, out nOleDbStatus, ref listColumnNameValueMapForInsertUsageOnly))
        {// updata fail, do insert

          string sInSQL;
          DataInterface.DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sInSQL);

          string sMessage;
          return DataInterface.DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sInSQL, out sMessage, out nOleDbStatus);
        }

        // Reached only when the update reported success; no insert is attempted.
        return true;
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      // Reached only when an exception was caught during the update or the insert.
      return false;
    }

    /// <summary>
    /// Builds "update UIDTS set ... [where ...]" and runs it. Set values are added to the shared
    /// map before the match values, so when both name the same column, the set value is the one
    /// kept for a later insert. Full example: "update UIDTS set TS003='X',TS004='Y' where TS001='K'
    /// and TS002!='Z'".
    /// </summary>
    public static bool UpdateTableInfos(ref UIDTSTableValue objTableNeedUpdateValues, ref UIDTSTableValue objQueryDepends, ref UIDTSTableValue objQueryDenyDepends, out ConnectionState nOleDbStatus, ref System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly)
    {
      bool bResult = false;
      nOleDbStatus = ConnectionState.Closed;
      try
      {
        string sSql = @"update " + _sTableName;
        string sSqlTmp;
        GenerateExcuteSqlEx(true, ref objTableNeedUpdateValues, out sSqlTmp, ref listColumnNameValueMapForInsertUsageOnly);
        // With no non-empty field to set, the method returns false without any SQL being run, and
        // the caller then treats this as an update failure.
        if (CynoNia.Model.WinApi.StringHelper.IsEmpty(ref sSqlTmp))
        {
          return bResult;
        }
        sSql += " set " + sSqlTmp;

        bool bIsPartialFinded = false;
        string sSqlExTmp;
        // The same map is passed again, so match columns not already present are added for the
        // insert fallback.
        GenerateExcuteSqlEx(false, ref objQueryDepends, out sSqlExTmp, ref listColumnNameValueMapForInsertUsageOnly);
        if ((sSqlExTmp != null) && (sSqlExTmp.Length > 0))
        {
          bIsPartialFinded = true;
          sSql += " where " + sSqlExTmp;
        }
        string sSqlDenyTmp;
        // Deny conditions get their own map, which keeps "!=" values out of the insert.
        System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapDenyTmp = null;
        GenerateExcuteSqlEx(false, ref objQueryDenyDepends, out sSqlDenyTmp, ref listColumnNameValueMapDenyTmp, true);
        if ((sSqlDenyTmp != null) && (sSqlDenyTmp.Length > 0))
        {
          // If no match part was written, the deny part opens the WHERE clause itself. If both
          // parts are empty, the UPDATE has no WHERE clause and applies to every row.
          sSql += (bIsPartialFinded ? " and " : " where ") + sSqlDenyTmp;
        }


        string sMessage;
        bResult = DataInterface.DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sSql, out sMessage, out nOleDbStatus);
        // Returning here or falling through gives the same value; bResult already holds the
        // data-layer result.
        if (!bResult)
        {
          return bResult;
        }

      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
      return bResult;
    }

    /// <summary>
    /// Converts untyped rows into UIDTSTableValue objects, one per row, in input order. Column
    /// names are matched ignoring case, and columns other than TS001–TS007 are ignored. An empty or
    /// null input leaves the output null, the same as the UIDTR version.
    /// </summary>
    internal static void GenerateRowValuesToUIDTSContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<UIDTSTableValue> queueUIDTSTableValues)
    {
      queueUIDTSTableValues = null;
      try
      {
        string sColumn = string.Empty;
        foreach (var objTableOneRowValue in queueTableOneRowValues)
        {
          UIDTSTableValue objTableValue = new UIDTSTableValue();
          foreach (var item in objTableOneRowValue._dicOneRowValues)
          {
            sColumn = item.Key;

            // The per-cell try keeps one failing column from dropping the whole row.
            try
            {
              if (string.Compare(sColumn, UIDTSTableValue._sTS001, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS001Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTSTableValue._sTS002, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS002Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTSTableValue._sTS003, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS003Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTSTableValue._sTS004, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS004Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTSTableValue._sTS005, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS005Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTSTableValue._sTS006, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS006Value = item.Value;
              }
              else
              if (string.Compare(sColumn, UIDTSTableValue._sTS007, StringComparison.OrdinalIgnoreCase) == 0)
              {
                objTableValue._sTS007Value = item.Value;
              }
            }
            catch (Exception objException)
            {
              ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
          }

          // Created lazily on the first row, so callers must handle a null queue when no rows were
          // read.
          if (queueUIDTSTableValues == null)
          {
            queueUIDTSTableValues = new ConcurrentQueue<UIDTSTableValue>();
          }
          queueUIDTSTableValues.Enqueue(objTableValue);

        }
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
    }

    /// <summary>
    /// Same rendering as the UIDTR version, but it also records each rendered column and value in
    /// listColumnNameValueMapForInsertUsageOnly. A null object returns before the map is created,
    /// so a null map can come back to the caller.
    /// </summary>
    internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTSTableValue objQueryDepends, out string sSqlEx, ref System.Collections.Generic.Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend = false)
    {
      sSqlEx = string.Empty;
      try
      {
        if (objQueryDepends == null)
        {
          return;
        }
        // Creating the map only when it is null lets callers pass one map through several calls
        // and collect columns from all of them.
        if (listColumnNameValueMapForInsertUsageOnly == null)
        {
          listColumnNameValueMapForInsertUsageOnly = new System.Collections.Generic.Dictionary<string, ColumnNameNValue>();
        }

        // 是否為update的設定資料條件句
        // true: 因為是update set句，所以用[,]區隔
        // false:是一般 where句，所以用[ and]區隔
        string sUpdateSetKeyChar = bIsUpdateSetPartSql ? "," : " and ";

        // 是否為"不符合"的篩選條件
        string sMatchOrDeny = bIsDenyDepend ? "!=" : "=";



        // Fields are checked in fixed TS001..TS007 order, so both the SQL text and the map follow
        // that order.
        if ((objQueryDepends._sTS001Value != null) && (objQueryDepends._sTS001Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          // The " " to "" rewrite happens before both the SQL text and the map use the value, so
          // an insert stores an empty string, not a space.
          if (objQueryDepends._sTS001Value == " ")
          {
            objQueryDepends._sTS001Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS001 + sMatchOrDeny + "'" + objQueryDepends._sTS001Value.Replace("'", "''") + "'";
          // The first value recorded for a column wins. In UpdateTableInfos the set values come
          // first, so a match condition on the same column does not replace them.
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS001))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS001, new ColumnNameNValue() { Name = UIDTSTableValue._sTS001, Value = objQueryDepends._sTS001Value });
          }
        }
        if ((objQueryDepends._sTS002Value != null) && (objQueryDepends._sTS002Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTS002Value == " ")
          {
            objQueryDepends._sTS002Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS002 + sMatchOrDeny + "'" + objQueryDepends._sTS002Value.Replace("'", "''") + "'";
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS002))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS002, new ColumnNameNValue() { Name = UIDTSTableValue._sTS002, Value = objQueryDepends._sTS002Value });
          }
        }
        if ((objQueryDepends._sTS003Value != null) && (objQueryDepends._sTS003Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTS003Value == " ")
          {
            objQueryDepends._sTS003Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS003 + sMatchOrDeny + "'" + objQueryDepends._sTS003Value.Replace("'", "''") + "'";
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS003))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS003, new ColumnNameNValue() { Name = UIDTSTableValue._sTS003, Value = objQueryDepends._sTS003Value });
          }
        }
        if ((objQueryDepends._sTS004Value != null) && (objQueryDepends._sTS004Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTS004Value == " ")
          {
            objQueryDepends._sTS004Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS004 + sMatchOrDeny + "'" + objQueryDepends._sTS004Value.Replace("'", "''") + "'";
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS004))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS004, new ColumnNameNValue() { Name = UIDTSTableValue._sTS004, Value = objQueryDepends._sTS004Value });
          }
        }
        if ((objQueryDepends._sTS005Value != null) && (objQueryDepends._sTS005Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTS005Value == " ")
          {
            objQueryDepends._sTS005Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS005 + sMatchOrDeny + "'" + objQueryDepends._sTS005Value.Replace("'", "''") + "'";
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS005))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS005, new ColumnNameNValue() { Name = UIDTSTableValue._sTS005, Value = objQueryDepends._sTS005Value });
          }
        }
        if ((objQueryDepends._sTS006Value != null) && (objQueryDepends._sTS006Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTS006Value == " ")
          {
            objQueryDepends._sTS006Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS006 + sMatchOrDeny + "'" + objQueryDepends._sTS006Value.Replace("'", "''") + "'";
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS006))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS006, new ColumnNameNValue() { Name = UIDTSTableValue._sTS006, Value = objQueryDepends._sTS006Value });
          }
        }
        if ((objQueryDepends._sTS007Value != null) && (objQueryDepends._sTS007Value.Length > 0))
        {
          if ((sSqlEx != null) && (sSqlEx.Length > 0))
          {
            sSqlEx += sUpdateSetKeyChar;
          }
          if (objQueryDepends._sTS007Value == " ")
          {
            objQueryDepends._sTS007Value = "";
          }
          sSqlEx += UIDTSTableValue._sTS007 + sMatchOrDeny + "'" + objQueryDepends._sTS007Value.Replace("'", "''") + "'";
          if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(UIDTSTableValue._sTS007))
          {
            listColumnNameValueMapForInsertUsageOnly.Add(UIDTSTableValue._sTS007, new ColumnNameNValue() { Name = UIDTSTableValue._sTS007, Value = objQueryDepends._sTS007Value });
          }
        }
      }
      catch (Exception objException)
      {
        ExceptionHelper.ExceptionParser(false, ref objException, true);
      }
    }

  }

  /// <summary>
  /// Typed collection of UIDTT rows; all of its behaviour comes from BaseTableValues.
  /// </summary>
  public class UIDTTTableValues : BaseTableValues<UIDTTTableValue>
  {
    public UIDTTTableValues() : base()
    {
    }
  }

  /// <summary>
  /// One row of UIDTT: its column-name constants plus string properties that Newtonsoft.Json maps
  /// under those names.
  /// </summary>
  public class UIDTTTableValue
  {
    public const string _sTT001 = "TT001";
    public const string _sTT002 = "TT002";
    public const string _sTT003 = "TT003";

    [Newtonsoft.Json.JsonProperty("TT001")]
    public string _sTT001Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TT002")]
    public string _sTT002Value { get; set; }
    [Newtonsoft.Json.JsonProperty("TT003")]
    public string _sTT003Value { get; set; }


  }
}
