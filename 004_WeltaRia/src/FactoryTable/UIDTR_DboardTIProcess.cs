using System.Collections.Concurrent;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.DataInterface;
using WeltaRia.Defines;
using Newtonsoft.Json;

namespace WeltaRia.FactoryTable
{
	/// <summary>
	///     狙擊目標: Get多個UIDTRTableValue在熱抽Codes
	/// </summary>
	public class UIDTRTableValues : BaseTableValues<UIDTRTableValue>
	{
	}

	/// <summary>
	///     委外發料單明細檔 - UIDTRTable的欄位
	/// </summary>
	public class UIDTRTableValue
	{
		#region 使用者自定欄位(名稱)

		/// <summary>
		///     使用者自定欄位：發料單號
		///     TR001 VARCHAR(16)
		///     Default = ' '  Required
		/// </summary>
		public const string _sTR001 = @"TR001";

		/// <summary>
		///     使用者自定欄位：項次
		///     TR002 SMALLINT
		///     Required
		/// </summary>
		public const string _sTR002 = @"TR002";

		/// <summary>
		///     使用者自定欄位：料號
		///     TR003 VARCHAR(30)
		///     Default = ' ' Required
		/// </summary>
		public const string _sTR003 = @"TR003";

		/// <summary>
		///     使用者自定欄位：尾碼
		///     TR004 VARCHAR(15)
		///     Default = ' ' Required
		/// </summary>
		public const string _sTR004 = @"TR004";

		/// <summary>
		///     使用者自定欄位：數量
		///     TR005 SMALLINT
		///     Default = ' ' Required
		/// </summary>
		public const string _sTR005 = @"TR005";

		/// <summary>
		///     使用者自定欄位：庫別
		///     TR006 VARCHAR(15)
		///     Default = ' ' Required
		/// </summary>
		public const string _sTR006 = @"TR006";

		/// <summary>
		///     使用者自定欄位：儲位
		///     TR007 VARCHAR(15)
		///     Default = ' ' Required
		/// </summary>
		public const string _sTR007 = @"TR007";

		/// <summary>
		///     使用者自定欄位：批號
		///     TR008 VARCHAR(20)
		///     Required
		/// </summary>
		public const string _sTR008 = @"TR008";

		/// <summary>
		///     使用者自定欄位：實際發料時間
		///     TR009 VARCHAR(20)
		///     Default = ' ' Required
		/// </summary>
		public const string _sTR009 = @"TR009";

		#endregion

		#region 使用者自定欄位(值)

		/// <summary>
		///     使用者自定欄位：發料單號
		///     TR001 VARCHAR(16)
		///     Default = ' '  Required
		/// </summary>
		[JsonProperty(_sTR001)]
		public string _sTR001Value { get; set; }

		/// <summary>
		///     使用者自定欄位：項次
		///     TR002 SMALLINT
		///     Required
		/// </summary>
		[JsonProperty(_sTR002)]
		public string _sTR002Value { get; set; }

		/// <summary>
		///     使用者自定欄位：料號
		///     TR003 VARCHAR(30)
		///     Default = ' ' Required
		/// </summary>
		[JsonProperty(_sTR003)]
		public string _sTR003Value { get; set; }

		/// <summary>
		///     使用者自定欄位：尾碼
		///     TR004 VARCHAR(15)
		///     Default = ' ' Required
		/// </summary>
		[JsonProperty(_sTR004)]
		public string _sTR004Value { get; set; }

		/// <summary>
		///     使用者自定欄位：數量
		///     TR005 SMALLINT
		///     Default = ' ' Required
		/// </summary>
		[JsonProperty(_sTR005)]
		public string _sTR005Value { get; set; }

		/// <summary>
		///     使用者自定欄位：庫別
		///     TR006 VARCHAR(15)
		///     Default = ' ' Required
		/// </summary>
		[JsonProperty(_sTR006)]
		public string _sTR006Value { get; set; }

		/// <summary>
		///     使用者自定欄位：儲位
		///     TR007 VARCHAR(15)
		///     Default = ' ' Required
		/// </summary>
		[JsonProperty(_sTR007)]
		public string _sTR007Value { get; set; }

		/// <summary>
		///     使用者自定欄位：批號
		///     TR008 VARCHAR(20)
		///     Required
		/// </summary>
		[JsonProperty(_sTR008)]
		public string _sTR008Value { get; set; }

		/// <summary>
		///     使用者自定欄位：實際發料時間
		///     TR009 VARCHAR(20)
		///     Default = ' ' Required
		/// </summary>
		[JsonProperty(_sTR009)]
		public string _sTR009Value { get; set; }

		#endregion
	}
}
