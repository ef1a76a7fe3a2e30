// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

// XAML reaches the grid through the DevExpress namespace URI, as with the real assemblies.
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public delegate void CurrentColumnChangedEventHandler(object sender, CurrentColumnChangedEventArgs e);
    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

    /// <summary>
    /// Holds the columns and the data and shows them in its View, a TableView. A row handle is
    /// the row's index in the list the view shows.
    /// </summary>
    public class GridControl : ContentControl
    {
        private readonly GridColumnCollection m_columns = new GridColumnCollection();
        private TableView m_view = null;
        private object m_itemsSource = null;
        private GridColumn m_currentColumn = null;

        public event CurrentColumnChangedEventHandler CurrentColumnChanged;

        // Raised for each cell of a column with an UnboundType; the cell shows the handler's Value.
        public event GridColumnDataEventHandler CustomUnboundColumnData;

        public GridControl()
        {
            this.Focusable = false; // the view takes the focus
            m_columns.CollectionChanged += (s, e) => this.SyncColumns();
            this.View = new TableView();
        }

        #region Properties

        public GridColumnCollection Columns
        {
            get { return m_columns; }
        }

        public TableView View
        {
            get { return m_view; }
            set
            {
                if (m_view != null)
                {
                    m_view.CurrentCellChanged -= this.View_CurrentCellChanged;
                    m_view.Columns.Clear();
                    m_view.ItemsSource = null;
                }

                m_view = value ?? new TableView();
                m_view.CurrentCellChanged += this.View_CurrentCellChanged;
                this.SyncColumns();
                m_view.ItemsSource = ToEnumerable(m_itemsSource);
                this.Content = m_view;
            }
        }

        // The data; a DataTable is shown through its DefaultView.
        public object ItemsSource
        {
            get { return m_itemsSource; }
            set
            {
                m_itemsSource = value;
                m_view.CancelEdit(DataGridEditingUnit.Row); // an edit of the old data is dropped
                m_view.ItemsSource = ToEnumerable(value);
            }
        }

        public IList SelectedItems
        {
            get { return m_view.SelectedItems; }
        }

        #endregion

        #region Rows and selection

        // The row of the handle, or null when no row has it.
        public object GetRow(int _rowHandle)
        {
            return ((_rowHandle >= 0) && (_rowHandle < m_view.Items.Count)) ? m_view.Items[_rowHandle] : null;
        }

        // The handle of the row at _listIndex in the source DataTable, whatever order the view
        // shows; -1 when there is none.
        public int GetRowHandleByListIndex(int _listIndex)
        {
            DataTable dtTable = m_itemsSource as DataTable;
            if ((dtTable == null) || (_listIndex < 0) || (_listIndex >= dtTable.Rows.Count)) { return -1; }

            DataRow nRow = dtTable.Rows[_listIndex];
            for (int i = 0; i < m_view.Items.Count; ++i)
            {
                DataRowView drvRow = m_view.Items[i] as DataRowView;
                if ((drvRow != null) && (drvRow.Row == nRow)) { return i; }
            }
            return -1;
        }

        public int[] GetSelectedRowHandles()
        {
            return m_view.SelectedItems.Cast<object>().Select(oRow => m_view.Items.IndexOf(oRow)).OrderBy(i => i).ToArray();
        }

        public void SelectAll()
        {
            m_view.SelectAll();
        }

        public void UnselectAll()
        {
            m_view.UnselectAll();
        }

        public void SelectItem(int _rowHandle)
        {
            object oRow = this.GetRow(_rowHandle);
            if ((oRow != null) && !m_view.SelectedItems.Contains(oRow)) { m_view.SelectedItems.Add(oRow); }
        }

        public void UnselectItem(int _rowHandle)
        {
            object oRow = this.GetRow(_rowHandle);
            if (oRow != null) { m_view.SelectedItems.Remove(oRow); }
        }

        #endregion

        internal object GetUnboundValue(GridColumn _column, DataRowView _row)
        {
            GridColumnDataEventArgs e = new GridColumnDataEventArgs(_column, _row);
            this.CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        private void SyncColumns()
        {
            m_view.Columns.Clear();
            foreach (GridColumn col in m_columns)
            {
                col.Owner = this;
                m_view.Columns.Add(col);
            }
        }

        private void View_CurrentCellChanged(object sender, EventArgs e)
        {
            GridColumn colOld = m_currentColumn;
            m_currentColumn = m_view.CurrentColumn as GridColumn;
            if ((m_currentColumn != null) && (m_currentColumn != colOld))
            {
                this.CurrentColumnChanged?.Invoke(this, new CurrentColumnChangedEventArgs(m_currentColumn));
            }
        }

        private static IEnumerable ToEnumerable(object _source)
        {
            DataTable dtTable = _source as DataTable;
            return (dtTable != null) ? dtTable.DefaultView : _source as IEnumerable;
        }
    }

    public class CurrentColumnChangedEventArgs : EventArgs
    {
        public CurrentColumnChangedEventArgs(GridColumn _newColumn) { this.NewColumn = _newColumn; }

        public GridColumn NewColumn { get; }
    }

    /// <summary>
    /// Asks for the value of an unbound cell; IsGetData is always true (values are never written back).
    /// </summary>
    public class GridColumnDataEventArgs : EventArgs
    {
        private readonly DataRowView m_row;

        public GridColumnDataEventArgs(GridColumn _column, DataRowView _row) { this.Column = _column; m_row = _row; }

        public GridColumn Column { get; }
        public bool IsGetData { get { return true; } }
        public object Value { get; set; }

        public object GetListSourceFieldValue(string _fieldName) { return m_row[_fieldName]; }
    }
}
