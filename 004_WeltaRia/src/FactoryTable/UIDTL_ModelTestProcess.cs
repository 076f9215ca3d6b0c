/*
 * Reads rows of the UIDTL table as UIDTLTableValue objects. QueryAllTableInfos turns one match
 * object and one exclusion object into a where clause using GenerateExcuteSqlEx.
 * QueryAllTableInfosEx wraps that clause in a capped select, and QueryAllTableInfosByFullSql hands
 * the finished SQL to DataSwitcherHelper. GenerateRowValuesToUIDTLContainer maps raw rows of
 * column names and values onto UIDTLTableValue fields. Each layer sets its out values before
 * working and returns false when an exception is reported.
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
	///     生產模式 and 站別關連檔 - UIDTLTable處理 Proccess函數集合
	/// </summary>
	public class UIDTL_ModelTestProcessHelper
	{
		#region 【變數命名規則】 - 除了特別註明的變數，其餘都需依此規則命名

		/// <summary>
		///     槽號(Table)名稱 = 【UIDTLTable】
		/// </summary>
		private const string _sTableName = @"UIDTL";

		/// <summary>
		///     槽號資料表類型
		/// </summary>
		private static readonly FactoryTableType _nFactoryTableType = FactoryTableType.UIDTL;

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
		/// <param name="queueUIDTLTableValues">To User的Table查詢結果</param>
		/// <param name="bIsNoLockNumToQueryAllRecords">是否無LockNum全部查詢, 敗True(查詢全部)、預設False</param>
		/// <returns>成功True、失敗False</returns>
		public static bool QueryAllTableInfosByFullSql(string sQuerySql, out ConnectionState nOleDbStatus
		, out ConcurrentQueue<UIDTLTableValue> queueUIDTLTableValues
		, bool bIsNoLockNumToQueryAllRecords = false)
		{
			//初始化
			queueUIDTLTableValues = null;
			// The out values get their failure defaults before the try block, so a caller sees
			// false, a Closed state and a null queue if anything throws.
			var bRet = false;
			nOleDbStatus = ConnectionState.Closed;

			try
			{
				// The query is delegated for the UIDTL table type, together with the caller's lock
				// flag and the out values.
				bRet = DataSwitcherHelper.QueryUIDTLTableValues(_nFactoryTableType, sQuerySql, out nOleDbStatus
					, out queueUIDTLTableValues, bIsNoLockNumToQueryAllRecords);
			}
			catch (Exception ex)
			{
				// The exception is reported, and bRet stays false.
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bRet;
		}

		/// <summary>
		///     (Overload2) 依條件(上層輸入) - (查詢) - UIDTLTable的值
		/// </summary>
		/// <param name="sSqlEx"> [查詢]時(部分SQL語法)，傳入的條件，用來拼成一個完整的SQL語法</param>
		/// <param name="nOleDbStatus">檢查此Table是否在Open狀態</param>
		/// <param name="queueUIDTLTableValues"></param>
		/// <returns>成功True、失敗False</returns>
		public static bool QueryAllTableInfosEx(string sSqlEx
		, out ConnectionState nOleDbStatus
		, out ConcurrentQueue<UIDTLTableValue> queueUIDTLTableValues)
		{
			//初始化
			queueUIDTLTableValues = null;
			var bRet = false;
			nOleDbStatus = ConnectionState.Closed;

			try
			{
				//預設的SQL語法
				var sQuerySql = @"select Top 5000 *  from UIDTL";

				//判斷上層是否有傳入查詢的條件
				if (sSqlEx != null && sSqlEx.Length > 0)
					sQuerySql += @" where " + sSqlEx;

				// A null or empty sSqlEx runs the capped query without a where clause. Otherwise
				// sSqlEx is appended after "where" exactly as given. The lock flag is not passed
				// on, so it stays at its default of false.
				bRet = QueryAllTableInfosByFullSql(sQuerySql, out nOleDbStatus
					, out queueUIDTLTableValues);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bRet;
		}

		/// <summary>
		///     (Overload3) 依條件(上層輸入) - (查詢) - UIDTLTable的值
		/// </summary>
		/// <param name="objQueryDepends">查詢的依賴條件(物件)</param>
		/// <param name="objQueryDenyDepends">查詢的【否定】依賴條件(物件)</param>
		/// <param name="nOleDbStatus">檢查此Table是否在Open狀態</param>
		/// <param name="queueUIDTLTableValues">回傳值</param>
		/// <returns>成功True、失敗False</returns>
		public static bool QueryAllTableInfos(ref UIDTLTableValue objQueryDepends
		, ref UIDTLTableValue objQueryDenyDepends
		, out ConnectionState nOleDbStatus
		, out ConcurrentQueue<UIDTLTableValue> queueUIDTLTableValues)
		{
			//初始化
			queueUIDTLTableValues = null;
			var bRet = false;
			nOleDbStatus = ConnectionState.Closed;

			try
			{
				//部分SQL語法是否為UpdateSet
				var bIsUpdateSetPartSql = false;
				//是否有塞資訊
				var bIsManipulationRealColInfo = false;
				// Collects the match conditions first, then the exclusion conditions.
				var sSqlEx = string.Empty;
				string sSqlExPartSetValue;
				//處理包含關係
				GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlExPartSetValue);
				// The match object yields conditions such as TL001='A' joined by " and ". An empty
				// result means no field was set.
				if (sSqlExPartSetValue != null && sSqlExPartSetValue.Length > 0)
				{
					bIsManipulationRealColInfo = true;
					sSqlEx += sSqlExPartSetValue;
				}
				string sExcuteSqlEx;
				//處理排斥關係
				GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sExcuteSqlEx, true);
				// " and " is inserted only when match conditions exist. Match TL001 "A" with
				// exclusion TL002 "B" gives TL001='A' and TL002!='B', and an exclusion alone gives
				// just TL002!='B'.
				if (sExcuteSqlEx != null && sExcuteSqlEx.Length > 0)
					sSqlEx += (bIsManipulationRealColInfo ? @" and " : @"") + sExcuteSqlEx;

				// When both objects are null or empty, sSqlEx stays empty and the query returns up
				// to 5000 unfiltered rows.
				bRet = QueryAllTableInfosEx(sSqlEx, out nOleDbStatus, out queueUIDTLTableValues);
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
		/// <param name="queueUIDTLTableValues">此Table結構的集合容器</param>
		internal static void GenerateRowValuesToUIDTLContainer(
			ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues
			, out ConcurrentQueue<UIDTLTableValue> queueUIDTLTableValues)
		{
			// The queue stays null when there are no input rows. A null input is reported as an
			// exception and also leaves it null.
			queueUIDTLTableValues = null;
			try
			{
				var sColName = string.Empty;
				// Each input row becomes exactly one UIDTLTableValue, and it is added even if none
				// of its columns matched.
				foreach (var oneRow in queueTableOneRowValues)
				{
					var objUIDTLValue = new UIDTLTableValue();
					foreach (var kvColNameRowValue in oneRow._dicOneRowValues)
					{
						// Column names are matched ignoring case, so "tl001" fills the TL001
						// field. Columns with no matching name are skipped.
						sColName = kvColNameRowValue.Key;
						// The per-column try block lets one failing column be reported while the
						// rest of the row is still filled in.
						try
						{
							//處理自定義欄位
							if (string.Compare(sColName, UIDTLTableValue._sNUMID
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sNUMIDValue = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL001
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL001Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL002
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL002Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL003
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL003Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL004
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL004Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL005
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL005Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL006
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL006Value = kvColNameRowValue.Value;
							else if (string.Compare(sColName, UIDTLTableValue._sTL007
								, StringComparison.OrdinalIgnoreCase) == 0)
								objUIDTLValue._sTL007Value = kvColNameRowValue.Value;
						}
						catch (Exception ex)
						{
							ExceptionHelper.ExceptionParser(false, ref ex, true);
						}
					}
					// The queue is created on the first row, so the output is null rather than
					// empty when there are no rows.
					if (queueUIDTLTableValues == null)
						//初始化
						queueUIDTLTableValues = new ConcurrentQueue<UIDTLTableValue>();
					queueUIDTLTableValues.Enqueue(objUIDTLValue);
				}
			}
			catch (Exception ex)
			{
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
		internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref UIDTLTableValue
		objQueryDepends
		, out string sSqlEx, bool bIsDenyDepend = false)
		{
			// An empty result means the object was null or none of its fields were non-empty.
			sSqlEx = string.Empty;
			try
			{
				if (objQueryDepends == null)
					return;

				// A comma joins the parts of an update set list, and " and " joins where
				// conditions. A deny call compares with "!=" instead of "=".
				var sConditionJoiner = bIsUpdateSetPartSql ? @"," : @" and ";
				var sInsertExOper = bIsDenyDepend ? @"!='" : @"='";

				//---使用者自定義欄位---
				//NUMID
				if (objQueryDepends._sNUMIDValue != null && objQueryDepends._sNUMIDValue.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					// A single space stands for "match an empty value": it becomes NUMID='' and is
					// also written back into the object.
					if (objQueryDepends._sNUMIDValue == @" ")
						objQueryDepends._sNUMIDValue = @"";
					// Single quotes in the value are doubled so it stays within one quoted
					// literal. O'Neil becomes NUMID='O''Neil'.
					sSqlEx += @"NUMID" + sInsertExOper + objQueryDepends._sNUMIDValue.Replace("'", "''") + @"'";
				}
				//TL001
				if (objQueryDepends._sTL001Value != null && objQueryDepends._sTL001Value.Length > 0)
				{
					// TL001 through TL007 follow the NUMID pattern: a joiner goes first when
					// earlier text exists, a single space becomes an empty string, and quotes are
					// doubled.
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL001Value == @" ")
						objQueryDepends._sTL001Value = @"";
					sSqlEx += @"TL001" + sInsertExOper + objQueryDepends._sTL001Value.Replace("'", "''") + @"'";
				}
				//TL002
				if (objQueryDepends._sTL002Value != null && objQueryDepends._sTL002Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL002Value == @" ")
						objQueryDepends._sTL002Value = @"";
					sSqlEx += @"TL002" + sInsertExOper + objQueryDepends._sTL002Value.Replace("'", "''") + @"'";
				}
				//TL003
				if (objQueryDepends._sTL003Value != null && objQueryDepends._sTL003Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL003Value == @" ")
						objQueryDepends._sTL003Value = @"";
					sSqlEx += @"TL003" + sInsertExOper + objQueryDepends._sTL003Value.Replace("'", "''") + @"'";
				}
				//TL004
				if (objQueryDepends._sTL004Value != null && objQueryDepends._sTL004Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL004Value == @" ")
						objQueryDepends._sTL004Value = @"";
					sSqlEx += @"TL004" + sInsertExOper + objQueryDepends._sTL004Value.Replace("'", "''") + @"'";
				}
				//TL005
				if (objQueryDepends._sTL005Value != null && objQueryDepends._sTL005Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL005Value == @" ")
						objQueryDepends._sTL005Value = @"";
					sSqlEx += @"TL005" + sInsertExOper + objQueryDepends._sTL005Value.Replace("'", "''") + @"'";
				}
				//TL006
				if (objQueryDepends._sTL006Value != null && objQueryDepends._sTL006Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL006Value == @" ")
						objQueryDepends._sTL006Value = @"";
					sSqlEx += @"TL006" + sInsertExOper + objQueryDepends._sTL006Value.Replace("'", "''") + @"'";
				}
				//TL007
				if (objQueryDepends._sTL007Value != null && objQueryDepends._sTL007Value.Length > 0)
				{
					if (sSqlEx != null && sSqlEx.Length > 0)
						sSqlEx += sConditionJoiner;
					if (objQueryDepends._sTL007Value == @" ")
						objQueryDepends._sTL007Value = @"";
					// TL007 is the last field. When it is the only field set, the result has no
					// leading joiner.
					sSqlEx += @"TL007" + sInsertExOper + objQueryDepends._sTL007Value.Replace("'", "''") + @"'";
				}
			}
			catch (Exception ex)
			{
				// After an exception, sSqlEx keeps the conditions built so far.
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
	}
}
