/*
 * Builds SQL text from column names and values. GenerateExcuteSQLFromTableColumnValue adds one
 * clause per call, either a WHERE condition or a SET assignment, onto a shared string. It also
 * records the column and its value in a dictionary that GenerateInsertSQL later turns into an
 * INSERT statement. Callers therefore run the first method once for each column, keeping the same
 * string and dictionary, and then call GenerateInsertSQL with that dictionary.
 */
using CynoNia.Model.WinApi;
using WeltaRia.DatabaseHelper;
using System;
using System.Collections.Generic;

namespace WeltaRia.DataInterface
{
    internal class DataHelper
    {
        //SQL string's value won't change.
        public static bool GenerateExcuteSQLFromTableColumnValue(bool bIsUpdateSetPartSql, bool bIsDenyDepend, string sTableColumnName, string sTableColumnValue,
                                                                         ref string sSqlEx,
                                                                         bool bCanAddColumnForInsertAtEmpty, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly)
        {
            // Returns true only when a clause was appended. An empty value or a null dictionary
            // returns false and leaves sSqlEx unchanged.
            bool bRunValue = false;
            try
            {
                if (StringHelper.IsEmpty(in sTableColumnValue) || listColumnNameValueMapForInsertUsageOnly == null)
                {
                    return bRunValue;
                }

                // A single space stands for an explicit empty value, so it becomes "" and produces
                // the clause col='' instead of being skipped.
                if (sTableColumnValue == " ")
                {
                    sTableColumnValue = "";//cause can't insert into _by_Allow_Empty_Value_1.
                }

                bool isEmptyValue = StringHelper.IsEmpty(in sTableColumnValue);
                string sConditionJoiner = bIsUpdateSetPartSql ? "," : " and ";

                bool isLike = false;
                string sCompareOperator = string.Empty;
                // A prefix LIKE match is used only for a non-empty TA005 value with no '@', in a
                // WHERE clause, when not negated. For example, TA005 = abc gives "TA005 like
                // 'abc%'".
                if (!isEmptyValue && !bIsDenyDepend && !bIsUpdateSetPartSql && sTableColumnName == "TA005" && !sTableColumnValue.Contains("@"))
                {
                    isLike = true;
                    sCompareOperator = " like '";
                }
                else
                {
                    sCompareOperator = bIsDenyDepend ? "!='" : "='";
                }

                // The joiner goes in only when earlier clauses exist. For example, "X='1'"
                // followed by TA001 = O'Neil in WHERE mode gives "X='1' and TA001='O''Neil'".
                if (sSqlEx != null && sSqlEx.Length > 0)
                {
                    sSqlEx += sConditionJoiner;
                }

                string sValueEnd = isLike && !isEmptyValue ? "%'" : "'";
                // Single quotes in the value are doubled. The column name is inserted as given.
                sSqlEx += sTableColumnName + sCompareOperator + sTableColumnValue.Replace("'", "''") + sValueEnd;

                bRunValue = true;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    // The condition reduces to "can add at empty, or a clause was appended". So
                    // with bCanAddColumnForInsertAtEmpty set, an empty value is recorded for the
                    // insert even though no clause was written.
                    if ((!bCanAddColumnForInsertAtEmpty && bRunValue != false) || bCanAddColumnForInsertAtEmpty)
                    {
                        // The first value recorded for a column wins, and later calls with the
                        // same name leave it unchanged. The stored value is the one after the
                        // space-to-empty change, not yet escaped.
                        if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey(sTableColumnName))
                        {
                            ColumnNameNValue objColumnNameValue = new ColumnNameNValue();
                            objColumnNameValue.Name = sTableColumnName;
                            objColumnNameValue.Value = sTableColumnValue;
                            listColumnNameValueMapForInsertUsageOnly.Add(sTableColumnName, objColumnNameValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }

            return bRunValue;
        }

        /// <summary>
        /// Turns the recorded columns into one INSERT statement. A null or empty dictionary returns
        /// false and leaves sDstSql empty.
        /// </summary>
        public static bool GenerateInsertSQL(string sTableName, ref Dictionary<string, ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly,
                                            out string sDstSql)
        {
            bool bRunValue = false;
            sDstSql = string.Empty;
            try
            {
                if (listColumnNameValueMapForInsertUsageOnly == null || listColumnNameValueMapForInsertUsageOnly.Count <= 0)
                {
                    return bRunValue;
                }

                sDstSql = "insert into " + sTableName;
                string sColumns = " (";
                string sValues = " values (";
                int idx = 0;
                // Columns and values follow the dictionary's enumeration order. For example,
                // entries A=1 and B=x'y give "insert into T (A,B) values ('1','x''y');".
                foreach (KeyValuePair<string, ColumnNameNValue> keyValuePair in listColumnNameValueMapForInsertUsageOnly)
                {
                    if (idx++ > 0)
                    {
                        sColumns += ",";
                        sValues += ",";
                    }

                    sColumns += keyValuePair.Value.Name;
                    // A null value is written as '', and quotes are doubled here because the
                    // dictionary holds unescaped text.
                    sValues += "'" + (keyValuePair.Value.Value ?? string.Empty).Replace("'", "''") + "'";
                }
                sColumns += ")";
                sValues += ");";
                sDstSql += sColumns + sValues;

                bRunValue = true;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRunValue;
        }
    }
}
