// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Interior
    {
        private readonly Range m_Range;

        internal Interior(Range _Range)
        {
            m_Range = _Range;
        }

        /// <summary>The fill colour as an OLE colour, 0x00BBGGRR (ColorTranslator.ToOle).</summary>
        public object Color
        {
            set
            {
                int iOle = Convert.ToInt32(value);
                m_Range.Style.Fill.BackgroundColor = XLColor.FromArgb(iOle & 0xFF, (iOle >> 8) & 0xFF, (iOle >> 16) & 0xFF);
            }
        }
    }
}
