// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Sheets : IEnumerable
    {
        private readonly XLWorkbook m_xlWorkbook;

        internal Sheets(XLWorkbook _xlWorkbook)
        {
            m_xlWorkbook = _xlWorkbook;
        }

        /// <summary>
        /// Adds one worksheet named "SheetN" first, as Excel puts it before the active sheet, which
        /// is the last one added. Before, After, Count and Type are ignored: callers pass Missing.
        /// </summary>
        public object Add(object _oBefore = null, object _oAfter = null, object _oCount = null, object _oType = null)
        {
            int iNo = m_xlWorkbook.Worksheets.Count + 1;
            while (m_xlWorkbook.Worksheets.Contains("Sheet" + iNo)) { iNo++; }
            return new Worksheet(m_xlWorkbook.Worksheets.Add("Sheet" + iNo, 1));
        }

        /// <summary>
        /// Enumerates a copy, so a sheet may be deleted inside the loop.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            List<Worksheet> lstSheets = new List<Worksheet>();
            foreach (IXLWorksheet xlSheet in m_xlWorkbook.Worksheets)
            {
                lstSheets.Add(new Worksheet(xlSheet));
            }
            return lstSheets.GetEnumerator();
        }
    }
}
