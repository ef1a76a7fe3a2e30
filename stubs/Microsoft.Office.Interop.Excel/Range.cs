// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A rectangle of cells, 1-based. Indexers return dynamic, as the real interop's do, so that
    /// Cells[r, c].Interior.Color = ... compiles. NumberFormat and Value2 are write-only.
    /// </summary>
    public class Range
    {
        private readonly IXLWorksheet m_xlWorksheet;

        internal readonly int FirstRow, FirstColumn, LastRow, LastColumn;

        internal Range(IXLWorksheet _xlWorksheet, int _iFirstRow, int _iFirstColumn, int _iLastRow, int _iLastColumn)
        {
            m_xlWorksheet = _xlWorksheet;
            FirstRow = _iFirstRow; FirstColumn = _iFirstColumn; LastRow = _iLastRow; LastColumn = _iLastColumn;
        }

        /// <summary>
        /// The cell at (row, column) counted from this range's top left; setting writes the value.
        /// </summary>
        public dynamic this[object _oRow, object _oColumn]
        {
            get { return GetCell(Convert.ToInt32(_oRow), Convert.ToInt32(_oColumn)); }
            set { GetCell(Convert.ToInt32(_oRow), Convert.ToInt32(_oColumn)).Write(0, 0, (object)value); }
        }

        /// <summary>The index-th column of the range; the callers index Columns.</summary>
        public dynamic this[object _oIndex]
        {
            get
            {
                int iColumn = FirstColumn + Convert.ToInt32(_oIndex) - 1;
                return new Range(m_xlWorksheet, FirstRow, iColumn, LastRow, iColumn);
            }
        }

        public Range Columns
        {
            get { return this; }
        }

        public Range EntireColumn
        {
            get { return new Range(m_xlWorksheet, 1, FirstColumn, XLHelper.MaxRowNumber, LastColumn); }
        }

        public Interior Interior
        {
            get { return new Interior(this); }
        }

        /// <summary>An Excel number format code, e.g. "0", "#,##0.00" or "@".</summary>
        public object NumberFormat
        {
            set { Style.NumberFormat.Format = (string)value; }
        }

        /// <summary>An object[,] written from the range's top left, as far as both reach.</summary>
        public object Value2
        {
            set
            {
                object[,] arrValues = (object[,])value;
                int iRows = Math.Min(arrValues.GetLength(0), LastRow - FirstRow + 1);
                int iColumns = Math.Min(arrValues.GetLength(1), LastColumn - FirstColumn + 1);
                for (int r = 0; r < iRows; r++)
                {
                    for (int c = 0; c < iColumns; c++)
                    {
                        Write(r, c, arrValues[arrValues.GetLowerBound(0) + r, arrValues.GetLowerBound(1) + c]);
                    }
                }
            }
        }

        /// <summary>Fits the widths of every column this range spans to their contents.</summary>
        public void AutoFit()
        {
            m_xlWorksheet.Columns(FirstColumn, LastColumn).AdjustToContents();
        }

        internal IXLStyle Style
        {
            get
            {
                if (FirstRow == LastRow && FirstColumn == LastColumn) { return m_xlWorksheet.Cell(FirstRow, FirstColumn).Style; }
                return m_xlWorksheet.Range(FirstRow, FirstColumn, LastRow, LastColumn).Style;
            }
        }

        private Range GetCell(int _iRow, int _iColumn)
        {
            int iRow = FirstRow + _iRow - 1, iColumn = FirstColumn + _iColumn - 1;
            return new Range(m_xlWorksheet, iRow, iColumn, iRow, iColumn);
        }

        // Writes at an offset from the top left. null and DBNull give blank cells; numbers, text,
        // dates and booleans keep their kind.
        private void Write(int _iRowOffset, int _iColumnOffset, object _oValue)
        {
            m_xlWorksheet.Cell(FirstRow + _iRowOffset, FirstColumn + _iColumnOffset).Value =
                _oValue == null || _oValue is DBNull ? Blank.Value : XLCellValue.FromObject(_oValue, null);
        }
    }
}
