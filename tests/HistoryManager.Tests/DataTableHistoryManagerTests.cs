/*
 * Checks that DataTableHistoryManager's Undo reverses logged edits, deletes and inserts on a
 * three-row DataTable, newest first. Each helper changes the table and calls the matching Log
 * method the way the grid's handlers do, passing a table row index found with Rows.IndexOf. The
 * tests then call Undo and compare the table's rows against their state before the logged changes.
 */
using System.ComponentModel;
using System.Data;
using HistoryManager;
using Xunit;

namespace HistoryManager.Tests
{
    public class DataTableHistoryManagerTests
    {
        // The rows as Window1.LoadData makes them, fewer.
        static DataTable SampleData()
        {
            var sampleData = new DataTable();
            sampleData.Columns.Add(new DataColumn("Name"));
            sampleData.Columns.Add(new DataColumn("Age"));
            for (int i = 0; i < 3; i++)
            {
                var newRow = sampleData.NewRow();
                newRow["Name"] = "Name" + i;
                // Age has no DataType set, so it defaults to string and 20 + i is stored as "20",
                // "21", "22".
                newRow["Age"] = i + 20;
                sampleData.Rows.Add(newRow);
            }
            return sampleData;
        }

        // As Window1.ExampleGrid_CellEditEnded logs a committed edit.
        static void Edit(DataTable sampleData, DataTableHistoryManager historyManager, int index, string value)
        {
            // DefaultView order could differ from Rows order, so the view row is mapped back to
            // its table index with IndexOf before logging.
            DataRowView row = sampleData.DefaultView[index];
            // Read before the write, because the log needs the value to put back.
            object oldData = row["Name"];
            row["Name"] = value;
            historyManager.LogUpdateAction(sampleData.Rows.IndexOf(row.Row), "Name", oldData);
        }

        // As Window1.DeleteButton_Click logs and removes the selected row.
        static void Delete(DataTable sampleData, DataTableHistoryManager historyManager, int index)
        {
            DataRowView row = sampleData.DefaultView[index];
            // Logged before Remove, since afterwards IndexOf would return -1 for the detached row.
            historyManager.LogDeleteAction(sampleData.Rows.IndexOf(row.Row), row.Row);
            sampleData.Rows.Remove(row.Row);
        }

        static DataRow Add(DataTable sampleData, DataTableHistoryManager historyManager)
        {
            // Values fill the columns in order, so Name is "New" and Age is stored as "99".
            DataRow added = sampleData.Rows.Add("New", 99);
            historyManager.LogInsertAction(added);
            return added;
        }

        static string[] Names(DataTable sampleData)
        {
            var names = new string[sampleData.Rows.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = (string)sampleData.Rows[i]["Name"];
            }
            return names;
        }

        [Fact]
        public void EditThenUndoRestoresTheOldValue()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);
            Edit(sampleData, historyManager, 1, "Edited");

            historyManager.Undo();

            Assert.Equal("Name1", sampleData.Rows[1]["Name"]);
        }

        [Fact]
        public void DeleteThenUndoPutsAnEqualRowBackAtItsIndex()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);
            Delete(sampleData, historyManager, 1);
            // Name2 has moved up to index 1, showing that the delete took effect before Undo runs.
            Assert.Equal("Name2", sampleData.Rows[1]["Name"]);

            historyManager.Undo();

            Assert.Equal(3, sampleData.Rows.Count);
            // ItemArray holds "21" as a string because Age is a string column.
            Assert.Equal(new object[] { "Name1", "21" }, sampleData.Rows[1].ItemArray);
        }

        [Fact]
        public void AddThenUndoRemovesTheAddedRow()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);
            DataRow added = Add(sampleData, historyManager);

            historyManager.Undo();

            Assert.Equal(3, sampleData.Rows.Count);
            // -1 shows that the added row itself is gone, not just that some row was removed.
            Assert.Equal(-1, sampleData.Rows.IndexOf(added));
        }

        [Fact]
        public void AddDeleteThenUndoTwiceRemovesTheAddedRow()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);
            Add(sampleData, historyManager);
            // Index 3 is the row added just before, the last one in the unsorted view.
            Delete(sampleData, historyManager, 3);

            historyManager.Undo();
            // The first Undo reverses the newest action, the delete, so "New" returns at index 3.
            Assert.Equal(new[] { "Name0", "Name1", "Name2", "New" }, Names(sampleData));
            historyManager.Undo();
            Assert.Equal(new[] { "Name0", "Name1", "Name2" }, Names(sampleData));
        }

        [Fact]
        public void UndoWithNothingLoggedDoesNothing()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);

            // With an empty history, Undo must neither throw nor touch any row.
            historyManager.Undo();

            Assert.Equal(3, sampleData.Rows.Count);
            Assert.Equal("Name0", sampleData.Rows[0]["Name"]);
        }

        [Fact]
        public void UndoGoesBackNewestFirst()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);
            Edit(sampleData, historyManager, 0, "Edited");
            Delete(sampleData, historyManager, 2);
            Add(sampleData, historyManager);

            historyManager.Undo();
            // Trace: the edit makes Edited, Name1, Name2; the delete leaves Edited, Name1; the add
            // appends New. Undo then removes New, restores Name2 at index 2, and restores Name0.
            Assert.Equal(new[] { "Edited", "Name1" }, Names(sampleData));
            historyManager.Undo();
            Assert.Equal(new[] { "Edited", "Name1", "Name2" }, Names(sampleData));
            historyManager.Undo();
            Assert.Equal(new[] { "Name0", "Name1", "Name2" }, Names(sampleData));
        }

        [Fact]
        public void WhatAnUndoChangesIsNotLogged()
        {
            var sampleData = SampleData();
            var historyManager = new DataTableHistoryManager(sampleData);
            // Logs each ItemAdded, as Window1.DefaultView_ListChanged does.
            sampleData.DefaultView.ListChanged += (sender, e) =>
            {
                if (e.ListChangedType == ListChangedType.ItemAdded)
                {
                    historyManager.LogInsertAction(sampleData.DefaultView[e.NewIndex].Row);
                }
            };
            Delete(sampleData, historyManager, 1);

            historyManager.Undo();
            // If the re-add had been logged, this second Undo would remove the restored row; the
            // assert expects the table to stay as it was.
            historyManager.Undo();

            Assert.Equal(new[] { "Name0", "Name1", "Name2" }, Names(sampleData));
        }
    }
}
