/*
 * Wraps a batch of records of any type T with a record count and an explanation text, and converts
 * that wrapper to and from JSON with Newtonsoft.Json. The serialize overloads form a chain: a
 * single instance becomes a one-item queue, the queue is copied into a wrapper, and the wrapper is
 * turned into text. That text is Base64 when an agent service calls, and plain JSON otherwise. The
 * deserialize overloads run the other way, from text to wrapper and then to a queue plus the
 * explanation. No method throws: exceptions go to ExceptionHelper.ExceptionParser, and the bool
 * result says whether the out values can be used.
 */
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace WeltaRia.Defines
{
    public class BaseTableValues<T>
    {
        /// <summary>
        /// Set from the source queue's size when serializing. The wrapper overload refuses Count
        /// &lt;= 0, so an empty batch never produces JSON. When deserializing, the value is taken
        /// from the JSON as-is and is not checked against Values.
        /// </summary>
        [JsonProperty("Count")]
        public int Count { get; set; } = 0; //记录集标记数

        [JsonProperty("Explain")]
        public string Explain { get; set; }//注释

        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft uses the property name "Values". It starts
        /// as an empty list so the serializer can call Add without a null check.
        /// </summary>
        public List<T> Values { get; set; } = new List<T>();//对应数据库中列的值

        //序列化：转为JSON数据格式,sExplain不用提供
        //true:ParseTablesToJsonContent成功，false：失败
        public static bool ParseTablesToJsonContent(Boolean bIsCalledByAgentService, string sExplain, ref T objTInstance, out string sJsonContent)
        {
            bool bRetValue = false;
            sJsonContent = string.Empty;

            try
            {
                //检测参数的有效性
                if (null == objTInstance) return bRetValue;
                // Wrapping the one object in a queue lets it reuse the queue overload, so the
                // resulting JSON has Count 1 and a Values array of one item.
                ConcurrentQueue<T> queueTableValues = new ConcurrentQueue<T>();
                queueTableValues.Enqueue(objTInstance);

                //解析数据到JS
                bRetValue = ParseTablesToJsonContent(bIsCalledByAgentService, sExplain, ref queueTableValues, out sJsonContent);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRetValue;
        }

        //序列化：转为JSON数据格式,sExplain不用提供
        //true:ParseTablesToJsonContent成功，false：失败
        public static bool ParseTablesToJsonContent(Boolean bIsCalledByAgentService, string sExplain, ref ConcurrentQueue<T> queueTableValues, out string sJsonContent)
        {
            bool bRetValue = false;
            sJsonContent = string.Empty;

            try
            {
                //检测参数的有效性
                if (null == queueTableValues || queueTableValues.Count <= 0) return bRetValue;
                // Whatever StringHelper.IsEmpty reports as empty is replaced by string.Empty, so
                // Explain is written as "" instead of an unset value.
                if (StringHelper.IsEmpty(ref sExplain)) sExplain = string.Empty;

                //组装数据成JSON的类型
                BaseTableValues<T> objBaseTableValues = new BaseTableValues<T>();
                // Count records the queue size at this point. The queue is only enumerated, never
                // dequeued, so the caller's queue is left intact.
                objBaseTableValues.Count = queueTableValues.Count;
                objBaseTableValues.Explain = sExplain;
                foreach (T tItemValue in queueTableValues)
                {
                    objBaseTableValues.Values.Add(tItemValue);
                }

                //解析数据至JS
                bRetValue = ParseTablesToJsonContent(bIsCalledByAgentService, ref objBaseTableValues, out sJsonContent);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRetValue;
        }

        //序列化：转为JSON数据格式
        //true:ParseTablesToJsonContent成功，false：失败
        public static bool ParseTablesToJsonContent(Boolean bIsCalledByAgentService, ref BaseTableValues<T> objBaseTableValues, out string sJsonContent)
        {
            bool bRetValue = false;
            sJsonContent = string.Empty;

            try
            {
                //检测参数的有效性
                if (null == objBaseTableValues || objBaseTableValues.Count <= 0) return bRetValue;

                //将数据解析成JSON格式
                String sJsonTmpContent = JsonConvert.SerializeObject(objBaseTableValues);
                // The JSON is turned into Encoding.Default bytes. The agent path passes those
                // bytes to StringHelper.ToBase64String, and every other caller gets them decoded
                // back with the same encoding.
                byte[] byJsonTmpContent = Encoding.Default.GetBytes(sJsonTmpContent);
                sJsonContent = bIsCalledByAgentService ? StringHelper.ToBase64String(byJsonTmpContent) : Encoding.Default.GetString(byJsonTmpContent);
                bRetValue = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRetValue;
        }

        //反序列化：传入JSON内容，返回数据记录集
        //true:ParseJsonContentToTables成功，false：失败
        public static bool ParseJsonContentToTables(ref string sJsonContent, out BaseTableValues<T> objBaseTableValues)
        {
            bool bRetValue = false;
            objBaseTableValues = null;

            try
            {
                //检测参数的有效性
                if (StringHelper.IsEmpty(ref sJsonContent)) return bRetValue;

                //将Json解析成有效数据
                objBaseTableValues = JsonConvert.DeserializeObject<BaseTableValues<T>>(sJsonContent);
                // A JSON literal such as null deserializes to a null object, and that is reported
                // as failure.
                if (null == objBaseTableValues) return bRetValue;

                bRetValue = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRetValue;
        }

        //反序列化：传入JSON内容，返回数据记录集
        //true:ParseJsonContentToTables成功，false：失败
        public static bool ParseJsonContentToTables(ref string sJsonContent, out ConcurrentQueue<T> queueTableValues, out string sExplain)
        {
            bool bRetValue = false;
            queueTableValues = null;
            sExplain = string.Empty;

            try
            {
                //检测参数的有效性
                BaseTableValues<T> objBaseTableValues = null;
                // Delegates to the wrapper overload. On failure the queue stays null and the
                // explanation stays empty.
                if (!ParseJsonContentToTables(ref sJsonContent, out objBaseTableValues)) return bRetValue;

                //将Json解析成有效数据
                sExplain = objBaseTableValues.Explain;
                // The out queue was set to null at the top, so a fresh queue is created on every
                // successful parse.
                if (null == queueTableValues) queueTableValues = new ConcurrentQueue<T>();
                // Items are enqueued in list order, so the queue keeps the serialized order. The
                // Count read from the JSON plays no part here.
                foreach(T tItemValue in objBaseTableValues.Values)
                {
                    queueTableValues.Enqueue(tItemValue);
                }

                bRetValue = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRetValue;
        }
    }
}
