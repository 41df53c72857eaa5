// Stand-in for Telerik UI for WPF, which no registry here serves. It holds only what
// HistoryManager's Window1 calls, written from those calls, and hands on to WPF's DataGrid.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;

        // Starts a new row as a user does: through the items' AddNew, then into edit.
        public void BeginInsert()
        {
            object item = ((IEditableCollectionView)this.Items).AddNew();
            this.ScrollIntoView(item);
            this.CurrentCell = new DataGridCellInfo(item, this.Columns[0]);
            this.BeginEdit();
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel || e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }

            object item = e.Row.Item;
            string name = e.Column.SortMemberPath;
            var args = new GridViewCellEditEndedEventArgs
            {
                Cell = new GridViewCell { DataContext = item, Column = new GridViewColumn { UniqueName = name } },
                OldData = TypeDescriptor.GetProperties(item)[name]?.GetValue(item)
            };
            // The grid commits the value once this returns; CellEditEnded follows it.
            this.Dispatcher.BeginInvoke(new Action(() => this.CellEditEnded?.Invoke(this, args)));
        }
    }

    public class GridViewCellEditEndedEventArgs : EventArgs
    {
        public GridViewCell Cell { get; set; }
        public object OldData { get; set; }
    }

    public class GridViewCell
    {
        public object DataContext { get; set; }
        public GridViewColumn Column { get; set; }
    }

    public class GridViewColumn
    {
        public string UniqueName { get; set; }
    }

    public static class ChildrenOfTypeExtensions
    {
        // Every descendant of type T in the visual tree, depth first.
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    // Named by Window1's ExampleGrid_Deleting, which nothing wires.
    public class GridViewDeletingEventArgs : EventArgs
    {
    }
}
