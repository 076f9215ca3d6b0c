/*
 * Builds and runs SELECT queries against the UIDTO table and turns the rows that come back into
 * UIDTOTableValue objects. Callers can enter at three levels. QueryAllTableInfos turns an include
 * object and an exclude object into a WHERE fragment through GenerateExcuteSqlEx.
 * QueryAllTableInfosEx wraps a fragment in a capped SELECT. QueryAllTableInfosByFullSql passes a
 * complete statement to DataSwitcherHelper. GenerateRowValuesToUIDTOContainer maps generic
 * column-name/value rows onto TO001 and TO002. Every method catches and logs its own exceptions,
 * so a failure shows up as a false result or a null queue, never as a throw.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
	/// <summary>
	///     指定程式對應的序號檔 - UIDTOTable處理 Proccess函數集合
	/// </summary>
	public class UIDTO_ProcessNameToSeqHelper
	{
		#region 【變數命名規則】 - 除了特別註明的變數，其餘都需依此規則命名

		/// <summary>
		///     槽號(Table)名稱 = 【UIDTOTable】
		/// </summary>
		private const string _sTableName = @"UIDTO";

		/// <summary>
		///     槽號資料表類型
		/// </summary>
		private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTO;

		/// <summary>
		///     Factory - TableColumnInfos(Excel Columns)
		/// </summary>
		private static readonly TableColumnInfosNRowValues _objTableColumnInfosNRowValues =
			new TableColumnInfosNRowValues();

		#endregion

		/// <summary>
		///     (Overload1) 依完全SQL語法(上層輸入)，去資料來源查詢資料(ByDataSwitcher)
		/// </summary>
		/// <param name="sQuerySql">[查詢]時的SQL語法(完整版)</param>
		/// <param name="nOleDbStatus">檢查此Table是否在Open狀態</param>
		/// <param name="queueUIDTOTableValues">To User的Table查詢結果</param>
		/// <param name="bIsNoLockNumToQueryAllRecords">是否無LockNum全部查詢, 敗True(查詢全部)、預設False</param>
		/// <returns>成功True、失敗False</returns>
		public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus
		, out ConcurrentQueue<UIDTOTableValue> queueUIDTOTableValues
		, bool bIsNoLockNumToQueryAllRecords = false)
		{
			//初始化
			queueUIDTOTableValues = null;
			// bRet stays false unless the data-source call returns, so any exception leaves the
			// method reporting failure.
			var bRet = false;
			// Closed is the reported status whenever the call below throws before it can set one.
			nOleDbStatus = ConnectionState.Closed;

			try
			{
				// The full SQL text and the lock-number flag pass through unchanged; the table
				// type selects the UIDTO path, and both out values come straight from
				// DataSwitcherHelper.
				bRet = DataSwitcherHelper.QueryUIDTOTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus
					, out queueUIDTOTableValues, bIsNoLockNumToQueryAllRecords);
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, so the caller receives false and must not
				// rely on the queue being filled.
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bRet;
		}

		/// <summary>
		///     (Overload2) 依條件(上層輸入) - (查詢) - UIDTOTable的值
		/// </summary>
		/// <param name="sSqlEx"> [查詢]時(部分SQL語法)，傳入的條件，用來拼成一個完整的SQL語法</param>
		/// <param name="nOleDbStatus">檢查此Table是否在Open狀態</param>
		/// <param name="queueUIDTOTableValues"></param>
		/// <returns>成功True、失敗False</returns>
		public static bool QueryAllTableInfosEx(string sSqlEx
		, out ConnectionState nOleDbStatus
		, out ConcurrentQueue<UIDTOTableValue> queueUIDTOTableValues)
		{
			//初始化
			queueUIDTOTableValues = null;
			var bRet = false;
			nOleDbStatus = ConnectionState.Closed;

			try
			{
				//預設的SQL語法
				var sQuerySql = @"select Top 5000 *  from UIDTO";

				//判斷上層是否有傳入查詢的條件
				if (sSqlEx != null && sSqlEx.Length > 0)
					sQuerySql += @" where " + sSqlEx;

				// For example, the fragment TO001='ABC' gives select Top 5000 * from UIDTO where
				// TO001='ABC'. A null or empty fragment returns at most the first 5000 rows with
				// no filter. The lock-number flag is left at its default of false here.
				bRet = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus
					, out queueUIDTOTableValues);
			}
			catch (Exception ex)
			{
				// Only a failure while building the text can land here, because query failures are
				// already caught inside QueryAllTableInfosByFullSql.
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bRet;
		}

		/// <summary>
		///     (Overload3) 依條件(上層輸入) - (查詢) - UIDTOTable的值
		/// </summary>
		/// <param name="objQueryDepends">查詢的依賴條件(物件)</param>
		/// <param name="objQueryDenyDepends">查詢的【否定】依賴條件(物件)</param>
		/// <param name="nOleDbStatus">檢查此Table是否在Open狀態</param>
		/// <param name="queueUIDTOTableValues">回傳值</param>
        /// <param name="sTableName">依Table去做修改</param>
        /// <returns>成功True、失敗False</returns>
		public static bool QueryAllTableInfos(ref UIDTOTableValue objQueryDepends
		, ref UIDTOTableValue objQueryDenyDepends
		, out ConnectionState nOleDbStatus
		, out ConcurrentQueue<UIDTOTableValue> queueUIDTOTableValues,string sTableName = _sTableName)
		{
			//初始化
			queueUIDTOTableValues = null;
			var bRet = false;
			nOleDbStatus = ConnectionState.Closed;

			try
			{
				//部分SQL語法是否為UpdateSet
				var bIsUpdateSetPartSql = false;
				//是否有塞資訊
				var bIsManipulationRealColInfo = false;
				// The include conditions are appended first and the exclude conditions after them,
				// so the WHERE text keeps that order.
				var sSqlEx = string.Empty;
				string sSqlExPartSetValue;
				//處理包含關係
				GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlExPartSetValue);
				// The include object is passed by ref because GenerateExcuteSqlEx rewrites a
				// single-space field to empty, and the caller sees that change afterwards.
				if (sSqlExPartSetValue != null && sSqlExPartSetValue.Length > 0)
				{
					// This flag records that an include part exists, so the exclude part needs an
					// and in front of it.
					bIsManipulationRealColInfo = true;
					sSqlEx += sSqlExPartSetValue;
				}
				string sExcuteSqlEx;
				//處理排斥關係
				GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sExcuteSqlEx, true);
				// For example, include TO001='A' and exclude TO002!='3' join as TO001='A' and
				// TO002!='3'. With no include part, the exclude text stands alone with no leading
				// and.
				if (sExcuteSqlEx != null && sExcuteSqlEx.Length > 0)
					sSqlEx += (bIsManipulationRealColInfo ? @" and " : @"") + sExcuteSqlEx;

				// When both parts are empty the fragment is empty, and QueryAllTableInfosEx treats
				// that as no filter.
				bRet = QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueUIDTOTableValues);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bRet;
		}

		/// <summary>
		///     【專屬】- 產生出此Table結構的集合容器 - [此作業函數為私有]
		/// </summary>
		/// <param name="queueTableOneRowValues">轉換DataReader時，以(每列名稱和值)為單位的資料集合</param>
		/// <param name="queueUIDTOTableValues">此Table結構的集合容器</param>
		internal static void GenerateRowValuesToUIDTOContainer(
			ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues
			, out ConcurrentQueue<UIDTOTableValue> queueUIDTOTableValues)
		{
			// The queue is created only when the first row arrives, so an empty input queue leaves
			// the result null rather than empty.
			queueUIDTOTableValues = null;
			try
			{
				var sColName = string.Empty;
				// A null input queue throws here and is caught below, which also leaves the result
				// null.
				foreach (var oneRow in queueTableOneRowValues)
				{
					// Each input row gives exactly one UIDTOTableValue. Columns other than TO001
					// and TO002 are ignored, and a missing column leaves its property null.
					var objUIDTOValue = new UIDTOTableValue();
					foreach (var kvColNameRowValue in oneRow._dicOneRowValues)
					{
						sColName = kvColNameRowValue.Key;
						// The try around each column lets one bad column be logged without losing
						// the rest of the row.
						try
						{
							//處理自定義欄位
							if (string.Compare(sColName, UIDTOTableValue._sTO001
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTOValue._sTO001Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTOTableValue._sTO002
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTOValue._sTO002Value = kvColNameRowValue.Value;
						}
						catch (Exception ex)
						{
							ExceptionHelper.ExceptionParser(false, ref ex, true);
						}
					}
					if (queueUIDTOTableValues == null)
						//初始化
						queueUIDTOTableValues = new ConcurrentQueue<UIDTOTableValue>();
					// Rows are enqueued in the order they are read from the input queue.
					queueUIDTOTableValues.Enqueue(objUIDTOValue);
				}
			}
			catch (Exception ex)
			{
				// An exception outside the column loop stops the conversion, but rows already
				// enqueued stay in the result.
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}


		/// <summary>
		///     【專屬】- 產生出要判斷的部分SQL語法 - [此作業函數為私有]
		/// </summary>
		/// <param name="bIsUpdateSetPartSql">部分SQL語法要判斷的情境</param>
		/// <param name="objQueryDepends">要判斷的結構: 部分的查詢依賴結構傳進來，依排斥關係return出要回傳的SQL語法</param>
		/// <param name="sSqlEx">回傳的部份SQL語法</param>
		/// <param name="bIsDenyDepend">
		///     要查詢的依賴條件是否為【否定】: False(預設)=>代表 Order : by XXXXX = @XXXX
		///     ; True=>代表 Order : by XXXXX != @XXXX
		/// </param>
		internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTOTableValue
		objQueryDepends
		, out string sSqlEx, bool bIsDenyDepend = false)
		{
			// An empty result means no conditions; a null query object returns it straight away.
			sSqlEx = string.Empty;
			try
			{
				if (objQueryDepends == null)
					return;

				// The joiner is a comma for an update SET list and and for a WHERE clause;
				// QueryAllTableInfos always asks for the WHERE form.
				var sConditionJoiner = bIsUpdateSetPartSql ? @"," : @" and ";
				// Deny mode writes != instead of =. The opening single quote is part of this
				// operator, and the closing quote is added after the value.
				var sInsertExOper = bIsDenyDepend ? @"!='" : @"='";

				//---使用者自定義欄位---
				//TO001
				if (objQueryDepends._sTO001Value != null && objQueryDepends._sTO001Value.Length > 0)
				{
					// No joiner is written before the first condition.
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					// A single space, the column default, becomes an empty string, so the
					// condition compares against empty. Because of ref, the caller's object is
					// changed as well.
					if (objQueryDepends._sTO001Value == @" ")
						objQueryDepends._sTO001Value = @"";
					// Single quotes in the value are doubled, so a'b is written as TO001='a''b'.
					sSqlEx += @"TO001" + sInsertExOper + objQueryDepends._sTO001Value.Replace("'", "''") + @"'";
				}
				//TO002
				if (objQueryDepends._sTO002Value != null && objQueryDepends._sTO002Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTO002Value == @" ")
						objQueryDepends._sTO002Value = @"";
					// TO002 follows the same rules; with both fields set the result is TO001='x'
					// and TO002='y'.
					sSqlEx += @"TO002" + sInsertExOper + objQueryDepends._sTO002Value.Replace("'", "''") + @"'";
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
	}

	/// <summary>
	///     狙擊目標: Get多個UIDTOTableValue在熱抽Codes
	/// </summary>
	public class UIDTOTableValues : BaseTableValues<UIDTOTableValue>
	{
	}

	/// <summary>
	///     指定程式對應的序號檔 - UIDTOTable的二大欄位(Name, SerialNumber)
	/// </summary>
	public class UIDTOTableValue
	{
		#region 使用者自定欄位(名稱)

		/// <summary>
		///     使用者自定欄位：程式標識
		///     TO001 VARCHAR(15)
		///     Default = ' '  Required
		/// </summary>
		public const string _sTO001 = @"TO001";

		/// <summary>
		///     使用者自定欄位：原始序號
		///     TO002 SMALLINT
		///     Required
		/// </summary>
		public const string _sTO002 = @"TO002";

		#endregion

		#region 使用者自定欄位(值)

		/// <summary>
		///     使用者自定欄位：程式標識
		///     TO001 VARCHAR(15)
		///     Default = ' '  Required
		/// </summary>
		[JsonProperty(_sTO001)]
		public string _sTO001Value { get; set; }

		/// <summary>
		///     使用者自定欄位：原始序號
		///     TO002 SMALLINT
		///     Required
		/// </summary>
		[JsonProperty(_sTO002)]
		public string _sTO002Value { get; set; }

		#endregion
	}
}
