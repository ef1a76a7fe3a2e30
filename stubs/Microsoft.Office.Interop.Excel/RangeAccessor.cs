// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// What Worksheet.Range returns, so that Range[cell1, cell2] reads as with the real interop.
    /// </summary>
    public class RangeAccessor
    {
        private readonly IXLWorksheet m_xlWorksheet;

        internal RangeAccessor(IXLWorksheet _xlWorksheet)
        {
            m_xlWorksheet = _xlWorksheet;
        }

        /// <summary>
        /// The rectangle spanned by two ranges, e.g. single cells; the corners may be in any order.
        /// </summary>
        public Range this[object _oCell1, object _oCell2]
        {
            get
            {
                Range rng1 = (Range)_oCell1, rng2 = (Range)_oCell2;
                return new Range(m_xlWorksheet,
                    Math.Min(rng1.FirstRow, rng2.FirstRow), Math.Min(rng1.FirstColumn, rng2.FirstColumn),
                    Math.Max(rng1.LastRow, rng2.LastRow), Math.Max(rng1.LastColumn, rng2.LastColumn));
            }
        }
    }
}
