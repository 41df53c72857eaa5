/*
 * Records edits to a DataTable as a stack of HistoryRecord entries and undoes them newest first.
 * Callers report each change through the Log methods, and Undo pops the last record and reverses
 * it on the shared table. Each record stores only what its reversal needs: the row position and
 * old value for an update, the row for an insert, and a detached value copy plus position for a
 * delete. While an undo runs, logging is switched off.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;

namespace  HistoryManager
{
    public class DataTableHistoryManager
    {
        List<HistoryRecord> historyLog;
        DataTable sourceData;

        /// <summary>
        /// True only while Undo reverses a record, so that changes made by the undo itself, which
        /// can reach the Log methods through table events, are not stored as new history.
        /// </summary>
        bool undoMode = false;

        public DataTableHistoryManager(DataTable source)
        {
            historyLog = new List<HistoryRecord>();
            sourceData = source;
        }


        public void Undo()
        {
            // An empty log makes Undo do nothing.
            if (historyLog.Count == 0)
            {
                return;
            }
            else
            {
                undoMode = true;
                Debug.Write(this.historyLog.Count);
                // The newest record is removed before it is replayed, so each call undoes one
                // step.
                var current = this.historyLog[this.historyLog.Count - 1];
                this.historyLog.RemoveAt(this.historyLog.Count - 1);
                PerformUndoAction(current);
                Debug.Write("Again " + this.historyLog.Count);
                undoMode = false;
            }
           
        }

        void PerformUndoAction(HistoryRecord current)
        {
            switch (current.Action)
            {
                case HistoryAction.Delete:
                    sourceData.Rows.InsertAt((DataRow)current.DataItem, current.Index);
                    break;
                case HistoryAction.Add:
                    sourceData.Rows.Remove((DataRow)current.DataItem);
                    break;
                case HistoryAction.Update:
                    // Value holds the value from before the edit. For example, if row 5's "Name"
                    // went from "Name5" to "X", this writes "Name5" back into row 5.
                    sourceData.Rows[current.Index][current.Property] = current.Value;
                    break;
                default: break;
            }
        }

        private void LogAction(HistoryRecord record)
        {
            if (!undoMode)
            {
                historyLog.Add(record);
            }

        }

        public void LogUpdateAction(int index, string property, object originalValue)
        {
            HistoryRecord current = new HistoryRecord();

            current.Action = HistoryAction.Update;
            current.Index = index;
            current.Property = property;
            current.Value = originalValue;
            LogAction(current);
        }

        public void LogInsertAction(DataRow addedRow)
        {
            HistoryRecord current = new HistoryRecord();
            current.Action = HistoryAction.Add;
            current.DataItem = addedRow;
            LogAction(current);
        }

        public void LogDeleteAction(int index, DataRow deletedRow)
        {
            // NewRow gives a detached row with the table's schema. The values are copied from the
            // live row, so the caller must log before removing it.
            var copyRow = sourceData.NewRow();
            for (int i = 0; i < deletedRow.ItemArray.Length; i++)
            {
                copyRow[i] = deletedRow.ItemArray[i];
            }

            // Undo puts the copy back in place of the deleted row, so older records follow it.
            foreach (var record in historyLog)
            {
                if (record.DataItem == deletedRow)
                {
                    record.DataItem = copyRow;
                }
            }

            HistoryRecord current = new HistoryRecord();
            current.Action = HistoryAction.Delete;
            current.Index = index;
            current.DataItem = copyRow;
            LogAction(current);
        }
    }

    public class HistoryRecord
    {
        public int Index { get; set; }
        public object DataItem { get; set; }
        public string Property { get; set; }

        public object Value { get; set; }
        public HistoryAction Action { get; set; }
    }

    public enum HistoryAction
    {
        Delete,
        Add,
        Update
    }
}
