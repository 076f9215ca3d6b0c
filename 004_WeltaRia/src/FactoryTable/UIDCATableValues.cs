/*
 * Defines how UIDCA table rows take part in CSV import and export. UIDCATableValues is a typed
 * container of UIDCATableValue rows built on BaseTableValues. UIDCAImportBasicTableDatas maps one
 * CSV row to named string columns through CsvHelper Name attributes. GetAllCSVImportHeaders lists
 * those same headers for filtering an import. CopyDatas fills one row object from a database
 * value, adding the CA003 prefix when it is absent.
 */
#region using

using System;
using System.Collections.Concurrent;
using CsvHelper.Configuration.Attributes;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;
using WeltaRia.Defines;

#endregion

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// uidca表的数据值容器
    /// </summary>
    public class UIDCATableValues
        : BaseTableValues<UIDCATableValue>
    {
    }

    /// <summary>
    /// 基础表数据导入时，CSV数据解析
    /// </summary>
    public class UIDCAImportBasicTableDatas
    {
        #region Field

        /// <summary>
        /// Prefix that CopyDatas makes sure CA003 carries in the CSV form.
        /// </summary>
        public const string _sCA003Head = @"u=";
        
        #endregion

        #region Property

        /// <summary>
        /// Every property is a string, and its Name attribute is the exact CSV header CsvHelper
        /// matches. Each header also appears in GetAllCSVImportHeaders, so a new column must be
        /// added in both places.
        /// </summary>
        [Name("CA002")]
        public string CA002
        {
            get;
            set;
        }

        [Name("modelname")]
        public string modelname
        {
            get;
            set;
        }

        [Name("oemcode")]
        public string oemcode
        {
            get;
            set;
        }

        [Name("horcur")]
        public string horcur
        {
            get;
            set;
        }

        [Name("vercur")]
        public string vercur
        {
            get;
            set;
        }

        [Name("hormiddle")]
        public string hormiddle
        {
            get;
            set;
        }

        [Name("hormax")]
        public string hormax
        {
            get;
            set;
        }

        [Name("vermiddle")]
        public string vermiddle
        {
            get;
            set;
        }

        [Name("verdown")]
        public string verdown
        {
            get;
            set;
        }

        [Name("vermost")]
        public string vermost
        {
            get;
            set;
        }

        [Name("horstate")]
        public string horstate
        {
            get;
            set;
        }

        [Name("verstate")]
        public string verstate
        {
            get;
            set;
        }

        [Name("CA003")]
        public string CA003
        {
            get;
            set;
        }

        [Name("dayPowerValue")]
        public string dayPowerValue
        {
            get;
            set;
        }

        [Name("CA004")]
        public string CA004
        {
            get;
            set;
        }

        [Name("CA005")]
        public string CA005
        {
            get;
            set;
        }

        [Name("CA006")]
        public string CA006
        {
            get;
            set;
        }

        [Name("CA007")]
        public string CA007
        {
            get;
            set;
        }
        #endregion

        #region Method


        /// <summary>
        /// 获取CSV文件导入时，所有需要的头筛选
        /// </summary>
        /// <param name="queueAllCSVImportHeaders"></param>
        /// <returns></returns>
        public static bool GetAllCSVImportHeaders(out ConcurrentQueue<string> queueAllCSVImportHeaders)
        {
            queueAllCSVImportHeaders = null;
            try
            {
                // Headers are queued in the same order the properties are declared, 18 in all; a
                // new queue is created on every call.
                queueAllCSVImportHeaders = new ConcurrentQueue<string>();
                queueAllCSVImportHeaders.Enqueue(@"CA002");
                queueAllCSVImportHeaders.Enqueue(@"modelname");
                queueAllCSVImportHeaders.Enqueue(@"oemcode");
                queueAllCSVImportHeaders.Enqueue(@"horcur");
                queueAllCSVImportHeaders.Enqueue(@"vercur");
                queueAllCSVImportHeaders.Enqueue(@"hormiddle");
                queueAllCSVImportHeaders.Enqueue(@"hormax");
                queueAllCSVImportHeaders.Enqueue(@"vermiddle");
                queueAllCSVImportHeaders.Enqueue(@"verdown");
                queueAllCSVImportHeaders.Enqueue(@"vermost");
                queueAllCSVImportHeaders.Enqueue(@"horstate");
                queueAllCSVImportHeaders.Enqueue(@"verstate");
                queueAllCSVImportHeaders.Enqueue(@"CA003");
                queueAllCSVImportHeaders.Enqueue(@"dayPowerValue");
                queueAllCSVImportHeaders.Enqueue("CA004");
                queueAllCSVImportHeaders.Enqueue("CA005");
                queueAllCSVImportHeaders.Enqueue("CA006");
                queueAllCSVImportHeaders.Enqueue("CA007");
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return false;
        }

        /// <summary>
        /// 从数据库的值结构体，拷贝数据
        /// </summary>
        /// <param name="objUIDCATableValue"></param>
        public void CopyDatas(ref UIDCATableValue objUIDCATableValue)
        {
            // Copies each field as is, except CA003. If an exception stops this partway, the
            // fields copied before it keep their new values.
            try
            {
                CA002 = objUIDCATableValue._sCA002Value;
                modelname = objUIDCATableValue._smodelnameValue;
                oemcode = objUIDCATableValue._soemcodeValue;
                horcur = objUIDCATableValue._shorcurValue;
                vercur = objUIDCATableValue._svercurValue;
                hormiddle = objUIDCATableValue._shormiddleValue;
                hormax = objUIDCATableValue._shormaxValue;
                vermiddle = objUIDCATableValue._svermiddleValue;
                verdown = objUIDCATableValue._sverdownValue;
                vermost = objUIDCATableValue._svermostValue;
                horstate = objUIDCATableValue._shorstateValue;
                verstate = objUIDCATableValue._sverstateValue;
                dayPowerValue = objUIDCATableValue._sdayPowerValueValue;
                CA004 = objUIDCATableValue._sCA004Value;
                CA005 = objUIDCATableValue._sCA005Value;
                CA006 = objUIDCATableValue._sCA006Value;
                CA007 = objUIDCATableValue._sCA007Value;

                // CA003 gains the "u=" prefix only when it does not already contain it anywhere:
                // "123" becomes "u=123", and "u=123" stays the same. A null CA003 value throws
                // here, which is caught, so CA003 keeps its old value while every other field has
                // already been copied.
                CA003 = false == objUIDCATableValue._sCA003Value.Contains(_sCA003Head)
                    ? _sCA003Head + objUIDCATableValue._sCA003Value
                    : objUIDCATableValue._sCA003Value;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
