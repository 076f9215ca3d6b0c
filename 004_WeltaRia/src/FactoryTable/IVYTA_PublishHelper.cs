/*
 * Turns rows read from the IVYTA table, each a set of column-name/value pairs, into
 * IVYTATableValue records by comparing every column name with the column-name constants of
 * IVYTATableValue and copying the value into the matching field. One static method does all the
 * work and keeps no state between calls. The input queue is only enumerated and never reassigned,
 * and the results come back as a new queue through the out parameter.
 */
using System;
using System.Collections.Concurrent;
using CynoNia.Model.Wins;
using WeltaRia.DatabaseHelper;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// IVYTA (production batch) table helper
    /// </summary>
    public class IVYTA_PublishHelper
    {
        #region Method
        /// <summary>
        /// Turns the rows read from the IVYTA table into records. Column names are matched ignoring
        /// case, unknown columns are skipped, and the output queue stays null when there is no row.
        /// </summary>
        internal static void GenerateRowValuesToIVYTAContainer(ref ConcurrentQueue<TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<IVYTATableValue> queueIVYTATableValues)
        {
            // Set first so the out value is defined on every exit path, including the outer catch;
            // a null input queue makes the foreach throw, which lands in the outer catch and
            // leaves this null.
            queueIVYTATableValues = null;
            try
            {
                string sKeyV = string.Empty;
                foreach (TableOneRowValue objTableOneRowValue in queueTableOneRowValues)
                {
                    IVYTATableValue objIVYTATableValue = new IVYTATableValue();
                    foreach (var kvpKeyValue in objTableOneRowValue._dicOneRowValues)
                    {
                        sKeyV = kvpKeyValue.Key;
                        // The try sits inside the column loop so that an exception on one column
                        // is logged and the remaining columns of the same row are still read.
                        try
                        {
                            // Each match ends with continue, so a column fills at most one field:
                            // the first constant in this order that it equals. A key that differs
                            // from _sTA005 only in letter case goes to _sTA005Value. If two
                            // columns of one row match the same constant, the later one overwrites
                            // the earlier value.
                            if (string.Compare(sKeyV, IVYTATableValue._sTA001, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sTA001Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sTA002, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sTA002Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sTA005, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sTA005Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sTA007, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sTA007Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sTA009, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sTA009Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV001, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV001Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV002, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV002Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV003, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV003Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV004, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV004Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV005, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV005Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV006, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV006Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV007, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV007Value = kvpKeyValue.Value;
                                continue;
                            }
                            if (string.Compare(sKeyV, IVYTATableValue._sIV008, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objIVYTATableValue._sIV008Value = kvpKeyValue.Value;
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }
                    }
                    // Created on the first row only, so a queue exists as soon as one row has been
                    // seen. A row whose columns all failed or matched nothing is still enqueued,
                    // with its fields as the IVYTATableValue constructor left them.
                    if (queueIVYTATableValues == null)
                    {
                        queueIVYTATableValues = new ConcurrentQueue<IVYTATableValue>();
                    }
                    queueIVYTATableValues.Enqueue(objIVYTATableValue);
                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-column catch stops the loop, for example a null
                // input queue; records enqueued before that point stay in the out queue.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
