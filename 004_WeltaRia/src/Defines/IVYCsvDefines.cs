/*
 * Defines two row shapes for CsvHelper. Each property is bound to a column through a Name
 * attribute carrying the Chinese header text, so columns are matched by header text and not by
 * property name. IVYTACsvHeaderValue has 13 string columns. UIDTACsvHeaderValue has 30, with
 * properties named TA001 to TA030. Both classes use the same header texts for SN, MAC, UID, work
 * order and model, which lets the same sheet headers map onto either shape.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using System;

namespace WeltaRia.Defines
{
    //自建主板行数据信息类
    public class IVYTACsvHeaderValue
    {
        //表头对应数据信息
        [Name("SN号")]
        public String SN { get; set; }

        /// <summary>
        /// The header string must match the CSV header exactly, character for character, for
        /// CsvHelper to bind this column.
        /// </summary>
        [Name("MAC地址")]
        public String MAC { get; set; }

        [Name("UID")]
        public String UID { get; set; }

        /// <summary>
        /// Shares its property name and header with UIDTACsvHeaderValue.TA007, and TA009 below does
        /// the same, so work order and model line up between the two shapes.
        /// </summary>
        [Name("工单号")]
        public String TA007 { get; set; }

        [Name("机型")]
        public String TA009 { get; set; }

        /// <summary>
        /// IV001 to IV008 take the batch, batch time and six reserved columns, in that order.
        /// </summary>
        [Name("生产批次")]
        public String IV001 { get; set; }

        [Name("批次时间")]
        public String IV002 { get; set; }

        [Name("预留字段1")]
        public String IV003 { get; set; }

        [Name("预留字段2")]
        public String IV004 { get; set; }

        [Name("预留字段3")]
        public String IV005 { get; set; }

        [Name("预留字段4")]
        public String IV006 { get; set; }

        [Name("预留字段5")]
        public String IV007 { get; set; }

        [Name("预留字段6")]
        public String IV008 { get; set; }
    }

    /// <summary>
    /// Thirty string columns. Most headers are descriptive, but TA016 to TA020 and TA025 to TA030
    /// use their own property names as header text.
    /// </summary>
    public class UIDTACsvHeaderValue
    {
        //表头对应数据信息
        [Name("SN号")]
        public String TA001 { get; set; }

        [Name("MAC地址")]
        public String TA002 { get; set; }

        [Name("DDNS用户名")]
        public String TA003 { get; set; }

        [Name("DDNS密码")]
        public String TA004 { get; set; }

        /// <summary>
        /// The "UID" header maps to TA005 here but to the UID property in IVYTACsvHeaderValue.
        /// </summary>
        [Name("UID")]
        public String TA005 { get; set; }

        [Name("二维码信息")]
        public String TA006 { get; set; }

        [Name("工单号")]
        public String TA007 { get; set; }

        [Name("DDNS域名")]
        public String TA008 { get; set; }

        [Name("机型")]
        public String TA009 { get; set; }

        [Name("预留字段")]
        public String TA010 { get; set; }

        [Name("贴纸烧录状态")]
        public String TA011 { get; set; }

        [Name("操作时间")]
        public String TA012 { get; set; }

        [Name("UID是国外还是国内")]
        public String TA013 { get; set; }

        [Name("PC的MAC地址")]
        public String TA014 { get; set; }

        [Name("License信息")]
        public String TA015 { get; set; }

        [Name("TA016")]
        public String TA016 { get; set; }

        [Name("TA017")]
        public String TA017 { get; set; }

        [Name("TA018")]
        public String TA018 { get; set; }

        [Name("TA019")]
        public String TA019 { get; set; }

        [Name("TA020")]
        public String TA020 { get; set; }

        /// <summary>
        /// The "UUID" header is a separate column from "UID" and binds to TA021.
        /// </summary>
        [Name("UUID")]
        public String TA021 { get; set; }

        [Name("测试时间")]
        public String TA022 { get; set; }

        [Name("测试结果")]
        public String TA023 { get; set; }

        [Name("生产模型序号")]
        public String TA024 { get; set; }

        [Name("TA025")]
        public String TA025 { get; set; }

        [Name("TA026")]
        public String TA026 { get; set; }

        [Name("TA027")]
        public String TA027 { get; set; }

        [Name("TA028")]
        public String TA028 { get; set; }

        [Name("TA029")]
        public String TA029 { get; set; }

        [Name("TA030")]
        public String TA030 { get; set; }
    }
}
