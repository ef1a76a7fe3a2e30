// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void EditorEventHandler(object sender, EditorEventArgs e);

    /// <summary>
    /// The table a GridControl shows: a WPF DataGrid whose edits are checked against the columns'
    /// AllowEditing and reported through CellValueChanged.
    /// </summary>
    public class TableView : DataGrid
    {
        /// <summary>
        /// Raised after an edited value is committed to its row; what the handler writes to the
        /// row stays.
        /// </summary>
        public event CellValueChangedEventHandler CellValueChanged;

        public event EditorEventHandler ShownEditor;

        public TableView()
        {
            this.AutoGenerateColumns = false;
            // Rows are added and deleted by the caller's code, never by the grid.
            this.CanUserAddRows = false;
            this.CanUserDeleteRows = false;
            this.AllowEditing = true;
        }

        public bool AllowEditing { get; set; } // for the columns whose AllowEditing is Default

        public bool ShowAutoFilterRow { get; set; } // kept only: the stand-in draws no filter row

        public int FocusedRowHandle
        {
            get { return (this.CurrentItem == null) ? -1 : this.Items.IndexOf(this.CurrentItem); }
        }

        // The open editor of the current cell, or null: a text column edits in a TextBox only.
        public TextBox ActiveEditor
        {
            get
            {
                if ((this.CurrentColumn == null) || (this.CurrentItem == null)) { return null; }
                return this.CurrentColumn.GetCellContent(this.CurrentItem) as TextBox;
            }
        }

        public void ShowEditor()
        {
            this.BeginEdit();
        }

        // To the next cell; after the last column, to the first cell of the next row.
        public void MoveNextCell()
        {
            // Queued so that a call from a current-cell handler does not nest in the grid's own
            // change of the current cell.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() =>
            {
                List<DataGridColumn> lstColumns = this.Columns.OrderBy(col => col.DisplayIndex).ToList();
                int iRow = this.FocusedRowHandle;
                int iCol = lstColumns.IndexOf(this.CurrentColumn) + 1;
                if ((iRow < 0) || (lstColumns.Count == 0)) { return; }

                this.CommitEdit(DataGridEditingUnit.Cell, true);
                if (iCol >= lstColumns.Count)
                {
                    iCol = 0;
                    iRow++;
                }
                if (iRow >= this.Items.Count) { return; }

                // Setting the current cell commits the row when it changes and focuses the cell.
                this.ScrollIntoView(this.Items[iRow], lstColumns[iCol]);
                this.CurrentCell = new DataGridCellInfo(this.Items[iRow], lstColumns[iCol]);
            }));
        }

        #region Editing

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            ColumnBase col = e.Column as ColumnBase;
            if ((col != null) && !this.IsEditable(col)) { e.Cancel = true; }

            base.OnBeginningEdit(e);
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);
            this.ShownEditor?.Invoke(this, new EditorEventArgs(e.Row.Item, e.EditingElement as TextBox));
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);

            GridColumn col = e.Column as GridColumn;
            DataRowView drvRow = e.Row.Item as DataRowView;
            if (e.Cancel || (e.EditAction != DataGridEditAction.Commit) || (col == null) || (drvRow == null) || (col.FieldName == string.Empty))
            {
                return;
            }

            // The editor's value reaches the row only after this method, so the event is queued.
            object oOldValue = drvRow[col.FieldName];
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => this.RaiseCellValueChanged(drvRow, col, oOldValue)));
        }

        private void RaiseCellValueChanged(DataRowView _row, GridColumn _column, object _oldValue)
        {
            int iRowHandle = this.Items.IndexOf(_row);
            if (iRowHandle < 0) { return; } // the row has left the grid meanwhile

            object oValue = _row[_column.FieldName];
            // An empty editor leaves "" in a cell that held DBNull: no change.
            if (object.Equals(oValue, _oldValue) || (Convert.ToString(oValue) == string.Empty && Convert.ToString(_oldValue) == string.Empty))
            {
                return;
            }

            // The row's edit is closed first, so whatever the handler writes to the row stays.
            if (_row.IsEdit)
            {
                try
                {
                    this.CommitEdit(DataGridEditingUnit.Row, true);
                    if (_row.IsEdit) { _row.EndEdit(); }
                }
                catch (ConstraintException _e)
                {
                    _row.CancelEdit();
                    MessageBox.Show(_e.Message);
                    return;
                }
            }

            this.CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(_row, iRowHandle, _column, oValue, _oldValue));
        }

        private bool IsEditable(ColumnBase _column)
        {
            if (_column.UnboundType != UnboundColumnType.Bound) { return false; }
            if (_column.AllowEditing == DefaultBoolean.Default) { return this.AllowEditing; }

            return (_column.AllowEditing == DefaultBoolean.True);
        }

        #endregion
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(object _row, int _rowHandle, GridColumn _column, object _value, object _oldValue)
        {
            this.Row = _row; this.RowHandle = _rowHandle; this.Column = _column; this.Value = _value; this.OldValue = _oldValue;
        }

        public object Row { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
        public object OldValue { get; }
    }

    public class EditorEventArgs : EventArgs
    {
        public EditorEventArgs(object _row, TextBox _editor) { this.Row = _row; this.Editor = _editor; }

        public object Row { get; }
        public TextBox Editor { get; }
    }
}
