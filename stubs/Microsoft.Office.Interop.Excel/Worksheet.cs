// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        private readonly IXLWorksheet m_xlWorksheet;

        internal Worksheet(IXLWorksheet _xlWorksheet)
        {
            m_xlWorksheet = _xlWorksheet;
        }

        /// <summary>Setting a duplicate name or one Excel rejects throws, as in Excel.</summary>
        public string Name
        {
            get { return m_xlWorksheet.Name; }
            set { m_xlWorksheet.Name = value; }
        }

        /// <summary>Every cell of the sheet, indexed from A1.</summary>
        public Range Cells
        {
            get { return new Range(m_xlWorksheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber); }
        }

        /// <summary>Range[cell1, cell2]: C# has no named indexed properties outside COM.</summary>
        public RangeAccessor Range
        {
            get { return new RangeAccessor(m_xlWorksheet); }
        }

        public void Delete()
        {
            m_xlWorksheet.Delete();
        }
    }
}
