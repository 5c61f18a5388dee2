/*
 * Finds the cell of a WPF DataGrid at a row and column index by first making sure the row has a
 * container and then searching that row's visual tree for the presenter that generates its cells.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace AlmeVo.Watcher
{
    static class DataGridHelpers
    {
        // Ячейка таблицы по номерам строки и столбца; ещё не созданная строка сначала прокручивается в вид
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            DataGridRow gridRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            if (gridRow == null)
            {
                // A row container exists only once the row is realized; scrolling alone does not
                // build it until a layout pass runs, which is why UpdateLayout comes before the
                // second lookup.
                grid.ScrollIntoView(grid.Items[row]);
                grid.UpdateLayout();
                gridRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            }

            // Cells are not direct children of the row, so the presenter is found by a tree
            // search; column is a position within that presenter.
            DataGridCellsPresenter presenter = FindChild<DataGridCellsPresenter>(gridRow);
            return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
        }

        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first: a child's whole subtree is searched before its later siblings, and
                // the first match found is returned.
                T found = child as T ?? FindChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
