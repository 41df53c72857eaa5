/*
 * Shows a two-column table of one million generated rows in ExampleGrid through the table's
 * DefaultView and offers undo for cell edits, inserts and deletes. Cell edits are logged from the
 * grid's edit event, inserts from the view's ListChanged event and deletes from the Delete button
 * before the row is removed. The Undo button hands off to the shared DataTableHistoryManager and
 * then makes the grid re-measure.
 */
using System;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace HistoryManager
{
    public partial class Window1 : Window
    {
        DataTable sampleData;
        DataTableHistoryManager historyManager;

        public Window1()
        {
            InitializeComponent();
            LoadData();
            // The history manager is built after LoadData, so the generated rows, added before the
            // ListChanged handler is attached, never enter the history.
            historyManager = new DataTableHistoryManager(sampleData);
        }

        private void ExampleGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this.ExampleGrid.ItemsSource = sampleData.DefaultView;
        }

        private void ExampleGrid_Deleting(object sender, GridViewDeletingEventArgs e)
        {
            
        }

        private void ExampleGrid_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (e.Cell.DataContext is DataRowView row)
            {
                // The index is the row's position in sampleData.Rows, not its place in the view,
                // because Undo writes back through Rows[index]. IndexOf returns -1 for a row that
                // is not in the collection, and such edits are not logged.
                int rowIndex = sampleData.Rows.IndexOf(row.Row);
                if (rowIndex >= 0)
                {
                    // The column's UniqueName is used as the DataTable column name, and OldData is
                    // the value from before the edit.
                    historyManager.LogUpdateAction(rowIndex, e.Cell.Column.UniqueName, e.OldData);
                    
                }
            }
        }

        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            historyManager.Undo();
            // Asks the first ScrollViewer inside the grid to measure again so that the rows the
            // undo changed are laid out anew.
            this.ExampleGrid.ChildrenOfType<ScrollViewer>().First().InvalidateMeasure();
            
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            this.ExampleGrid.BeginInsert();
            
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.ExampleGrid.SelectedItem is DataRowView row)
            {
                int rowIndex = sampleData.Rows.IndexOf(row.Row);
                if (rowIndex >= 0)
                {
                    // Logging comes before Remove so that the copy is taken from the row while it
                    // is still in the table and the index is its current position.
                    historyManager.LogDeleteAction(rowIndex, row.Row);
                }
                sampleData.Rows.Remove(row.Row);
            }
            this.ExampleGrid.ChildrenOfType<ScrollViewer>().First().InvalidateMeasure();
        }

        private void LoadData()
        {
            sampleData = new DataTable();
            sampleData.Columns.Add(new DataColumn("Name"));
            sampleData.Columns.Add(new DataColumn("Age"));
            for (int i = 0; i < 1000000; i++)
            {
                var newRow = sampleData.NewRow();
                newRow["Name"] = "Name" + i;
                newRow["Age"] = i + 20;
                sampleData.Rows.Add(newRow);
            }

            sampleData.DefaultView.ListChanged += DefaultView_ListChanged;
        }

        private void DefaultView_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                // NewIndex is a position in the view, so the row is read back through DefaultView.
                DataRow addedRow = sampleData.DefaultView[e.NewIndex].Row;
                // A row that is still Detached is not yet part of the table, so only rows that
                // belong to it are logged as inserts.
                if (addedRow.RowState != DataRowState.Detached)
                {
                    historyManager.LogInsertAction(addedRow); // Log the added row
                }
                
            }
        }
        
    }
}
